/*
 * A clickable hex board cell that stores its row, column and color and drives the Animator on its
 * first child. Pressing an empty cell on the player's turn plays a push animation in the game's
 * current color and sets the expressions of the two characters. Releasing over the cell's polygon
 * collider reports the cell to the game. Releasing elsewhere plays the push-back animation and
 * neutral expressions. Setting Color plays the matching settled animation.
 */
using UnityEngine;

public class HexPiece : MonoBehaviour 
{
	public enum PieceColor
	{
		None, White, Black
	}
	
	public struct HexStruct
	{
		public HexPiece.PieceColor Color;
		public int Row;
		public int Col;
	}
	
	public HexGame game;
	private HexPiece.PieceColor color;
	
	public int Row
	{
		get;
		set;
	}
	
	public int Col
	{
		get;
		set;
	}
	
	public PieceColor Color{
		get { return this.color; }
		set {
			// The Animator must be on the first child. The animation plays before the field is
			// stored, so setting the same color again replays it.
			Animator animator = this.transform.GetChild(0).GetComponent<Animator>();
			switch (value)
			{
			case PieceColor.None:
				animator.Play("Nothin");
				break;
			case PieceColor.White:
				animator.Play("HexWhiteComplete");
				break;
			case PieceColor.Black:
				animator.Play("HexBreakComplete");
				break;
			}
			this.color = value;
		}
	}
	
	/// <summary>
	/// Whether the piece is about to be confirmed or not.
	/// </summary>
	public bool IsShaky{
		get;
		set;
	}
	
	void OnMouseDown()
	{
		if ( this.Color == PieceColor.None && game.IsMyTurn() ) {
			if (game.CurrentColor == PieceColor.White)
	        {
	            transform.GetChild(0).GetComponent<Animator>().Play("HexWhitePush");
	            game.Kosmo.transform.GetChild(0).GetChild(0).GetComponent<Animator>().Play("kosmo-scared");
	            game.Picus.transform.GetChild(0).GetChild(0).GetComponent<Animator>().Play("picus-tongue");
	        }
	        else
	        {
	            transform.GetChild(0).GetComponent<Animator>().Play("HexBreakPush");
				game.Kosmo.transform.GetChild(0).GetChild(0).GetComponent<Animator>().Play("kosmo-tongue");
				game.Picus.transform.GetChild(0).GetChild(0).GetComponent<Animator>().Play("picus-scared");
	        }
		}
	}
	
	void OnMouseUp()
	{	
		if ( this.Color == PieceColor.None && game.IsMyTurn() ) {
			Vector3 inputPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
	        // Mouse up reaches the object that was pressed even if the pointer has moved off it.
	        // Rechecking the release point against the collider lets a drag-off cancel the move.
	        if (GetComponent<PolygonCollider2D>().OverlapPoint(new Vector2(inputPos.x, inputPos.y)))
	        {
	            game.OnPieceClicked(Row, Col);
	        }
	        else
	        {
				game.Kosmo.transform.GetChild(0).GetChild(0).GetComponent<Animator>().Play("kosmo-neutral");
				game.Picus.transform.GetChild(0).GetChild(0).GetComponent<Animator>().Play("picus-neutral");
				if (game.CurrentColor == PieceColor.White)
	            	transform.GetChild(0).GetComponent<Animator>().Play("HexWhitePushBack");
	            else
	            	transform.GetChild(0).GetComponent<Animator>().Play("HexBreakPushBack");
			}
		}
	}
	
	/// <summary>
	/// Black maps to White and White maps to Black. None yields None.
	/// </summary>
	public static HexPiece.PieceColor OpposingColor(HexPiece.PieceColor color)
	{
		switch (color)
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
