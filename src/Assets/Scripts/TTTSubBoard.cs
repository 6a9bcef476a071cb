/*
 * Builds one sub-board's 3x3 pieces and tracks its state colour: None when open, Inactive when
 * locked, White or Black when won, and Grey when full without a line. Setting Color plays the
 * matching animation and game-wide effects. NotifyChange rechecks the pieces with Get3, which
 * TTTGame also runs on the grid of sub-boards.
 */
using UnityEngine;
using System.Collections.Generic;

public class TTTSubBoard : MonoBehaviour, TTTIColor
{
	public GameObject TTTPiecePrefab;
	public TTTGame game;

	public int Row{ get; set;}
	public int Col{ get; set;}
	
	public TTTPiece[,] subBoard = new TTTPiece[3,3];
	
	private TTTPiece.PieceColor color = TTTPiece.PieceColor.None;
	/// <summary>
	/// The old colour is read to choose between TTTSubbActivate and TTTSubbNone, and the new value
	/// is stored only at the end, so that assignment must stay last.
	/// </summary>
	public TTTPiece.PieceColor Color
	{
		get { return color;}
		set
		{
			Animator anim = this.transform.GetComponent<Animator>();
			SpriteRenderer bgsr = this.transform.GetChild(0).GetComponent<SpriteRenderer>();

			// Picks effects for a won side-column sub-board: column 0 uses rows 0 to 2, column 2
			// adds 3, and Black adds 6 more, so Row 1, Col 2 uses particle 4 for White and 10 for
			// Black. The middle column uses gradients and vignettes instead.
			int nparticle = Row;
			if(Col == 2) nparticle += 3;
			
			switch(value)
			{
			case TTTPiece.PieceColor.None:
				if(color == TTTPiece.PieceColor.Inactive)
				{
					anim.Play("TTTSubbActivate");
				}
				else
				{
					anim.Play("TTTSubbNone");
				}

				if(this.Row == 1 && this.Col == 1)
				{
					game.Vignettes[0].gameObject.SetActive(true);
					game.Vignettes[1].gameObject.SetActive(false);
					game.Vignettes[2].gameObject.SetActive(false);
				}

				break;
			case TTTPiece.PieceColor.White:
				bgsr.sortingLayerName = "Characters front";
				anim.Play("TTTSubbRing");
				
				if(Col == 0 || Col == 2)
				{
					game.Particles[nparticle].gameObject.SetActive(true);
					game.Particles[nparticle].GetComponent<ParticleSystem>().Play();
				}
				else
				{
					switch(Row)
					{
					case 0:
						game.Gradients[0].gameObject.SetActive(true);
						break;
					case 1:
						game.Vignettes[0].gameObject.SetActive(false);
						game.Vignettes[1].gameObject.SetActive(true);
						game.Vignettes[2].gameObject.SetActive(false);
						break;
					case 2:
						game.Gradients[1].gameObject.SetActive(true);
						break;
					}
				}
				break;
			case TTTPiece.PieceColor.Black:
				bgsr.sortingLayerName = "Characters front";
				anim.Play("TTTSubbCross");
				
				if(Col == 0 || Col == 2)
				{
					game.Particles[nparticle + 6].gameObject.SetActive(true);
					game.Particles[nparticle + 6].GetComponent<ParticleSystem>().Play();
				}
				else
				{
					switch(Row)
					{
					case 0:
						game.Gradients[2].gameObject.SetActive(true);
						break;
					case 1:
						game.Vignettes[0].gameObject.SetActive(false);
						game.Vignettes[1].gameObject.SetActive(false);
						game.Vignettes[2].gameObject.SetActive(true);
						break;
					case 2:
						game.Gradients[3].gameObject.SetActive(true);
						break;
					}
				}
				break;
			case TTTPiece.PieceColor.Grey:
				bgsr.sortingLayerName = "Characters front";
				anim.Play("TTTSubbGrey");
				break;
			case TTTPiece.PieceColor.Inactive:
				bgsr.sortingLayerName = "Characters back";
				anim.Play("TTTSubbInactive");
				break;
			}
			
			color = value;
		}
	}

	void Start ()
	{
		for(int r = 0; r < 3; r++)
		{
			for(int c = 0; c < 3; c++)
			{
				GameObject newObj = Instantiate(TTTPiecePrefab) as GameObject;
				TTTPiece newPiece = newObj.GetComponent<TTTPiece>();
				newObj.transform.parent = gameObject.transform;
				newObj.transform.position = new Vector3(0.96f*c - 0.96f,-0.96f*r + 0.96f) + gameObject.transform.position;
				newPiece.Row = r;
				newPiece.Col = c;
				newPiece.subBoard = this;
				subBoard[r,c] = newPiece;
			}
		}
	}

	/// <summary>
	/// Returns the first complete line of one colour, checking the anti-diagonal (0), then the main
	/// diagonal (1), then for each i column i (i+2) before row i (i+5), or -1 if none. Only Black
	/// and White count, and the list is cleared and then holds the line's three cells. It works for
	/// pieces and sub-boards alike through TTTIColor.
	/// </summary>
	public static int Get3<T>(T[,] board, List<T> list) where T : TTTIColor
	{
		list.Clear();
		if(board[0,2].Color == TTTPiece.PieceColor.Black || board[0,2].Color == TTTPiece.PieceColor.White)
		{
			if(board[0,2].Color == board[1,1].Color && board[0,2].Color == board[2,0].Color)
			{
				list.AddRange(new T[3]{board[0,2], board[1,1], board[2,0]});
				return 0;
			}
		}
		if(board[0,0].Color == TTTPiece.PieceColor.Black || board[0,0].Color == TTTPiece.PieceColor.White)
		{
			if(board[0,0].Color == board[1,1].Color && board[0,0].Color == board[2,2].Color)
			{
				list.AddRange(new T[3]{board[0,0], board[1,1], board[2,2]});
				return 1;
			}
		}
		for(int i = 0; i < 3; i++)
		{
			if(board[0,i].Color == TTTPiece.PieceColor.Black || board[0,i].Color == TTTPiece.PieceColor.White)
			{
				if(board[0,i].Color == board[1,i].Color && board[0,i].Color == board[2,i].Color)
				{
					list.AddRange(new T[3]{board[0,i], board[1,i], board[2,i]});
					return i + 2;
				}
			}
			if(board[i,0].Color == TTTPiece.PieceColor.Black || board[i,0].Color == TTTPiece.PieceColor.White)
			{
				if(board[i,0].Color == board[i,1].Color && board[i,0].Color == board[i,2].Color)
				{
					list.AddRange(new T[3]{board[i,0], board[i,1], board[i,2]});
					return i + 5;
				}
			}
		}
		return -1;
	}

	/// <summary>
	/// Only an open sub-board can be won: a line gives it the line's colour, shows its marker and
	/// plays the big sound if sound is on, while no line and no empty cell make it Grey. Any other
	/// colour, Inactive included, reverts to None when no line remains.
	/// </summary>
	public void NotifyChange()
	{
		List<TTTPiece> currentBoardLine = new List<TTTPiece>();
		int line = Get3(subBoard, currentBoardLine);
		
		if(Color == TTTPiece.PieceColor.None)
		{
			// Checa se já tem trinca
			if(line >= 0)
			{
				Color = currentBoardLine[0].Color;
				
				if(currentBoardLine[0].Color == TTTPiece.PieceColor.White)
				{
					line += 8;
				}
				
				this.transform.GetChild(line+2).gameObject.SetActive(true);
				
				if(GameMusic.SoundOn == 1)
				{
					if(Color == TTTPiece.PieceColor.White) game.SoundWhiteBig.Play();
					else game.SoundBlackBig.Play();
				}
			}
			// Checa se já tem empate
			else 
			{
				bool emptyLeft = false;
				for(int r = 0; r < 3; r++)
				{
					for(int c = 0; c < 3; c++)
					{
						if(subBoard[r,c].Color == TTTPiece.PieceColor.None)
						{
							emptyLeft = true;
						}
					}
				}
				
				if(!emptyLeft)
				{
					Color = TTTPiece.PieceColor.Grey;
				}
			}
		}
		else if(line == -1)
		{
			this.Color = TTTPiece.PieceColor.None;
		}
	}
	
	public void Clear()
	{
		for(int i = 0; i < 16; i++)
		{
			this.transform.GetChild(i+2).gameObject.SetActive(false);
		}
		
		// The pieces are created in Start, so before it runs subBoard is still null and only the
		// markers are hidden.
		if(subBoard[0,0] != null)
		{
			for(int r = 0; r < 3; r++)
			{
				for(int c = 0; c < 3; c++)
				{
					subBoard[r,c].Color = TTTPiece.PieceColor.None;
				}
			}
		}
	}
}
