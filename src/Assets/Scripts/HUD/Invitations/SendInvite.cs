/*
 * Acts as an invite button. Releasing over its collider plays a throw animation and sends an
 * invite through the selected lobby row, the board, or both, whichever is assigned. Releasing
 * elsewhere restores the pressed scale and resumes pulsing. skipAnimations suppresses all
 * animation calls.
 */
using UnityEngine;
using System.Collections;

public class SendInvite : MonoBehaviour {
	public LobbyList lobby;
	public Game board;
	public Sprite SpriteInvite;
	public Sprite SpriteAccept;

	public bool skipAnimations;

    IEnumerator WaitPulse()
    {
    yield return new WaitForSeconds(0.2f);
		GetComponentInParent<Animator>().Play("Pulse");
    }

    void OnMouseDown()
    {
		if (!skipAnimations) {
			GetComponentInParent<Animator>().Play("Smaller06");
		}

    }

	void OnMouseUp()
	{
		Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

		// Releasing over the button sends the invite; pressing and then dragging off cancels it.
		if (GetComponent<BoxCollider2D>().OverlapPoint(new Vector2(mousePos.x, mousePos.y))) {
			
			if (!skipAnimations) {
				transform.GetChild (0).GetComponent<Animator> ().Play ("Throw");
			}

			// These are independent checks, so if both targets are assigned, each sends an invite.
			if (lobby != null) {
				lobby.RowSelected.SendInvite ();
			}

			if (board != null) {
				board.SendInvite ();
			}

		}
		else{
			if (!skipAnimations) {
				GetComponentInParent<Animator> ().Play ("SmallerBack06");
				StartCoroutine (WaitPulse ());
			}
		}
	}
}
