/*
 * Sets up the main menu: wires the button handlers, shows only one score slot, reflects the
 * games-platform sign-in state, and draws an editable nickname field over a world-space collider.
 * On the first Start in the process it loads saved preferences, activates the Play Games platform,
 * attempts a silent sign-in and initializes ads. Later Starts instead refill the score labels from
 * data already loaded, play the menu sound if enabled, and mirror the current authentication
 * state. The nickname is saved on exit and on destroy.
 */
using UnityEngine;
using System.Diagnostics;
using System;

public class MenuInit : MonoBehaviour
{
	/// <summary>
	/// Static, so the value survives scene reloads and the one-time setup runs once per process.
	/// </summary>
	static bool firstTime = true;
	public Camera cam;
	public Button SignIn;
	public Button SignOut;
	public Button Exit;
	public GameObject SignInArrow;
	public TextMesh[] points;
	public GameObject[] tiles;
	public Button Achievments;
	public GameObject ExitButton;
	public GameObject AudioButtonsContainer;
	public BoxCollider2D nicknameBoxOverButton, nicknameBoxBottom;
	public int nicknameFontSize;
	public Transform subVersionPos;

	public Button moreGamesButton;

	public const int SUB_VERSION = 1;

	void Start ()
	{
		CloudSave.points = points;

		PlayerRIO.cloudSave.LoadName ();
		SignIn.Action += SignIn_Action;
		SignOut.Action += SignOut_Action;
		Exit.Action += Exit_Action;
		Achievments.Action += Achievments_Action;
		moreGamesButton.gameObject.SetActive (true);
		moreGamesButton.Action += delegate(object sender, EventArgs e) {
			Application.OpenURL("https://play.google.com/store/apps/details?id=com.samplegames.app");
			};

		// Slot 1 takes slot 3's position and anchor, and the loop below hides the tiles and labels
		// of every other slot.
		points[1].transform.position = points [3].transform.position;
		points[1].anchor = points [3].anchor;
	
		tiles[1].transform.position = subVersionPos.position;
		for (int i=0; i < 4; i++) {
			if (i != 1) {
				tiles [i].SetActive (false);
				points [i].gameObject.SetActive (false);
			}
		}

		if (firstTime) {
			firstTime = false;
			PlayerRIO.cloudSave.LoadDataFromPlayerPerfs ();
            GooglePlayGames.PlayGamesPlatform.Activate();

            // Silent sign-in flow for the Google authentication
            GooglePlayGames.PlayGamesPlatform.Instance.Authenticate((bool success) =>
            {
                if (success)
                {
                    SignedIn();
                    StartCoroutine(PlayerRIO.cloudSave.LoadDataFromCloud());
                }
                else
                {
                    SignedOut();
                }
            }, true);

			AppLovin.InitializeSdk ();
			AppLovin.PreloadInterstitial ();
		} else {
			for (int i=0; i<4; i++){
				// Zero or negative points leave the label empty.
				if (PlayerRIO.cloudSave.myData [i].Points > 0) {
					points [i].text = PlayerRIO.cloudSave.myData [i].Points + "★";
					// Mixes two parts of the stored color with one part black. For example, (1,
					// 0.5, 0, 1) becomes about (0.67, 0.33, 0, 1), so it is darker while alpha
					// stays 1.
					points [i].color = (2 * PlayerRIO.cloudSave.myData [i].Color + Color.black) / 3;
				} else
					points [i].text = "";
			}
			
			if (GameMusic.SoundOn == 1)
				GetComponent<AudioSource>().Play();

			if (UnityEngine.Social.localUser.authenticated)
				SignedIn ();
			else
				SignedOut ();
		}


		AudioButtonsContainer.transform.position = new Vector3 (-6, AudioButtonsContainer.transform.position.y, AudioButtonsContainer.transform.position.z);
		ExitButton.SetActive (true);

	}

	void Exit_Action (object sender, EventArgs e)
	{
		// killing the process skips OnDestroy: save the name and flush PlayerPrefs first
		PlayerRIO.cloudSave.SaveName ();
		// Flushing PlayerPrefs here matters because Kill ends the process without a normal
		// shutdown.
		PlayerPrefs.Save ();
		Process.GetCurrentProcess ().Kill ();
	}

	void Achievments_Action (object sender, EventArgs e)
	{
        UnityEngine.Social.ShowAchievementsUI ();
	}

	void SignOut_Action (object sender, EventArgs e)
	{
		GooglePlayGames.PlayGamesPlatform.Instance.SignOut ();
		SignedOut ();
	}

	void SignedIn ()
	{
		SignIn.gameObject.SetActive (false);
		SignInArrow.gameObject.SetActive (false);
		SignOut.gameObject.SetActive (true);
		// The achievements button is toggled through its grandparent, so the whole container
		// appears or disappears with the sign-in state.
		Achievments.transform.parent.parent.gameObject.SetActive (true);
	}

	void SignedOut ()
	{
		SignIn.gameObject.SetActive (true);
		SignInArrow.gameObject.SetActive (true);
		SignOut.gameObject.SetActive (false);
		Achievments.transform.parent.parent.gameObject.SetActive (false);

	}

	void SignIn_Action (object sender, EventArgs e)
	{
        UnityEngine.Social.localUser.Authenticate((bool success) =>
        {
            if (success)
            {
                SignedIn();
                // The name is only replaced while it still equals the literal compared here, so a
                // nickname the user typed is kept.
                if (PlayerRIO.me.Name == "Rebel")
                    PlayerRIO.me.Name = UnityEngine.Social.localUser.userName;
                PlayerRIO.cloudSave.SaveName();
                StartCoroutine(PlayerRIO.cloudSave.LoadDataFromCloud());
            }
        });
	}

	void OnGUI()
	{
	
		GUIStyle st=new GUIStyle(GUI.skin.textField);
		st.fontSize=nicknameFontSize;
		st.alignment=TextAnchor.MiddleLeft;
		BoxCollider2D b=nicknameBoxOverButton;

		Vector3 min=b.bounds.min;
		Vector3 max=b.bounds.max;
	
		// World y is negated before projection; the rect height below is min.y - max.y to fit GUI
		// space, where y grows downward.
		min.y=-min.y;
		min=Camera.main.WorldToScreenPoint(min);

		max.y=-max.y;
		max=Camera.main.WorldToScreenPoint(max);

		// The font scales with the field's on-screen width: a 400-pixel-wide field with
		// nicknameFontSize 20 gets size 40.
		st.fontSize=(int)((max.x-min.x)/200f*nicknameFontSize);

		// Each frame's edit is capped at 24 characters and stripped of newlines and
		// PlayerRIO.recordSeparator, so the stored name never contains them.
		PlayerRIO.me.Name=GUI.TextField(new Rect(min.x,min.y,max.x-min.x,min.y-max.y), PlayerRIO.me.Name, 24, st)
			.Replace(Environment.NewLine,string.Empty).Replace(PlayerRIO.recordSeparator.ToString(),string.Empty);
	}

	void OnDestroy ()
	{
		// Clears the static reference so CloudSave no longer points at this menu's labels once it
		// is gone.
		CloudSave.points = null;
		PlayerRIO.cloudSave.SaveName ();
	}
}
