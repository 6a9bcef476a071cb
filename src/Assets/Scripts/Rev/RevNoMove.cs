/*
 * Shows a panel telling the current side it has no legal move, then passes the turn. Init opens
 * the parent panel and paints its sprites in the blocked side's color. At the end of the frame, it
 * switches the game's CurrentColor to the other side and re-marks that side's legal cells.
 * Releasing the click shrinks the panel and, if the side now to move is the AI, starts its move
 * after a short delay.
 */
using System.Collections;
using UnityEngine;

public class RevNoMove : MonoBehaviour {

	public RevGame board;
	public Sprite potentialBlack;
	public Sprite potentialWhite;
	public Sprite black;
	public Sprite white;

	// Use this for initialization
	public void Init () {
		
		transform.parent.gameObject.SetActive(true);
		if (board.CurrentColor == RevPiece.PieceColor.Black) {
			// Child 6 shows a solid piece, and children 1 to 4 show move markers, both in the
			// blocked side's color.
			transform.parent.GetChild(6).GetComponent<SpriteRenderer>().sprite = black;
			for (int i = 1; i <= 4; i++)
				transform.parent.GetChild(i).GetComponent<SpriteRenderer>().sprite = potentialBlack;
		} else {
			transform.parent.GetChild(6).GetComponent<SpriteRenderer>().sprite = white;
			for (int i = 1; i <= 4; i++)
				transform.parent.GetChild(i).GetComponent<SpriteRenderer>().sprite = potentialWhite;
		}
		GetComponent<Animator>().Play("SmallerBack");
		transform.parent.GetComponent<Animator>().Play("Grow");
		StartCoroutine(WaitChangeColor());
	}

	private void OnMouseDown()
	{
		GetComponent<Animator>().Play("Smaller");
	}

	private void OnMouseUp()
	{
		transform.parent.GetComponent<Animator>().Play("Shrink");
		// By this point, WaitChangeColor has already passed the turn, so CurrentColor is the side
		// that gets to move.
		if (PlayerRIO.opponent != null && PlayerRIO.opponent.IsAI && board.CurrentColor != board.MyColor) {
			StartCoroutine(MakeAiMove());
		}
	}

	IEnumerator WaitChangeColor()
	{
        yield return new WaitForEndOfFrame();
        board.CurrentColor = RevPiece.OpposingColor(board.CurrentColor);
        board.GetReadyForNextMove(board.CurrentColor);
    }

	IEnumerator WaitDeactivate()
	{
		yield return new WaitForSeconds(.25f);
		transform.parent.gameObject.SetActive(false);
	}

	// Update is called once per frame
	void Update () {
	}

	private IEnumerator MakeAiMove()
	{
		yield return new WaitForSeconds(.25f);
		// This goes through the game's own MakeAiMove, whose 1.5-second wait is added to this
		// 0.25-second one.
		StartCoroutine(board.MakeAiMove());
	}
}
