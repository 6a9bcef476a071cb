/*
 * Abstract MonoBehaviour base that holds the match flow shared by the board-game scenes: placing
 * the two characters on their sides, the player info panels, polling a REST service for opponent
 * messages, invites, scoring and leaving. Start picks sides and, for a human opponent, starts
 * GetServerUpdates, which appends message contents to the static serverUpdates queue. Subclasses
 * implement NewGame(bool) and GameOverChicken and call the protected NewGame, GameOver,
 * MatchResult and OutroJingle around each match. Update and OnApplicationPause turn repeated
 * connection failures or pausing into a forfeit, and OnDestroy stops polling and reports the exit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System.Xml;

public abstract class Game : MonoBehaviour
{
	public const string ENDPOINT = "http://gameservice.example/GameService.svc/rest/";

	public string onlineHeader;

	public GameObject infoMe;
	public GameObject infoOpponent;

	public Color timerColorLong;
	public Color timerColorShort;

	public GameObject resultMe;
	public Color resultGood;
	public Color resultBad;

	public SendInvite bottle;

	protected bool opponentPresent = true;

	public GameObject ExitConfirmWindow;

	protected bool gameOn;
	public bool GameOn {	get { return gameOn; }	}

	public GameObject Kosmo;
	public GameObject Picus;

	protected bool iAmPicusWhite;
	/// <summary>
	/// Mirrors the two characters across x = 0. The absolute x of Picus is the side distance, and
	/// scales are first normalised to Picus negative and Kosmo positive; true keeps that and puts
	/// Picus on +x, false negates both positions and both scales. Example: Picus at x = -4 with
	/// scale 1, set to true, gives Picus at 4 with scale -1 and Kosmo at -4.
	/// </summary>
	public bool IAmPicusWhite
	{
		get { return iAmPicusWhite; }
		set {
			iAmPicusWhite = value;
			float sideX = Picus.transform.position.x; // assumes Kosmo is on the other side
			if (sideX < 0)
				sideX = -sideX;
			float picusScaleX = Picus.transform.localScale.x;
			if (picusScaleX > 0)
				picusScaleX = -picusScaleX;
			float kosmoScaleX = Kosmo.transform.localScale.x;
			if (kosmoScaleX < 0)
				kosmoScaleX = -kosmoScaleX;
					
			if (iAmPicusWhite) {
				Picus.transform.position = new Vector3(sideX, Picus.transform.position.y, Picus.transform.position.z);
				Picus.transform.localScale = new Vector3(picusScaleX, Picus.transform.localScale.y,  Picus.transform.localScale.z);
				Kosmo.transform.position = new Vector3(-sideX, Kosmo.transform.position.y, Kosmo.transform.position.z);
				Kosmo.transform.localScale = new Vector3(kosmoScaleX, Kosmo.transform.localScale.y, Kosmo.transform.localScale.z);
			} else {
				Picus.transform.position = new Vector3(-sideX, Picus.transform.position.y, Picus.transform.position.z);
				Picus.transform.localScale = new Vector3(-picusScaleX, Picus.transform.localScale.y,  Picus.transform.localScale.z);
				Kosmo.transform.position = new Vector3(sideX, Kosmo.transform.position.y, Kosmo.transform.position.z);
				Kosmo.transform.localScale = new Vector3(-kosmoScaleX, Kosmo.transform.localScale.y, Kosmo.transform.localScale.z);
			}
		}
	}

	public GameObject trophyMe;
	public GameObject trophyOpponent;
	public BackButtonGame backButton;

	public AudioSource outroKosmo;
	public AudioSource outroPicus;
	
	public GameObject OfflineIcon;
	private bool threadFlag = true;

	/// <summary>
	/// Static, so queued messages outlive scene reloads; GetServerUpdates moves anything left in
	/// flushedUpdates back into serverUpdates before it polls.
	/// </summary>
	public static Queue<string> serverUpdates = new Queue<string>();
	public static Queue<string> flushedUpdates = new Queue<string>();

	protected bool inviteReceived = false;
	protected bool inviteSent = false;

	public int moveCounter = 0;
	public TTTPiece lastMove = null;
	protected float lastMoveTime = 0;

    private bool paused = false;

	/// <summary>
	/// Counts failed polls and is reset only by a successful non-empty response, so empty replies
	/// leave it unchanged. Above 2 it shows the offline icon and forfeits online games; any nonzero
	/// value suppresses the ad.
	/// </summary>
	private int connectionErrors = 0;

	/// <summary>
	/// Both clients must reach opposite sides without talking: the id comparison flips between them
	/// while the points parity from Hash is the same. Example: my id greater and even total points
	/// gives me Picus white; the opponent sees a smaller id with the same parity and gets false.
	/// </summary>
	protected void Start()
	{
		if (PlayerRIO.opponent == null) {
			infoMe.SetActive(false);
			infoOpponent.SetActive(false);
			IAmPicusWhite = true;
		} else {
			UpdatePlayerInfo();
			bool hash = Hash();
			if (PlayerRIO.me.Id.CompareTo(PlayerRIO.opponent.Id) > 0) {
				if (hash) {
					IAmPicusWhite = true;
				} else {
					IAmPicusWhite = false;
				}
			} else {
				if (hash) {
					IAmPicusWhite = false;
				} else {
					IAmPicusWhite = true;
				}
			}
			if (!PlayerRIO.opponent.IsAI) {
				StartCoroutine( GetServerUpdates() );
			}
		}
	}

	/// <summary>
	/// With more than 2 errors, GameOverChicken is called on every frame for as long as GameOn
	/// stays true.
	/// </summary>
	protected void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape)) {			
			backButton.DoAction();
		}

		if (connectionErrors > 2)
		{
			OfflineIcon.SetActive(true);
			if (GameOn)
			{
				if (PlayerRIO.opponent != null && !PlayerRIO.opponent.IsAI)
				{
					GameOverChicken();
				}
			}
		}
		else
		{
			OfflineIcon.SetActive(false);
		}
	}

	public abstract IEnumerator NewGame(bool isRestart);
	public abstract void GameOverChicken();

	/// <summary>
	/// Runs until OnDestroy clears threadFlag, issuing one request every 2.5 s. The response is
	/// XML, and for each child of the document's first node the text of that child's second child
	/// node is queued.
	/// </summary>
	public IEnumerator GetServerUpdates()
	{
		while ( flushedUpdates.Count > 0 )
		{
			serverUpdates.Enqueue( flushedUpdates.Dequeue() );
		}
		
		while ( threadFlag )
		{
			string url = Game.ENDPOINT + "RioGetUpdates?myId=" + WWW.EscapeURL(PlayerRIO.me.Id);
			WWW wwwCom = new WWW(url);
			
			yield return wwwCom;
			
			if (!string.IsNullOrEmpty(wwwCom.error))
			{
				connectionErrors++;
				Debug.Log(wwwCom.error);
			}
			else if (!string.IsNullOrEmpty(wwwCom.text))
			{
				XmlDocument doc = new XmlDocument();
				// A null resolver stops the XML parser from fetching external resources named in
				// the response.
				doc.XmlResolver = null;
				doc.LoadXml(wwwCom.text);
				
				foreach (XmlNode node in doc.FirstChild.ChildNodes) {
					serverUpdates.Enqueue(
						node.FirstChild.NextSibling.InnerText);
				}

				connectionErrors = 0;
			}
			
			yield return new WaitForSeconds(2.5f);
		}
	}

	/// <summary>
	/// Uses the summed points, which both players see the same, so each client gets the same
	/// result.
	/// </summary>
	protected bool Hash()
	{
		if ((PlayerRIO.me.Points + PlayerRIO.opponent.Points)%2 == 0) {
			return true;
		} else {
			return false;
		}
	}

	/// <summary>
	/// Child 0 of each panel is the name and child 1 the score. The name starts at scale 0.1, and
	/// if it renders wider than 3 units it is rescaled to 0.3 divided by that width, which brings
	/// the width to 3. Example: width 6 gives scale 0.05. Multiplying the colour by 0.75 also
	/// scales its alpha.
	/// </summary>
	protected void UpdatePlayerInfo()
	{
		infoMe.SetActive(true);
		TextMesh name = infoMe.transform.GetChild (0).GetComponent<TextMesh> ();
		TextMesh score = infoMe.transform.GetChild (1).GetComponent<TextMesh> ();
		name.text = PlayerRIO.me.Name;
		name.transform.localScale = 0.1f*Vector3.one;
		if (name.renderer.bounds.size.x > 3) {
			float scale = 0.3f/name.renderer.bounds.size.x;
			name.transform.localScale = new Vector3(scale, scale, scale); 
		}
		score.text = PlayerRIO.me.Points.ToString() + "★";
		score.color = name.color = PlayerRIO.me.Color*0.75f;

		
		infoOpponent.SetActive(true);
		TextMesh nameO = infoOpponent.transform.GetChild (0).GetComponent<TextMesh> ();
		TextMesh scoreO = infoOpponent.transform.GetChild (1).GetComponent<TextMesh> ();
		nameO.text = PlayerRIO.opponent.Name;
		nameO.transform.localScale = 0.1f*Vector3.one;
		if (nameO.renderer.bounds.size.x > 3) {
			float scale = 0.3f/nameO.renderer.bounds.size.x;
			nameO.transform.localScale = new Vector3(scale, scale, scale); 
		}
		scoreO.text = PlayerRIO.opponent.Points.ToString() + "★";
		scoreO.color = nameO.color = PlayerRIO.opponent.Color*0.75f;

	}

	/// <summary>
	/// The 0.33 s delay comes before both animators start; each animator sits on the first
	/// grandchild of its character.
	/// </summary>
	protected IEnumerator WaitKosmoPicusAnimation(string kosmo, string picus) {

		yield return new WaitForSeconds(0.33f);

		Kosmo.transform.GetChild(0).GetChild(0).GetComponent<Animator>().Play(kosmo);
		Picus.transform.GetChild(0).GetChild(0).GetComponent<Animator>().Play(picus);

	}

	public void ConfirmExit()
	{
		ExitConfirmWindow.SetActive( true );
	}
	
	/// <summary>
	/// Loading the lobby destroys this scene object, which runs OnDestroy and so ExitGame.
	/// </summary>
	public void ExitYesNo( bool result )
	{
		if ( result )
		{
			Application.LoadLevel("Lobby");
		}
		else
		{
			ExitConfirmWindow.SetActive( false );
		}
	}

	protected void OpponentExitUpdates()
	{
		infoOpponent.SetActive(false);
		bottle.gameObject.SetActive(false);
			
		if (IAmPicusWhite) {
			Kosmo.SetActive(false);
		} else {
			Picus.SetActive(false);
		}


	}
	
	/// <summary>
	/// A new game starts at once only if the opponent already invited or is AI; otherwise
	/// inviteSent marks us as waiting. With no opponent nothing is sent and only inviteSent is set.
	/// </summary>
	public void SendInvite()
	{
		if ( PlayerRIO.opponent != null && !PlayerRIO.opponent.IsAI )
		{
			StartCoroutine( RioSendMessage( PlayerRIO.opponent.Id, "INVITE", onlineHeader  + ":INVITE") );
		}
		
		if ( inviteReceived || (PlayerRIO.opponent != null && PlayerRIO.opponent.IsAI) )
		{
			StartCoroutine( NewGame(true) );
		}
		else
		{
			inviteSent = true;
		}
	}
	
	/// <summary>
	/// Applies the chicken penalty only while a game is running and updatePoints is true. The EXIT
	/// message uses the non-coroutine send because it runs during destroy or pause.
	/// </summary>
	private void ExitGame (bool updatePoints)
	{
		if ( PlayerRIO.opponent != null && opponentPresent )
		{
			if (GameOn) {
				if (updatePoints)
				{
					PlayerRIO.Chicken();
					PlayerRIO.cloudSave.SaveState();
				}
			}
			
			if (!PlayerRIO.opponent.IsAI) {
				RioSendMessageNoCo(PlayerRIO.opponent.Id, "EXIT", onlineHeader + ":EXIT");
			}
		}
	}
	
	//Application.LoadLevel destroy's the scene
	private void OnDestroy()
	{
		// The polling loop sees this on its next check and ends.
		threadFlag = false;
		ExitGame(true);
	}
	
	protected void ShowBottle()
	{
		StartCoroutine( ShowBottleWait() );		
	}
	
	/// <summary>
	/// Needs a non-null opponent. After 4 s it fills child 3 with the opponent's StakeYourWin and
	/// child 4 with my StakeMyLoss.
	/// </summary>
	private IEnumerator ShowBottleWait()
	{
		yield return new WaitForSeconds( 4 );
		
		bottle.gameObject.SetActive(true);
		bottle.transform.GetChild(0).GetComponent<Animator>().Play("All0");
		bottle.transform.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>().sprite = bottle.SpriteInvite;
		bottle.transform.GetChild(0).GetChild(3).GetComponent<TextMesh>().text = "+" + PlayerRIO.opponent.StakeYourWin.ToString() + "★";
		bottle.transform.GetChild(0).GetChild(4).GetComponent<TextMesh>().text = " -" + PlayerRIO.me.StakeMyLoss.ToString() + "★";
		bottle.GetComponent<Animator>().Play("Pulse");
	}
	
	/// <summary>
	/// Resets per-match state; with an opponent it moves points into the pot and saves before play
	/// begins.
	/// </summary>
	protected void NewGame()
	{
		trophyMe.SetActive (false);
		trophyOpponent.SetActive (false);
		resultMe.SetActive(false);
		inviteSent = false;
		inviteReceived = false;
		gameOn = true;
		lastMoveTime = Time.realtimeSinceStartup;
		moveCounter = 0;
		if (PlayerRIO.opponent != null)
		{
			PlayerRIO.PointsToPot();
			PlayerRIO.cloudSave.SaveState();
		}
	}

	protected void GameOver()
	{
		gameOn = false;
		inviteReceived = false;
		inviteSent = false;

		infoMe.transform.GetChild(3).gameObject.SetActive( false );
		infoMe.transform.GetChild(4).gameObject.SetActive( false );
		infoOpponent.transform.GetChild(3).gameObject.SetActive( false );

		StartCoroutine( ShowAd() );
	}
	
	/// <summary>
	/// The ad is shown only when the last poll left no error count.
	/// </summary>
	private IEnumerator ShowAd()
	{
		yield return new WaitForSeconds( 1.5f );
		
		if( connectionErrors == 0)
			AppLovin.ShowInterstitial();
	}
	
	/// <summary>
	/// Does nothing without an opponent. A win credits the opponent's StakeYourWin and, for a human
	/// opponent, records their loss locally. A loss credits the opponent with my StakeYourWin and
	/// shows what Chicken or Lose returns. The state is saved after either branch.
	/// </summary>
	protected void MatchResult(bool iWon, bool chicken)
	{
		if (PlayerRIO.opponent != null) {
			resultMe.SetActive( true );
			TextMesh resultText = resultMe.GetComponent<TextMesh>();
			
			if ( iWon ) 
			{
				trophyMe.SetActive(true);
				trophyMe.GetComponent<Animator>().Play("Trophy");
				resultText.color = resultGood;
				resultText.text = "+" + PlayerRIO.opponent.StakeYourWin.ToString() + "★";
				
				PlayerRIO.Win(PlayerRIO.opponent.StakeYourWin);
				
				if (!PlayerRIO.opponent.IsAI)
				{
					// oppoenent should lost how many he stake my points		
					PlayerRIO.opponent.UpdateScoreTmp(-PlayerRIO.opponent.StakeMyLoss);
				}

				if (Social.localUser.authenticated) {
					string[] achievementCodes = {
						"ACHIEVEMENT_ID_PLACEHOLDER_1",
						"ACHIEVEMENT_ID_PLACEHOLDER_2",
						"ACHIEVEMENT_ID_PLACEHOLDER_3",
						"ACHIEVEMENT_ID_PLACEHOLDER_4"
					};
					// LobbyList.gameId indexes the four codes, so it must be 0 to 3. After a
					// successful report, newbie turns false only if a listed game achievement
					// comes back incomplete; then the extra achievement is reported.
					Social.ReportProgress(achievementCodes[LobbyList.gameId], 100.0f, (bool success) => {
						bool newbie = true;
						if (success) {
							Social.LoadAchievements((IAchievement[] achievements) => {
								HashSet<string> gameAchievements = new HashSet<string>(achievementCodes);
								foreach (IAchievement ach in achievements) {
									if (gameAchievements.Contains(ach.id) && !ach.completed) {
										newbie = false;
									}
								}
								if (newbie) {
									Social.ReportProgress("ACHIEVEMENT_ID_PLACEHOLDER_5", 100.0f, (bool s) => {});
								}
							});
						}
					});
				}
			} 
			else 
			{
				trophyOpponent.SetActive (true);
				trophyOpponent.GetComponent<Animator>().Play ("Trophy");
				resultText.color = resultBad;
				PlayerRIO.opponent.UpdateScoreTmp(PlayerRIO.me.StakeYourWin);
				if (chicken) {
					resultText.text = "-" + PlayerRIO.Chicken().ToString() + "★";
				} else {
					resultText.text = "-" + PlayerRIO.Lose().ToString() + "★";
				}
			}
			
			PlayerRIO.cloudSave.SaveState();
		}
	}
	
	/// <summary>
	/// Fires the request without waiting for it, so no error or reply is checked.
	/// </summary>
	private static void RioSendMessageNoCo( string toId, string guid, string content )
	{
		new WWW( Game.ENDPOINT + "RioSendMessage?toId=" + WWW.EscapeURL(toId) + "&guid=" + WWW.EscapeURL(guid) + "&content=" + WWW.EscapeURL(content) );
	}
	
	/// <summary>
	/// Expects the response document's first node to contain exactly "true"; anything else is
	/// logged.
	/// </summary>
	public static IEnumerator RioSendMessage( string toId, string guid, string content )
	{
		WWW www = new WWW( Game.ENDPOINT + "RioSendMessage?toId=" + WWW.EscapeURL(toId) + "&guid=" + WWW.EscapeURL(guid) + "&content=" + WWW.EscapeURL(content) );
		
		yield return www;
		
		if (!string.IsNullOrEmpty(www.error))
		{
			Debug.Log(www.error);
		}
		else
		{
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.LoadXml(www.text);
			
			if (doc.FirstChild.InnerText != "true")
				Debug.Log("RioSendMessage returned fail");
		}
	}

	//Outro
	protected void OutroJingle(bool picusWon) {
		// Plays only when SoundOn equals 1.
		if (GameMusic.SoundOn == 1) {
			if (picusWon) {
				outroPicus.Play();
			} else {
				outroKosmo.Play();
			}
		}
	}

    /// <summary>
    /// Pausing mid-game counts as leaving: it sends the exit without changing points, then forfeits
    /// if there is an opponent.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        paused = pauseStatus;
        if (paused && gameOn)
        {
			ExitGame (false);
			if (PlayerRIO.opponent != null)
			{
				GameOverChicken();
			}
        }
    }

    private void OnDisable()
    {
    }
}
