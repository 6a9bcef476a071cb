/*
 * Handles presses on one invitation entry. A press in the lower-left area arms deletion. A press
 * elsewhere selects the inviting player's lobby row, scrolls to it, and arms acceptance if it
 * lands in the right-hand band. On release, the armed action runs only if the pointer is still in
 * the same area; otherwise the entry animates back and pulses. Press and drag events are also
 * forwarded to the parent list.
 */
using UnityEngine;
using System.Collections;

public class Invite : MonoBehaviour {
	public string PlayerId;
	public LobbyList lobby;

	private bool deleteMe;
	private bool acceptMe;

	void Start () {
		if (GameMusic.SoundOn == 1) {
			GetComponent<AudioSource>().Play();
		}
	}

	public IEnumerator WaitMoveUp()
	{
		yield return new WaitForSeconds(0.2f);
		transform.GetChild(0).GetComponent<Animator>().Play("Nothin");
	}

	public IEnumerator WaitPulse()
	{
		yield return new WaitForSeconds(0.2f);
		GetComponent<Animator>().Play("Float");
	}

	public IEnumerator WaitDestroy()
	{
		yield return new WaitForSeconds(0.2f);
		Destroy(this.gameObject);
	}

	/// <summary>
	/// Lower-left corner test: for a collider of size (2,1) at the origin, the pointer must be at x
	/// &lt; -0.79 and y &lt; -0.15.
	/// </summary>
	bool DeleteMe()
	{
		Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		BoxCollider2D boxCollider = GetComponent<BoxCollider2D>();

		return (mousePos.x < transform.position.x - (0.395f * boxCollider.size.x) && 
		        mousePos.y < transform.position.y - (0.15f * boxCollider.size.y));
	}

	/// <summary>
	/// Right-hand band: x beyond 0.28 of the width past centre, and y within ±0.21 of the height.
	/// </summary>
	bool AcceptMe()
	{
		Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		BoxCollider2D boxCollider = GetComponent<BoxCollider2D>();

		return (mousePos.x > transform.position.x + (0.28f * boxCollider.size.x) && 
		        mousePos.y < transform.position.y + (0.21f * boxCollider.size.y) &&
		        mousePos.y > transform.position.y - (0.21f * boxCollider.size.y));
	}

	void OnMouseDown()
	{
		if (DeleteMe ()) {
			GetComponent<Animator>().Play("Shrink");
			deleteMe = true;
		} else {
			lobby.Select(lobby.playerDictionary[PlayerId].parentRow);
			lobby.MoveToView(lobby.RowSelected.transform.position);
			GetComponent<Animator>().Play("Smaller");
			if(AcceptMe())
				acceptMe = true;
		}
		// Sent after local handling, so the parent receives every press, including delete and
		// accept ones.
		transform.parent.SendMessage("OnMouseDown");
	}

	void OnMouseUp()
	{
		// The region is rechecked on release, so dragging off the armed area cancels the action.
		if (deleteMe && DeleteMe ()) {
			transform.parent.GetComponent<InviteList>().InviteRemove(PlayerId);
		} else if (acceptMe && AcceptMe()) {
			StartCoroutine(lobby.AcceptInvite(PlayerId));
		} else {
			GetComponent<Animator>().Play("SmallerBack");
			StartCoroutine(WaitPulse());
		}
		// Both flags are cleared on each release so the next press starts unarmed.
		acceptMe = false;
		deleteMe = false;
	}

	void OnMouseDrag()
	{
		transform.parent.SendMessage("OnMouseDrag");
	}

	
}
