/*
 * A lobby row for one player, whose first child is an invite button with a sprite and a collider.
 * The row's status sets whether that button shows and which icon it uses. Mouse input selects the
 * row and is forwarded to the lobby. An invite fires only when both press and release land on the
 * button: it starts a game with an AI, accepts an incoming invite, or sends a message and marks
 * the row Invited.
 */
using UnityEngine;

public class PlayerRow : MonoBehaviour {
	PlayerRIO user;
	public Sprite spInvite;
	public Sprite spV;
	public LobbyList lobby;
	bool pressedInvite;
	PlayerStatus status;

	public PlayerRIO User {
		get {
			return user;
		}
		set {
			user = value;
			// The back-link lets the player object reach its own row.
			user.parentRow = this;
		}
	}

	public PlayerStatus Status {
		get {
			return status;
		}
		set {
			status = value;
			if (status == PlayerStatus.Myself || status == PlayerStatus.Invited) {
				transform.GetChild (0).renderer.enabled = false;
			} else {
				transform.GetChild (0).renderer.enabled = true;
				if (status == PlayerStatus.Inviting) {
					transform.GetChild (0).GetComponent<SpriteRenderer> ().sprite = spV;
				} else {
					transform.GetChild (0).GetComponent<SpriteRenderer> ().sprite = spInvite;
				}
				if (lobby.RowSelected == this) {
					lobby.Select (this);
				}
			}
		}
	}

	public void SendInvite () {
		if (user.IsAI) {
			lobby.StartGame (user.Id, true);
		} else if (Status == PlayerStatus.Inviting) {
			StartCoroutine (lobby.AcceptInvite (User.Id));
		} else if (Status == PlayerStatus.Default) {
			if (GameMusic.SoundOn == 1)
				GetComponent<AudioSource> ().Play ();
			StartCoroutine (Game.RioSendMessage (user.Id, "InviteFrom" + PlayerRIO.me.Id + "To" + user.Id, "INVITE:" + PlayerRIO.me.Id));
			// Invited hides the button and matches no branch above, so a second press sends
			// nothing for a human player.
			Status = PlayerStatus.Invited;
		}
	}

	bool IsInvitePressed () {
		Vector3 worldPoint = Camera.main.ScreenToWorldPoint (Input.mousePosition);
		BoxCollider2D inviteBox = transform.GetChild (0).GetComponent<BoxCollider2D> ();
		return inviteBox.OverlapPoint (new Vector2 (worldPoint.x, worldPoint.y));
	}

	void OnMouseDown () {
		lobby.Select (GetComponentInParent<PlayerRow> ());
		pressedInvite = IsInvitePressed ();
		lobby.SendMessage ("OnMouseDown");
	}

	void OnMouseDrag () {
		lobby.SendMessage ("OnMouseDrag");
	}

	void OnMouseUp () {
		// A press that started off the button, or was released off it, sends nothing.
		if (pressedInvite && IsInvitePressed ()) {
			SendInvite ();
		}
		pressedInvite = false;
	}

	public enum PlayerStatus { Default, Invited, Inviting, Myself };
}
