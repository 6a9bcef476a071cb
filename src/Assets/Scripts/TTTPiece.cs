/*
 * A clickable cell of a tic-tac-toe sub-board. Pressing it shows a preview of the current player's
 * mark and changes the two characters' expressions. Releasing over the cell sends the sub-board
 * and cell coordinates to the game, while releasing elsewhere shrinks the preview and resets the
 * expressions. Setting Color plays the matching animation and sound, then notifies the owning
 * sub-board.
 */
using UnityEngine;

public class TTTPiece : MonoBehaviour, TTTIColor
{
	public enum PieceColor { None, White, Black, Grey, Inactive }
	
	public Sprite Ring;
	public Sprite Cross;
	
	public int Row{ get; set;}
	public int Col{ get; set;}

	private PieceColor color = PieceColor.None;
	/// <summary>
	/// White and Black play the mark animation and an optional sound, then call
	/// subBoard.NotifyChange. None only resets the animation, without notifying. Grey and Inactive
	/// store the value but trigger nothing.
	/// </summary>
	public PieceColor Color
	{
		get { return color;}
		set
		{
			// Expects the Animator on the first child. subBoard must be assigned before White or
			// Black is set.
			Animator anim = transform.GetChild(0).GetComponent<Animator>();
			
			color = value;
			switch(value)
			{
			case PieceColor.None:
				anim.Play("TTTNone");
				break;
			case PieceColor.White:
				anim.Play("TTTRing");
				if(GameMusic.SoundOn == 1)
					subBoard.game.SoundWhiteSmall.Play();
				subBoard.NotifyChange();
				break;
			case PieceColor.Black:
				anim.Play("TTTCross");
				if(GameMusic.SoundOn == 1)
					subBoard.game.SoundBlackSmall.Play();
				subBoard.NotifyChange();
				break;
			}
		}
	}

	public TTTSubBoard subBoard;

	void OnMouseDown ()
	{	
		// Reacts only to an empty cell, on a sub-board that is still undecided, during the local
		// player's turn.
		if(Color == PieceColor.None && subBoard.Color == PieceColor.None && subBoard.game.IsMyTurn())
		{
			if(subBoard.game.CurrentColor == PieceColor.White)
			{
				transform.GetChild(0).GetComponent<Animator>().Play("TTTRingPushed");
				subBoard.game.Kosmo.transform.GetChild(0).GetChild(0).GetComponent<Animator>().Play("kosmo-scared");
				subBoard.game.Picus.transform.GetChild(0).GetChild(0).GetComponent<Animator>().Play("picus-tongue");
			}
			else
			{
				transform.GetChild(0).GetComponent<Animator>().Play("TTTCrossPushed");
				subBoard.game.Kosmo.transform.GetChild(0).GetChild(0).GetComponent<Animator>().Play("kosmo-tongue");
				subBoard.game.Picus.transform.GetChild(0).GetChild(0).GetComponent<Animator>().Play("picus-scared");
			}
		}
	}

	void OnMouseUp ()
	{	
		if(Color == PieceColor.None && subBoard.Color == PieceColor.None && subBoard.game.IsMyTurn())
		{
			// Converts the release point to world space, so a release dragged off the cell cancels
			// the move instead of placing it.
			Vector3 v = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			if(GetComponent<BoxCollider2D>().OverlapPoint (new Vector2(v.x, v.y)))
			{
				subBoard.game.OnPieceClicked(subBoard.Row, subBoard.Col, this.Row, this.Col);
			}
			else
			{
				if(subBoard.game.CurrentColor == PieceColor.White) transform.GetChild(0).GetComponent<Animator>().Play("TTTRingMinimize");
				else transform.GetChild(0).GetComponent<Animator>().Play("TTTCrossMinimize");
				
				subBoard.game.Kosmo.transform.GetChild(0).GetChild(0).GetComponent<Animator>().Play("kosmo-neutral");
				subBoard.game.Picus.transform.GetChild(0).GetChild(0).GetComponent<Animator>().Play("picus-neutral");
			}
		}
	}
	
	/// <summary>
	/// Grey, Inactive and None all map to None.
	/// </summary>
	public static PieceColor OpposingColor(PieceColor color)
	{
		switch(color)
		{
		case PieceColor.Black:
			return PieceColor.White;
		case PieceColor.White:
			return PieceColor.Black;
		default:
			return PieceColor.None;
		}
	}
}
