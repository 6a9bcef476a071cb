/*
 * Runs a match on a 3x3 grid of sub-boards, each holding 3x3 pieces, with no opponent, an AI
 * opponent or an online opponent. Moves come from OnPieceClicked, from server messages queued for
 * Update, or from MakeAiMove. All of them go through MakeMove, which checks the sub-board colours
 * for a winning line or a full grid. Otherwise MakeMove passes the turn and calls UpdateActive, so
 * the cell just played picks the next sub-board. Setting CurrentColor plays the turn animations
 * and restarts the clock that Update counts down.
 */
using UnityEngine;
using System;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;
using Assets.Games.TicTacToe.Ai;

public class TTTGame : Game 
{
	public Button again11;
	public GameObject TTTSubBoardPrefab;
	public ParticleSystem[] Particles;
	public SpriteRenderer[] Vignettes;
	public SpriteRenderer[] Gradients;

	public AudioSource SoundBlackSmall;
	public AudioSource SoundBlackBig;
	public AudioSource SoundWhiteSmall;
	public AudioSource SoundWhiteBig;

	public TTTSubBoard[,] board = new TTTSubBoard[3,3];
	private TTTPiece.PieceColor currentColor;
	/// <summary>
	/// Any assignment, even of the same colour, replays both characters' turn animations. With an
	/// opponent and the game on, it also restarts the turn clock and shows the timer only on the
	/// side to move.
	/// </summary>
	public TTTPiece.PieceColor CurrentColor 
	{ 
		get{ return currentColor;}
		set
		{
			currentColor = value;

			if (currentColor == TTTPiece.PieceColor.White)
			{
				Kosmo.transform.GetChild(0).GetComponent<Animator>().Play("SmallerSlow");
				Kosmo.transform.GetChild(0).GetChild(1).GetComponent<Animator>().Play("Shrink");
				Picus.transform.GetChild(0).GetComponent<Animator>().Play("SmallerSlowBack");
				Picus.transform.GetChild(0).GetChild(1).GetComponent<Animator>().Play("Grow");
			}
			else
			{
				Kosmo.transform.GetChild(0).GetComponent<Animator>().Play("SmallerSlowBack");
				Kosmo.transform.GetChild(0).GetChild(1).GetComponent<Animator>().Play("Grow");
				Picus.transform.GetChild(0).GetComponent<Animator>().Play("SmallerSlow");
				Picus.transform.GetChild(0).GetChild(1).GetComponent<Animator>().Play("Shrink");
			}

			if(PlayerRIO.opponent != null && gameOn)
			{
				lastMoveTime = Time.realtimeSinceStartup;
				if(currentColor == MyColor)
				{
					// Child 3 is the bar Update shrinks and child 4 is the seconds text it writes.
					infoMe.transform.GetChild(3).gameObject.SetActive(true);
					infoMe.transform.GetChild(4).gameObject.SetActive(true);
					infoOpponent.transform.GetChild(3).gameObject.SetActive(false);
					infoMe.transform.GetChild(3).localScale = Vector3.one;
				} 
				else
				{
					infoMe.transform.GetChild(3).gameObject.SetActive(false);
					infoMe.transform.GetChild(4).gameObject.SetActive(false);
					infoOpponent.transform.GetChild(3).gameObject.SetActive(true);
					infoOpponent.transform.GetChild(3).localScale = Vector3.one;
				}
			}
		}
	}

	/// <summary>
	/// Stored as the IAmPicusWhite flag, so any value other than White, None included, reads back
	/// as Black.
	/// </summary>
	public TTTPiece.PieceColor MyColor
	{
		get
		{
			if (IAmPicusWhite) return TTTPiece.PieceColor.White;
			else return TTTPiece.PieceColor.Black; 
		}
		set
		{
			if (value == TTTPiece.PieceColor.White) IAmPicusWhite = true;
			else IAmPicusWhite = false;
		}
	}

	void Start()
	{
		base.Start ();

		again11.Action += delegate(object sender, EventArgs e)
		{
			StartCoroutine(NewGame(true));
		};

		for(int r = 0; r < 3; r++)
		{
			for(int c = 0; c < 3; c++)
			{
				GameObject newObj = Instantiate(TTTSubBoardPrefab) as GameObject;
				TTTSubBoard newSub = newObj.GetComponent<TTTSubBoard>();
				newObj.transform.parent = gameObject.transform;
				newObj.transform.position = new Vector3(2.98f*c - 2.98f,-2.98f*r + 2.98f) + gameObject.transform.position;
				newSub.Row = r;
				newSub.Col = c;
				newSub.game = this;
				board[r,c] = newSub;
			}
		}

		if(PlayerRIO.opponent != null && PlayerRIO.opponent.IsAI)
		{
			ai = new Ai();
			ai.Difficulty = PlayerRIO.opponent.AIDifficulty; 
		}

		StartCoroutine(NewGame(false));
	}

	public Ai ai;

	void Update ()
	{
		base.Update();

		if(serverUpdates.Count > 0)
		{
			// Baixar o buffer do servidor
			string msg = serverUpdates.Dequeue();

			if(!gameOn)
			{
				// Ainda não o jogo não foi inicializado
				if(msg == onlineHeader + ":INVITE")
				{
					inviteReceived = true;
					if(inviteReceived && inviteSent)
					{
						StartCoroutine(NewGame(true));
					}
					else
					{
						bottle.transform.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>().sprite = bottle.SpriteAccept;
					}
				}
				else if(msg == onlineHeader + ":EXIT")
				{
					opponentPresent = false;
					OpponentExitUpdates();
				}
			}
			else
			{
				// Jogo inicializado interpreta mensagens durante o jogo
				if(msg == onlineHeader + ":SKIP")
				{
					CurrentColor = TTTPiece.OpposingColor(CurrentColor);
					GetReadyForNextMove(CurrentColor);
				}
				else if(msg == onlineHeader + ":GIVEUP")
				{
					// Oponente desistiu
					GameOver(MyColor, false);
				}
				else if(msg == onlineHeader + ":EXIT")
				{
					opponentPresent = false;
					GameOver(MyColor, false);
					OpponentExitUpdates();
				}
				else if(msg.StartsWith(onlineHeader + ":"))
				{
					// Strips the header and its colon, then splits the rest: header:1:2:0:1 yields
					// [1,2,0,1], the piece at row 0, column 1 of board[1,2].
					msg = msg.Remove(0, onlineHeader.Length+1);
					string[] splittedMsg = msg.Split(':');
					int brow, bcol, row, col;
					// The checks stop at the first failure, so the indices are known to be 0 to 2
					// before they index the arrays. A move is applied only on the opponent's turn,
					// into an open sub-board and an empty cell; anything else is dropped.
					if(splittedMsg.Length >= 4
						&& TryParseIndex(splittedMsg[0], out brow)
						&& TryParseIndex(splittedMsg[1], out bcol)
						&& TryParseIndex(splittedMsg[2], out row)
						&& TryParseIndex(splittedMsg[3], out col)
						&& CurrentColor != MyColor
						&& board[brow,bcol].Color == TTTPiece.PieceColor.None
						&& board[brow,bcol].subBoard[row,col] != null
						&& board[brow,bcol].subBoard[row,col].Color == TTTPiece.PieceColor.None)
					{
						MakeMove(CurrentColor, brow, bcol, row, col);
					}
				}
			}
		}

		if(PlayerRIO.opponent != null && gameOn)
		{
			// Own turns last 16 seconds and the opponent's last 30. per is the fraction of the
			// turn left, and rest is the seconds shown, one more than remain: 5 s into an own turn
			// gives per = 1 - 5/16 = 0.6875 and rest = 17 - 5 = 12, shown as 12s.
			float turnDuration = 16;
			if(CurrentColor != MyColor) turnDuration = 30;

			float per = 1 - (Time.realtimeSinceStartup - lastMoveTime)/turnDuration;
			float rest = (1 + turnDuration) - (Time.realtimeSinceStartup - lastMoveTime);

			if(per < 0)
			{
				// Timing out on one's own turn only passes the turn, either telling a human
				// opponent with SKIP or starting the AI. The opponent timing out ends the game as
				// this player's win.
				if(CurrentColor == MyColor)
				{
					if(PlayerRIO.opponent != null && !PlayerRIO.opponent.IsAI)
						StartCoroutine(RioSendMessage(PlayerRIO.opponent.Id, "RevMoveResign", onlineHeader + ":SKIP"));
					
					CurrentColor = TTTPiece.OpposingColor(CurrentColor);
					GetReadyForNextMove(CurrentColor);

					if(PlayerRIO.opponent != null && PlayerRIO.opponent.IsAI)
						StartCoroutine(MakeAiMove());
				}
				else
				{
					GameOver(MyColor, false);
				}
			}
			else
			{
				if(CurrentColor == MyColor)
				{
					infoMe.transform.GetChild(3).localScale = new Vector3(per, 1, 1);
					infoMe.transform.GetChild(4).GetComponent<TextMesh>().text = ((int)rest).ToString() + "s";

					// Below 40% left, the bar alternates colours every third of a second, because
					// (int)(time*3) changes parity three times a second.
					if(per < 0.4 && (int)(Time.realtimeSinceStartup*3)%2 == 0)
						infoMe.transform.GetChild(3).GetComponent<SpriteRenderer>().color = timerColorShort;
					else
						infoMe.transform.GetChild(3).GetComponent<SpriteRenderer>().color = timerColorLong;
				}
				else
				{
					infoOpponent.transform.GetChild(3).localScale = new Vector3(per, 1, 1);
				}
			}
		}
	}

	/// <summary>
	/// GameOver uses this with getReadyForMove false, so the winner is shown as the side to move
	/// one frame end later without the moods being recomputed.
	/// </summary>
	IEnumerator WaitSetColor(TTTPiece.PieceColor color, bool getReadyForMove)
	{
		yield return new WaitForEndOfFrame();
		CurrentColor = color;
		if(getReadyForMove) GetReadyForNextMove(CurrentColor);
	}

	public override void GameOverChicken()
	{
		GameOver(TTTPiece.OpposingColor(MyColor), true);
	}

	/// <summary>
	/// After the base GameOver, a draw sets neutral moods and, with an opponent, is recorded
	/// through PlayerRIO.Draw and saved. A win shows the winner, plays the jingle and moods, and
	/// reports whether this player won. Offline, again11 appears; otherwise player info refreshes
	/// and the bottle shows if the opponent is still present.
	/// </summary>
	void GameOver(TTTPiece.PieceColor winner, bool chicken = false)
	{
		GameOver();

		switch(winner)
		{
		case TTTPiece.PieceColor.None:
			StartCoroutine(WaitKosmoPicusAnimation("kosmo-neutral", "picus-neutral"));

			if (CurrentColor == TTTPiece.PieceColor.White)
			{
				Kosmo.transform.GetChild(0).GetComponent<Animator>().Play("SmallerSlowBack");
				Kosmo.transform.GetChild(0).GetChild(1).GetComponent<Animator>().Play("Grow");
			}
			else
			{
				Picus.transform.GetChild(0).GetComponent<Animator>().Play("SmallerSlowBack");
				Picus.transform.GetChild(0).GetChild(1).GetComponent<Animator>().Play("Grow");
			}

			if(PlayerRIO.opponent != null)
			{
				PlayerRIO.Draw();
				PlayerRIO.cloudSave.SaveState();
			}
			break;
		default:
			StartCoroutine(WaitSetColor(winner, false));

			OutroJingle(winner == TTTPiece.PieceColor.White);

			if(winner == TTTPiece.PieceColor.White) StartCoroutine(WaitKosmoPicusAnimation("kosmo-sad", "picus-happy"));
			else StartCoroutine(WaitKosmoPicusAnimation("kosmo-happy", "picus-sad"));
			
			MatchResult(MyColor == winner, chicken);
			break;
		}

		if(PlayerRIO.opponent == null)
			again11.gameObject.SetActive(true);
		else
		{
			UpdatePlayerInfo();
			if(opponentPresent) ShowBottle();
		}

		GetComponent<Animator>().Play("RevBoardSmaller");
	}

	public override IEnumerator NewGame(bool isRestart)
	{
		if(isRestart)
		{
			GetComponent<Animator>().Play("RevBoardSmallerBack");

			if(PlayerRIO.opponent != null)
			{
				MyColor = TTTPiece.OpposingColor(MyColor);
			}

			// Children 0 to 15 are the grid line markers that MakeMove grows: 0 to 7 for Black
			// lines and 8 to 15 for White.
			for(int i = 0; i < 16; i++) transform.GetChild(i).GetComponent<Animator>().Play("Shrink");
		}

		for(int r = 0; r < 3; r++)
		{
			for(int c = 0; c < 3; c++)
			{
				board[r,c].Color = TTTPiece.PieceColor.None;
				board[r,c].Clear();
			}
		}

		foreach(ParticleSystem psys in Particles)
		{
			psys.Stop();
			psys.gameObject.SetActive(false);
		}
		
		foreach(SpriteRenderer sr in Gradients)
		{
			sr.gameObject.SetActive(false);
		}

		yield return new WaitForEndOfFrame();
		
		CurrentColor = TTTPiece.PieceColor.Black;

		NewGame();
		GetReadyForNextMove(CurrentColor);

		if(PlayerRIO.opponent != null && PlayerRIO.opponent.IsAI && CurrentColor != MyColor)
		{
			StartCoroutine(MakeAiMove());
		}

		bottle.gameObject.SetActive(false);
		again11.gameObject.SetActive(false);
	}

	/// <summary>
	/// The game may end during the one-second wait, so GameOn is checked again. The move is then
	/// played for whatever CurrentColor holds after the further half second.
	/// </summary>
	public IEnumerator MakeAiMove()
	{
		yield return new WaitForSeconds(1f);

		if(GameOn)
		{
			TTTPiece nextMove = ai.GetNextMove(this);
			yield return new WaitForSeconds(0.5f);
			MakeMove(CurrentColor, nextMove);
		}
	}

	public void MakeMove(TTTPiece.PieceColor color, TTTPiece piece)
	{
		piece.Color = color;
		moveCounter ++;

		lastMove = piece;
		
		// Fim de jogo
		//-------------
		List<TTTSubBoard> currentBoardLine = new List<TTTSubBoard>();
		int line = TTTSubBoard.Get3(board, currentBoardLine);
		
		// Casos de vitória:
		if(line >= 0)
		{
			// CurrentColor is still the mover here, since the turn flips only below. A White win
			// along grid row 1 gives Get3 a result of 6, plus 8, so marker child 14 grows.
			if(CurrentColor == TTTPiece.PieceColor.White)
			{
				line += 8;
			}
			
			transform.GetChild(line).GetComponent<Animator>().Play("Grow");
			GameOver(CurrentColor);
		}
		// Casos de empate:
		else 
		{
			// With no line, any open or inactive sub-board means play goes on. Once all nine are
			// decided, the colour with more won sub-boards wins and Grey counts for neither: 4
			// White, 3 Black and 2 Grey is a White win, while 3-3-3 is a draw.
			bool openBoardLeft = false;
			int wcount = 0;
			int bcount = 0;
			foreach(TTTSubBoard b in board)
			{
				switch(b.Color)
				{
				case TTTPiece.PieceColor.None:
				case TTTPiece.PieceColor.Inactive:
					openBoardLeft = true;
					break;
				case TTTPiece.PieceColor.White:
					wcount ++;
					break;
				case TTTPiece.PieceColor.Black:
					bcount ++;
					break;
				}
			}
			
			if(!openBoardLeft)
			{
				if(wcount > bcount) GameOver(TTTPiece.PieceColor.White);
				else if(bcount > wcount) GameOver(TTTPiece.PieceColor.Black);
				else GameOver(TTTPiece.PieceColor.None);
			}
			else
			{
				CurrentColor = TTTPiece.OpposingColor(CurrentColor);
				GetReadyForNextMove(CurrentColor);
				
				// A piece at row 2, column 0 of any sub-board sends the next move to board[2,0].
				UpdateActive(piece.Row, piece.Col);

				if(PlayerRIO.opponent != null && PlayerRIO.opponent.IsAI && MyColor != CurrentColor)
				{
					StartCoroutine(MakeAiMove());
				}
			}
		}
	}

	/// <summary>
	/// An open target becomes the only playable sub-board: it is set to None and every other None
	/// sub-board turns Inactive, while won and Grey ones stay as they are. A decided target reopens
	/// every Inactive sub-board, so the next move may go to any open one.
	/// </summary>
	public void UpdateActive(int row, int col)
	{
		if(board[row,col].Color == TTTPiece.PieceColor.None || board[row,col].Color == TTTPiece.PieceColor.Inactive)
		{
			board[row,col].Color = TTTPiece.PieceColor.None;
			
			for(int r = 0; r < 3; r++)
			{
				for(int c = 0; c < 3; c++)
				{
					if(r != row || c != col)
					{
						if(board[r,c].Color == TTTPiece.PieceColor.None)
						{
							board[r,c].Color = TTTPiece.PieceColor.Inactive;
						}
					}
				}
			}
		}
		else
		{
			for(int r = 0; r < 3; r++)
			{
				for(int c = 0; c < 3; c++)
				{
					if(board[r,c].Color == TTTPiece.PieceColor.Inactive)
					{
						board[r,c].Color = TTTPiece.PieceColor.None;
					}
				}
			}
		}
	}

	public void MakeMove(TTTPiece.PieceColor color, int brow, int bcol, int row, int col)
	{
		MakeMove(color, board[brow,bcol].subBoard[row,col]);
	}

	/// <summary>
	/// Accepts only integers 0 to 2, parsed with invariant culture, so indices taken from a message
	/// stay inside the 3x3 arrays.
	/// </summary>
	private static bool TryParseIndex(string text, out int value)
	{
		return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture.NumberFormat, out value)
			&& value >= 0 && value < 3;
	}

	/// <summary>
	/// Moods follow the count of sub-boards each colour has won. An equal count is neutral, a
	/// one-board lead makes the trailing character suspicious, and a larger lead makes it sad, so 3
	/// White to 1 Black plays kosmo-sad and picus-happy.
	/// </summary>
	public void GetReadyForNextMove(TTTPiece.PieceColor color)
	{
		float blacks = 0;
		float whites = 0;
		for(int r = 0; r < 3; r++)
		{
			for(int c = 0; c < 3; c++)
			{
				if(board[r,c].Color == TTTPiece.PieceColor.White) whites ++;
				if(board[r,c].Color == TTTPiece.PieceColor.Black) blacks ++;
			}
		}

		if(whites == blacks)
		{
			StartCoroutine(WaitKosmoPicusAnimation("kosmo-neutral", "picus-neutral"));
		}
		else 
		{
			if(whites > blacks)
			{
				if(whites > blacks + 1) StartCoroutine(WaitKosmoPicusAnimation("kosmo-sad", "picus-happy"));
				else StartCoroutine(WaitKosmoPicusAnimation("kosmo-suspicious", "picus-happy"));
			}
			if(blacks > whites)
			{
				if(blacks > whites + 1) StartCoroutine(WaitKosmoPicusAnimation("kosmo-happy", "picus-sad"));
				else StartCoroutine(WaitKosmoPicusAnimation("kosmo-happy", "picus-suspicious"));
			}
		}
	}

	public bool IsMyTurn()
	{
		return GameOn && (PlayerRIO.opponent == null || CurrentColor == MyColor);
	}

	public void OnPieceClicked(int brow, int bcol, int row, int col)
	{
		if(board[brow,bcol].subBoard[row,col].Color == TTTPiece.PieceColor.None && IsMyTurn())
		{
			// atualiza no jogo local
			MakeMove(CurrentColor, brow, bcol, row, col);
			
			// manda a msg pro oponente
			if(PlayerRIO.opponent != null && !PlayerRIO.opponent.IsAI)
			{
				string msg = onlineHeader
					+ ":" + brow.ToString(CultureInfo.InvariantCulture.NumberFormat)
					+ ":" + bcol.ToString(CultureInfo.InvariantCulture.NumberFormat)
					+ ":" + row.ToString(CultureInfo.InvariantCulture.NumberFormat)
					+ ":" + col.ToString(CultureInfo.InvariantCulture.NumberFormat);
				// The first copy is prefixed with moveCounter, already raised by MakeMove and
				// padded to three digits, so move 5 gives 005. The last argument is the plain form
				// that Update parses.
				StartCoroutine(RioSendMessage(PlayerRIO.opponent.Id, moveCounter.ToString(CultureInfo.InvariantCulture.NumberFormat).PadLeft(3, '0') + msg, msg));
			}
		}
	}
}
