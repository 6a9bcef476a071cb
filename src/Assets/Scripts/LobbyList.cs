/*
 * Runs the lobby screen for the chosen game. It fills a scrollable list with the local player and
 * built-in AI opponents, announces the player to the lobby web service, then polls the service
 * every 2.5 seconds while threadFlag stays true. The EnterRoom coroutine queues replies as text
 * messages, and Update drains them once per frame, routing each prefix (ACTION, ENTER, EXIT,
 * INVITE) to starting a game, adding or removing a row, or handling an invite. Rows are kept in
 * playerList in on-screen order and players in playerDictionary by id. PlayerAdd and PlayerRemove
 * shift neighbouring rows by half a unit and resize the collider to keep the two in step.
 */
using System;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LobbyList : DragVertical {
	public List<PlayerRow> playerList = new List<PlayerRow> ();
	public Dictionary<string, PlayerRIO> playerDictionary = new Dictionary<string, PlayerRIO>();
	Queue<string> serverUpdates = new Queue<string> ();
	List<string> serverUpdatesTmp = new List<string> ();

	public GameObject RowPrefab;
	public Stats statsMine;
	public Stats statsOpponent;
	public GameObject statsOpponentContainer;
	public GameObject bottle;
	public SceneButton playOffline;
	public SceneButton backButton;
	public Button infoButton;
	public GameObject SplashScreen;
	public GameObject Tutorial1;
	public GameObject Tutorial2;
	public GameObject Offline;
	public InviteList invites;
	public PlayerRow RowSelected;

	/// <summary>
	/// Index into gameName and theme. Below zero means no game was chosen: SetTheme shows
	/// SplashScreen and Start sends the player back to GameSelect.
	/// </summary>
	public static int gameId = -1;
	/// <summary>
	/// Added to the row index when RowsColor picks the stripe shade, so each increment flips which
	/// rows are shaded.
	/// </summary>
	int colorMod;
	bool offline;
	/// <summary>
	/// Decides whether OnDestroy sends the exit-room request. StartGame overwrites it with its
	/// argument before loading the game scene.
	/// </summary>
	bool exitRoomOnClose = true;
	bool threadFlag = true; // stop polling server when enter room fails

	public string[] gameName;
	public GameObject[] theme;
	public GameObject themeParent;
	public Camera mainCamera;
	public Button QuestionButton;

	void Start () {
        SetTheme();
        if(gameId < 0) {
			Application.LoadLevel ("GameSelect");
        } else {
            if (GameMusic.SoundOn == 1)
                GetComponent<AudioSource> ().Play ();

            if (gameId == 1) {
                playOffline.gameObject.SetActive(false);
            } else {
                // The offline button loads the scene named for this game; game 1 hides the button
                // instead.
                playOffline.target = gameName[gameId];
            }

            // The tutorial keeps appearing until StartGame stores LobbyTutorial = 1.
            if (PlayerPrefs.GetInt ("LobbyTutorial", 0) == 0)
                Tutorial1.SetActive (true);
            
            // copy my info to current game data
		    PlayerRIO.cloudSave.myData[gameId].Name = PlayerRIO.me.Name;
			// From here on, me is the per-game record for gameId, with its points, history and
			// stats; only the name carries over, which is why it is copied in first.
			PlayerRIO.me = PlayerRIO.cloudSave.myData[gameId];
			statsMine.SetPlayer (PlayerRIO.me);
			PlayerRIO.opponent = null; // for sure
			StartCoroutine (EnterRoom ());
		}
	}
	/// <summary>
	/// Resets the collider to one row and places the local player at slot 0 without animation. It
	/// then adds this game's AI opponents through PlayerAdd so they are placed by points: three for
	/// games 0 and 2, two for game 1, one for game 3, none for any other id.
	/// </summary>
	void PopulateRoom () {
        BoxCollider2D box = GetComponent<BoxCollider2D>();
		box.size = new Vector2 (box.size.x, 1);
		CreatePlayerRow (0, box, PlayerRIO.me, false);
		switch (gameId) {
            case 0:
    			PlayerAdd (PlayerRIO.CreateAI (PlayerRIO.AiDifficultyLevel.Easy));
			    PlayerAdd (PlayerRIO.CreateAI (PlayerRIO.AiDifficultyLevel.Medium));
			    PlayerAdd (PlayerRIO.CreateAI (PlayerRIO.AiDifficultyLevel.Hard));
                break;
            case 1:
                PlayerAdd (PlayerRIO.CreateAI (PlayerRIO.AiDifficultyLevel.Easy));
                PlayerAdd (PlayerRIO.CreateAI (PlayerRIO.AiDifficultyLevel.Medium));
                break;
            case 2:
                PlayerAdd (PlayerRIO.CreateAI (PlayerRIO.AiDifficultyLevel.Easy));
                PlayerAdd (PlayerRIO.CreateAI (PlayerRIO.AiDifficultyLevel.Medium));
                PlayerAdd (PlayerRIO.CreateAI (PlayerRIO.AiDifficultyLevel.Hard));
                break;
            case 3:
                PlayerAdd (PlayerRIO.CreateAI (PlayerRIO.AiDifficultyLevel.Easy));
                break;
		}
	}

	/// <summary>
	/// Instantiates this game's theme under themeParent and wires QuestionButton to its info
	/// animation. It assumes the theme is themeParent's first child, with the info Animator at
	/// child 1 and Align components at child 0 and child 1/0.
	/// </summary>
	void SetTheme() {
		if (gameId >= 0) {
			GameObject th = (GameObject) Instantiate(theme[gameId]);
			th.transform.parent = themeParent.transform;			
			Animator gameInfo = themeParent.transform.GetChild(0).GetChild(1).GetComponent<Animator>();
			// The delegate captures gameInfo, so every press plays GameInfoOn on the theme created
			// here.
			QuestionButton.Action += delegate(object sender, EventArgs e) {
				gameInfo.Play("GameInfoOn");
			};
			
			themeParent.transform.GetChild(0).GetChild(0).GetComponent<Align>().cam = mainCamera;
			themeParent.transform.GetChild(0).GetChild(1).GetChild(0).GetComponent<Align>().cam = mainCamera;
		} else {
			SplashScreen.SetActive(true);
		}
	}

	void Update () {
		base.Update ();
        if (Input.GetKeyDown (KeyCode.Escape))
			backButton.DoAction ();
		if (Input.GetKeyDown (KeyCode.Menu)) {
            infoButton.DoAction();
		}
		// copy from queue to list
		while (serverUpdates.Count > 0) {
			serverUpdatesTmp.Add (serverUpdates.Dequeue ());
		}
		// process updates once per frame (to avoid race conditions)
		if (serverUpdatesTmp.Count > 0) {
			// Sorting groups the batch by prefix, so ACTION runs before ENTER, EXIT and INVITE.
			// For example, a batch of EXIT:a and ENTER:a (a player who joined and left within one
			// poll) adds the row first and then removes it.
			serverUpdatesTmp.Sort ();
			foreach (string s in serverUpdatesTmp) {
				// Remove(0, 7) strips the seven-character prefix and leaves the player id.
				if (s.StartsWith ("ACTION:")) {
					StartGame (s.Remove (0, 7), false);
				} else if (s.StartsWith ("ENTER:")) {
					DudeEnter (s);
				} else if (s.StartsWith ("EXIT:")) {
					PlayerRemove (s.Remove (0, 5));
				} else if (s.StartsWith ("INVITE:")) {
					string inviterId = s.Remove (0, 7);
					// An id already in the invite set is answered at once through AcceptInvite;
					// otherwise the invite is only recorded.
					if (invites.inviteSet.Contains (inviterId)) {
						StartCoroutine(AcceptInvite (inviterId));
					} else {
						invites.InviteAdd(inviterId);
					}
				}
			}
			// Cleared only after the loop, because StartGame reads this batch to forward PLAY_
			// messages to the game.
			serverUpdatesTmp.Clear ();
		}
		// Mirrors the offline flag that the polling coroutine sets and clears.
		Offline.SetActive (offline);
	}

	/// <summary>
	/// Acts only for a known player id. It records that player as opponent, empties Game's queues,
	/// carries over any PLAY_ messages from the current batch, marks the tutorial as seen and loads
	/// the game scene. Unknown ids are ignored.
	/// </summary>
	public void StartGame (string playerId, bool exitRoomOnClose) {
		if (playerDictionary.ContainsKey (playerId)) {
			PlayerRIO.opponent = playerDictionary [playerId];
			// whoa, we're out of here!  clear lobby messages from the queue
			Game.serverUpdates.Clear ();
			Game.flushedUpdates.Clear ();
			foreach (string data in serverUpdatesTmp) {
				if (data.StartsWith ("PLAY_")) {
					Game.flushedUpdates.Enqueue (data);
				}
			}
			PlayerPrefs.SetInt ("LobbyTutorial", 1);
			this.exitRoomOnClose = exitRoomOnClose;
			Application.LoadLevel (gameName [gameId]);
		}
	}

	void DudeEnter (string msg) {
		try {
			// Strips the six-character ENTER: prefix. Any exception from unpacking or adding is
			// swallowed, so the rest of the batch still runs.
			msg = msg.Remove (0, 6);
			PlayerRIO user = PlayerRIO.Unpack (msg);
			PlayerAdd (user);
		} catch (Exception) {
		}
	}

	/// <summary>
	/// Populates the room locally, then registers this player with its packed data. On failure it
	/// sets offline and skips polling. On success it queues each reply node's second child as an
	/// ENTER message. While threadFlag holds, it polls: a failed poll only sets offline, and a
	/// non-empty reply queues each node's second-child text as is and clears offline.
	/// </summary>
	public IEnumerator EnterRoom () {
		PopulateRoom ();

		string url = "http://lobby.example/GameService.svc/rest/RioEnterRoom?" +
			"room=" + "Rio" + gameName[gameId] +
				"&myId=" + WWW.EscapeURL(PlayerRIO.me.Id) +
				"&myData=" + WWW.EscapeURL (PlayerRIO.me.Pack ());
		// wire it up
		WWW www = new WWW (url);
		// wait and let the server do his thing
		yield return www;
		if (!string.IsNullOrEmpty (www.error)) {
			// onEnterRoomFail
			offline = true;
			threadFlag = false;
			Debug.Log (www.error);
		} else {
			// onEnterRoomSuccess
			XmlDocument doc = new XmlDocument ();
			doc.LoadXml (www.text);
			foreach (XmlNode node in doc.FirstChild.ChildNodes) {
				serverUpdates.Enqueue ("ENTER:" + node.FirstChild.NextSibling.InnerText);
			}
			threadFlag = true;
		}

		while (threadFlag) {
			string getUpdatesUrl = "http://lobby.example/GameService.svc/rest/RioGetUpdates?" +
				"myId=" + WWW.EscapeURL(PlayerRIO.me.Id);
			WWW wwwCom = new WWW (getUpdatesUrl);
			yield return wwwCom;
			if (!string.IsNullOrEmpty (wwwCom.error)) {
				offline = true;
				Debug.Log (wwwCom.error);
			} else {
                if (!string.IsNullOrEmpty(wwwCom.text))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(wwwCom.text);
                    foreach (XmlNode node in doc.FirstChild.ChildNodes)
                    {
                        serverUpdates.Enqueue(node.FirstChild.NextSibling.InnerText);
                    }
                    offline = false;
                }
			}
			yield return new WaitForSeconds(2.5f);
		}
	}

	void OnDestroy () {
		// Ends the polling loop and drops unread updates. The exit request is sent without waiting
		// for its reply, and it is skipped when StartGame cleared exitRoomOnClose.
		threadFlag = false;
		serverUpdates.Clear ();
		if (exitRoomOnClose && gameId >= 0) {
			new WWW ("http://lobby.example/GameService.svc/rest/RioExitRoom?" +
				"room=" + "Rio" + gameName[gameId] +
				"&myId=" + WWW.EscapeURL (PlayerRIO.me.Id));
		}
	}

	/// <summary>
	/// Places a new row at slot pos: x is the collider's left edge, and y starts 0.2 below its top
	/// and drops one unit per slot. For example, with height 3, slot 2 sits at 1.5 - 0.2 - 2 = -0.7
	/// from the lobby. A duplicate id still gets a row, but the dictionary keeps the first player.
	/// </summary>
	PlayerRow CreatePlayerRow (int pos, BoxCollider2D box, PlayerRIO player, bool animate) {
		GameObject newGO = Instantiate (RowPrefab) as GameObject;
		// insert to my parent so we align and layer together
		newGO.transform.parent = gameObject.transform;

		Transform t = newGO.transform;
		// set position
		t.position = new Vector3 (
			-box.size.x / 2,
			-0.2f + box.size.y / 2 - (pos),
			0) + gameObject.transform.position;

		PlayerRow newRow = t.GetComponent<PlayerRow> ();
		newRow.lobby = this;
		newRow.User = player;

		GameObject nameGO = t.GetChild (2).gameObject;
		TextMesh nameText = nameGO.GetComponent<TextMesh> ();
		nameText.text = newRow.User.Name;
		nameText.transform.localScale = 0.1f * Vector3.one;
		// check text fits inside sprite
		if (nameText.renderer.bounds.size.x > 4.6) {
			float f = 0.46f / nameText.renderer.bounds.size.x;
			nameText.transform.localScale = new Vector3 (f, f, f);
		}
		GameObject pointsGO = t.GetChild (1).gameObject;
		TextMesh pointsText = pointsGO.GetComponent<TextMesh> ();
		pointsText.text = newRow.User.Points + "★";
		pointsText.transform.localScale = 0.1f * Vector3.one;
		// check text fits inside sprite
		if (pointsText.renderer.bounds.size.x > 2) {
			float f = 0.2f / pointsText.renderer.bounds.size.x;
			pointsText.transform.localScale = new Vector3 (f, f, f);
		}

		pointsText.color = nameText.color = newRow.User.Color;

		if (newRow.User.Id == PlayerRIO.me.Id) {
			newRow.Status = PlayerRow.PlayerStatus.Myself;
		} else {
			newRow.Status = PlayerRow.PlayerStatus.Default;
		}

		// Only the first row ever created becomes the default selection.
		if (RowSelected == null) {
			RowSelected = newRow;
		}

		if (animate) {
			newRow.transform.localScale = Vector3.zero;
			newRow.GetComponent<Animator> ().Play ("GrowV");
		}
		// save to list by index
		playerList.Insert (pos, newRow);
		// dictionary
		if (!playerDictionary.ContainsKey (newRow.User.Id)) {
			playerDictionary.Add (newRow.User.Id, newRow.User);
		}
		return newRow;
	}

	PlayerRow CreatePlayerRow (int pos, BoxCollider2D box, string playerPacked, bool animate) {
		return CreatePlayerRow (pos, box, PlayerRIO.Unpack (playerPacked), animate);
	}

	/// <summary>
	/// The selected row, or the local player's row when nothing is selected, gets the solid
	/// highlight. Every other row gets a yellow stripe whose alpha is ((i + colorMod) % 2) / 2, so
	/// 0 or 0.5, alternating down the list.
	/// </summary>
	public void RowsColor () {
		for (int i = 0; i < playerList.Count; i++) {
			if (playerList [i] == RowSelected || (RowSelected == null && playerList[i].Status == PlayerRow.PlayerStatus.Myself)) {
				playerList [i].transform.GetChild (3).GetComponent<SpriteRenderer> ().color = new Color (1.0f, 0x98 / 256.0f, 0x00 / 256.0f);
			} else {
				playerList [i].transform.GetChild (3).GetComponent<SpriteRenderer> ().color = new Color (1, 0xCC / 255.0f, 0x00 / 255.0f, ((i + colorMod) % 2) / 2.0f);
			}
		}
	}

	// this function is called by clicking on player row
	public void Select (PlayerRow row) {
		RowSelected = row;
		RowsColor ();
		Animator anim = statsOpponentContainer.GetComponent<Animator> ();
		// Compared against statsMine's player rather than the row status. Choosing yourself hides
		// the opponent panel; anyone else shows their stats, plus the stake bottle when their
		// status is Default or Inviting.
		if (statsMine.PlayerUnpacked.Id == row.User.Id) {
			anim.Play ("Shrink");
		} else {
			if (Tutorial1.activeSelf) {
				Tutorial1.SetActive (false);
				Tutorial2.SetActive (true);
			}
					
			statsOpponentContainer.SetActive (true);
			anim.Play ("Grow");
			statsOpponent.SetPlayer (row.User);
			if (row.Status == PlayerRow.PlayerStatus.Default || row.Status == PlayerRow.PlayerStatus.Inviting) {
				bottle.SetActive (true);
				bottle.transform.GetChild (0).GetComponent<Animator> ().Play ("All0");
				bottle.transform.GetChild (0).GetChild (0).GetComponent<SpriteRenderer> ().sprite = row.transform.GetChild (0).GetComponent<SpriteRenderer> ().sprite;
				// The bottle shows the opponent's StakeYourWin as the gain and my own StakeMyLoss
				// as the loss.
				bottle.transform.GetChild (0).GetChild (3).GetComponent<TextMesh> ().text = "+" + row.User.StakeYourWin + "★";
				bottle.transform.GetChild (0).GetChild (4).GetComponent<TextMesh> ().text = " -" + statsMine.PlayerUnpacked.StakeMyLoss + "★";
				bottle.GetComponent<Animator> ().Play ("Pulse");
			} else {
				bottle.SetActive (false);
			}
		}
	}

	/// <summary>
	/// Moves the selection one row up in list order and scrolls it into view. Nothing happens at
	/// the top or without a selection.
	/// </summary>
	override public void SelectPreviousOnArrow () {
		if (RowSelected != null) {
			int index = playerList.IndexOf (RowSelected) - 1;
			if (index >= 0) {
				Select (playerList [index]);
				MoveToView (RowSelected.transform.position);
			}
		}
	}

	/// <summary>
	/// Moves the selection one row down. Nothing happens at the last row or without a selection.
	/// </summary>
	override public void SelectNextOnArrow () {
		if (RowSelected != null) {
			int index = playerList.IndexOf (RowSelected) + 1;
			if (index < playerList.Count) {
				Select (playerList [index]);
				MoveToView (RowSelected.transform.position);
			}
		}
	}

	public void PlayerAdd (string playerPacked) {
		PlayerRIO user = PlayerRIO.Unpack (playerPacked);
		PlayerAdd (user);
	}

	/// <summary>
	/// Grows the collider by one row, then walks the list. Rows whose player has more points move
	/// up half a unit; the rest move down half a unit, and the first of those becomes the insert
	/// slot, so the newcomer goes above any tie. With no such row it goes at the end. The list is
	/// then realigned by half a unit (down if the new row lies below y = 0, otherwise up with a
	/// stripe flip), and a selection that was visible is brought back into view.
	/// </summary>
	public void PlayerAdd (PlayerRIO dude) {
		BoxCollider2D box = GetComponent<BoxCollider2D> ();
		box.size = new Vector2 (box.size.x, playerList.Count + 1);

		bool selectedInView = RowSelected != null &&
			IsInView (RowSelected.transform.position);
		
		// find insert position
		int insertPoint = -1;
		for (int i = 0; i < playerList.Count; i++) {
			Vector3 V = playerList [i].transform.position;
			if (playerList [i].User.CompareTo (dude) > 0) {
				playerList [i].transform.position = new Vector3 (V.x, V.y + 0.5f, V.z);
			} else {
				playerList [i].transform.position = new Vector3 (V.x, V.y - 0.5f, V.z);
				if (insertPoint < 0) {
					// this should be the final candidate point
					insertPoint = i;
				}
			}
		}
		if (insertPoint < 0) {
			insertPoint = playerList.Count;
		}
		PlayerRow target = CreatePlayerRow (insertPoint, box, dude, true);

		if (target.transform.position.y < 0) {
			AlignPosition (new Vector3 (transform.position.x, transform.position.y - 0.5f, transform.position.z));
		} else {
			AlignPosition (new Vector3 (transform.position.x, transform.position.y + 0.5f, transform.position.z));
			colorMod++;
		}
		if (selectedInView) {
			MoveToView (RowSelected.transform.position);
		}
		RowsColor ();
	}

	/// <summary>
	/// Ignores unknown ids and the local player's own row. Otherwise it drops any pending invite
	/// and removes the row from both collections. Rows before it move down half a unit and rows
	/// after it move up half a unit, then the collider shrinks and the list realigns opposite to
	/// PlayerAdd.
	/// </summary>
	public void PlayerRemove (string playerId) {
		bool selectedInView;
		// in case server sent drop for invite when client already left
		if (playerDictionary.ContainsKey (playerId) &&
			playerDictionary[playerId].parentRow.Status != PlayerRow.PlayerStatus.Myself) {
			// clear invites
			if (invites.inviteSet.Contains (playerId)) {
				invites.InviteRemove (playerId);
			}

			selectedInView = IsInView (RowSelected.transform.position);
			int removePoint = -1;
			for (int i = 0; i < playerList.Count; i++) {
				if (playerList [i].User.Id == playerId) {
					removePoint = i;
				} else {
					Vector3 V = playerList [i].transform.position;
					if (removePoint < 0) {
						playerList [i].transform.position = new Vector3 (V.x, V.y - 0.5f, V.z);
					} else {
						playerList [i].transform.position = new Vector3 (V.x, V.y + 0.5f, V.z);
					}
				}
			}
			PlayerRow target = playerList [removePoint];
			playerList.RemoveAt (removePoint);
			playerDictionary.Remove (playerId);

			BoxCollider2D box = GetComponent<BoxCollider2D> ();
			box.size = new Vector2 (box.size.x, playerList.Count);

			if (target.transform.position.y < 0) {
				AlignPosition (new Vector3 (transform.position.x, transform.position.y + 0.5f, transform.position.z));
			} else {
				AlignPosition (new Vector3 (transform.position.x, transform.position.y - 0.5f, transform.position.z));
				colorMod++;
			}

			if (selectedInView) {
				MoveToView (RowSelected.transform.position);
			}
			RowsColor ();
			target.GetComponent<Animator> ().Play ("Shrink");
			// Runs before Destroy, while the local player's id is still in the dictionary, so a
			// removed selection falls back to your own row.
			if (target == RowSelected) {
				Select (playerDictionary [statsMine.PlayerUnpacked.Id].parentRow);
			}
			Destroy (target.gameObject);
		}
    }

    /// <summary>
    /// Asks the service to accept playerId's invite in this room. A reply of "true" sends GAMEON
    /// with ACTION plus my id to the inviter and starts the game without the exit-room call. Any
    /// other reply resets the inviter's row to Default and drops the invite if they are still
    /// listed. Network errors are only logged.
    /// </summary>
    public IEnumerator AcceptInvite (string playerId) {
		string acceptUrl = "http://lobby.example/GameService.svc/rest/RioAcceptInvite?" +
			"acceptor=" + WWW.EscapeURL (PlayerRIO.me.Id) +
			"&inviter=" + WWW.EscapeURL (playerId) +
			"&room=" + "Rio" + gameName[gameId];
		WWW www = new WWW (acceptUrl);
		yield return www;
		if (!string.IsNullOrEmpty (www.error)) {
			Debug.Log (www.error);
		} else {
			XmlDocument doc = new XmlDocument ();
			doc.LoadXml (www.text);
			if (doc.FirstChild.InnerText == "true") {
				StartCoroutine(Game.RioSendMessage (playerId, "GAMEON", "ACTION:"+PlayerRIO.me.Id));
				StartGame (playerId, false);
			} else if (playerDictionary.ContainsKey (playerId)) {
				// clear invites
				playerDictionary[playerId].parentRow.Status = PlayerRow.PlayerStatus.Default;
				invites.InviteRemove (playerId);
			}
		}
	}
	
	void OnApplicationPause (bool pauseStatus) {
		if (pauseStatus == true) {
			// we might get a chance to call some last-minute script
			backButton.DoAction();
		}
	}
}
