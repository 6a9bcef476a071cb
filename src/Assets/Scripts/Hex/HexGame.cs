/*
 * Runs an 11×11 Hex match in a Unity scene. Start lays out the piece objects and launches the
 * NewGame coroutine. Moves then arrive from clicks (OnPieceClicked), from the AI coroutine or from
 * opponent messages drained in Update, and all of them go through MakeMove. MakeMove places the
 * stone, runs the breadth-first connection check in IsGameOver on a copy of the board, and then
 * either ends the game or hands the turn over through the CurrentColor setter and
 * GetReadyForNextMove. The one-time swap in HexInvert reuses MakeMove with no stone just to pass
 * the turn, and every path shares moveCounter, CurrentColor and _board.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

public class HexGame : Game
{
	/// <summary>
	/// Rows and columns both run 0..10. IsGameOver hardcodes 10 as the far edge, so it depends on
	/// this value.
	/// </summary>
	public const int BOARD_SIZE = 11;
	
	public GameObject RevPiecePrefab;
	public GameObject Vignete;
	
	public Button again11;
	public Button hexInvert;

	public GameObject[] Snow;
	public Animator GreenPastures;
	public ParticleSystem BurningGround;
	public Animator Snows;
	
	public LineRenderer Lightning;

	public AudioSource SoundWhite;
	public AudioSource SoundBlack;

	/// <summary>
	/// Indexed [row, col]. It is filled once in Start and afterwards only recoloured, so the same
	/// piece objects are reused across games.
	/// </summary>
	public HexPiece[,] _board = new HexPiece[BOARD_SIZE, BOARD_SIZE];
	/// <summary>
	/// Backing field only; assign through CurrentColor so the turn animations and the move-clock
	/// reset run.
	/// </summary>
	private HexPiece.PieceColor currentColor;
	
	/// <summary>
	/// Setting it swaps which character's animation shrinks. In an online game that is running, it
	/// also restarts the move clock by stamping lastMoveTime and shows the countdown bar (plus
	/// seconds on the local side) for whoever now has the turn.
	/// </summary>
	public HexPiece.PieceColor CurrentColor
	{
		get
		{ 
			return currentColor; 
		}
		set 
		{
			currentColor = value;
	        if (currentColor == HexPiece.PieceColor.White)
	        {
				Kosmo.transform.GetChild(0).GetComponent<Animator>().Play("SmallerSlow");
				Picus.transform.GetChild(0).GetComponent<Animator>().Play("SmallerSlowBack");
			} else
		    {
				Kosmo.transform.GetChild(0).GetComponent<Animator>().Play("SmallerSlowBack");
				Picus.transform.GetChild(0).GetComponent<Animator>().Play("SmallerSlow");
			}

			if (PlayerRIO.opponent != null && gameOn) {
				lastMoveTime = Time.realtimeSinceStartup;
				
				if ( currentColor == this.MyColor ) {
					infoMe.transform.GetChild(3).gameObject.SetActive(true);
					infoMe.transform.GetChild(4).gameObject.SetActive(true);
					infoOpponent.transform.GetChild(3).gameObject.SetActive(false);
				} else {
					infoMe.transform.GetChild(3).gameObject.SetActive(false);
					infoMe.transform.GetChild(4).gameObject.SetActive(false);
					infoOpponent.transform.GetChild(3).gameObject.SetActive(true);
				}
			}
	    }
	}
			
	
	/// <summary>
	/// Stored only as IAmPicusWhite: White maps to true, and any other value, None included, maps
	/// to false.
	/// </summary>
	public HexPiece.PieceColor MyColor
	{
		get { return this.IAmPicusWhite ? HexPiece.PieceColor.White : HexPiece.PieceColor.Black; }
		set
		{
			if ( value == HexPiece.PieceColor.White ) {
				this.IAmPicusWhite = true;
			} else {
				this.IAmPicusWhite = false;
			}
		}
	}
	
	// Use this for initialization
	void Start()
	{
		base.Start();
		
		again11.Action+= (sender, e)=>{
			this.StartCoroutine(this.NewGame(true));
		};
		hexInvert.Action+= (sender, e)=>{
			this.HexInvertButton();
		};
		
		// A column step moves right and down and a row step moves left and down, which gives the
		// diamond layout. For example, cell (1,2) lands at 2*(0.775,-0.42) + (-0.775,-0.42) +
		// (0,4.2) = (0.775, 2.94) relative to this object.
		Vector3 pos = new Vector3(0, 4.2f);
		Vector3 colDif = new Vector3(0.775f, -0.42f);
		Vector3 rowDif = new Vector3(-0.775f, -0.42f);
		
		for ( int i = 0; i < BOARD_SIZE; i++)
		{
			for ( int j = 0;j < BOARD_SIZE; j++)
			{
				GameObject g = Instantiate(RevPiecePrefab) as GameObject;
				g.transform.parent = gameObject.transform;
				
				g.transform.position = (j * colDif) + (i * rowDif) + pos + gameObject.transform.position;
				
				HexPiece piece = g.GetComponent<HexPiece>();
				piece.Row = i;
				piece.Col = j;
				piece.game = this;
				
				SpriteRenderer rend = g.transform.GetChild(0).GetComponent<SpriteRenderer>();
				// The tint fades toward red with distance from the main diagonal. Cell (10,0)
				// gives div 10/32 = 0.3125 and colour (1, 0.6875, 0.6875, 0.8), while diagonal
				// cells stay white.
				float div = i - j;
				if (div < 0f) {
					div = -div;
				}
				div /= 32f;
				rend.color = new Color(1.0f, 1.0f - div, 1.0f - div, 0.8f);
				
				_board[i, j] = piece;
			}
		}
		
		// False means the first game keeps the current colour assignment instead of swapping
		// sides.
		this.StartCoroutine(this.NewGame(false));
	}
	
	/// <summary>
	/// Applies the swap locally and, against a human, sends INVERT. The prefix is moveCounter after
	/// HexInvert's MakeMove has already incremented it, zero-padded to three digits, so 2 becomes
	/// "002".
	/// </summary>
	public void HexInvertButton() {
		this.HexInvert();
		
		if ( PlayerRIO.opponent != null && !PlayerRIO.opponent.IsAI ) {
			string message = onlineHeader + ":INVERT";
			this.StartCoroutine(RioSendMessage(PlayerRIO.opponent.Id, moveCounter.ToString(CultureInfo.InvariantCulture.NumberFormat).PadLeft(3, '0') + message, message));
		}
	}
	
	/// <summary>
	/// Implements the swap offered after the first stone. The scan goes row by row and keeps the
	/// last occupied cell, so it assumes exactly one stone is on the board.
	/// </summary>
	private void HexInvert() {
		// Locate the placed piece
		int row = -1, col = -1;
		
		for ( int i = 0; i < BOARD_SIZE; i++ ) {
			for ( int j = 0; j < BOARD_SIZE; j++ ) {
				if ( _board[i, j].Color != HexPiece.PieceColor.None ) {
					row = i;
					col = j;
				}
			}
		}
		
		// On the diagonal the piece changes color, elsewhere it is mirrored
		if ( row == col ) { 
			_board[row, col].Color = HexPiece.OpposingColor(_board[row, col].Color);
		} else {
			// Off the diagonal the stone moves to the transposed cell, so a stone at (2,5) becomes
			// an opposing-colour stone at (5,2). The original colour must be read here before the
			// next line clears that cell.
			_board[col, row].Color = HexPiece.OpposingColor(_board[row, col].Color);
			_board[row, col].Color = HexPiece.PieceColor.None;
		}
		
		
		// Passing None places nothing and skips the win check, so this only counts the move and
		// hands the turn to the other side.
		MakeMove(HexPiece.PieceColor.None, -1, -1);
	}
	
	// Update is called once per frame
	void Update()
	{
		base.Update();
		
		// At most one queued opponent message is handled per frame; the rest wait for later
		// frames.
		if ( serverUpdates.Count > 0 ) {
			string message = serverUpdates.Dequeue();
			
			if (gameOn) {
				// The opponent's clock ran out, so the turn passes and the counter advances the
				// same way it did on their side.
				if (message == onlineHeader + ":SKIP") {
					this.CurrentColor = HexPiece.OpposingColor(this.CurrentColor);
					this.moveCounter++;
					this.GetReadyForNextMove(this.CurrentColor);
				} else if (message == onlineHeader + ":GIVEUP") {
					// GIVEUP from the opponent means the local player wins.
					GameOver(this.MyColor);
				} else if (message == onlineHeader + ":EXIT") {
					// opponentPresent is cleared before GameOver, so GameOver does not offer the
					// rematch bottle to an absent opponent.
					opponentPresent = false;
					GameOver(this.MyColor);
					this.OpponentExitUpdates();
				} else if (message == onlineHeader + ":INVERT") {
					HexInvert();
				} else if ( message.StartsWith(onlineHeader + ":") ) {
					// Strips the header and its colon, leaving "col:row".
					message = message.Remove(0, onlineHeader.Length + 1);
					string [] colRow = message.Split(new char[] {':'});
					int col, row;
					// The move is applied only if both fields parse, both lie in 0..10, the target
					// cell is empty and it is the opponent's turn. Anything else is dropped
					// without notice.
					if ( colRow.Length >= 2
						&& int.TryParse(colRow[0], NumberStyles.Integer, CultureInfo.InvariantCulture.NumberFormat, out col)
						&& int.TryParse(colRow[1], NumberStyles.Integer, CultureInfo.InvariantCulture.NumberFormat, out row)
						&& col >= 0 && col < BOARD_SIZE && row >= 0 && row < BOARD_SIZE
						&& _board[col, row].Color == HexPiece.PieceColor.None
						&& this.CurrentColor != this.MyColor ) {
						// OnPieceClicked sends its column first, so the sender's column becomes
						// the row index here and vice versa, which places the stone at the cell
						// mirrored across the diagonal.
						MakeMove(CurrentColor, col, row);
					}
				}
			} else {
				// Outside a game, a rematch starts only once an invite has been both received and
				// sent. Otherwise the bottle switches to its accept sprite.
				if ( message == onlineHeader + ":INVITE" ) {
					this.inviteReceived = true;
					
					if ( this.inviteReceived && this.inviteSent ) {
						this.StartCoroutine(this.NewGame(true));
					} else {
						bottle.transform.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>().sprite = bottle.SpriteAccept;
					}
				}  else if ( message == onlineHeader + ":EXIT" ) {
					opponentPresent = false;
					this.OpponentExitUpdates();
				}
			}
		}
		
		
		
		
		// If playing an online game, update the timer
		if ( PlayerRIO.opponent != null && gameOn ) {
			// The local player gets 16 seconds per move and the opponent 30. Eight seconds into
			// the local turn gives 1 - 8/16 = 0.5, and the value goes negative once the limit
			// passes.
			float moveTimeLimit = 16f;
			if ( this.CurrentColor != this.MyColor ) {
				moveTimeLimit = 30f;
			}
			
			float percentage = 1f - (Time.realtimeSinceStartup - lastMoveTime) / moveTimeLimit;
			
			if ( percentage < 0f ) {
				// When the local clock runs out, only the turn is forfeited. When the opponent's
				// clock runs out, the game ends in the local player's favour.
				if ( CurrentColor == this.MyColor ) {
					// SEMD A SKIP to your opponent to prevent him/her the same
					if (PlayerRIO.opponent != null && !PlayerRIO.opponent.IsAI) {
						this.StartCoroutine(RioSendMessage(PlayerRIO.opponent.Id, "RevMoveResign", onlineHeader + ":SKIP"));
					}
					
					this.CurrentColor = HexPiece.OpposingColor(this.CurrentColor);
					this.moveCounter++;
					this.GetReadyForNextMove(this.CurrentColor);
					
					if ( PlayerRIO.opponent != null && PlayerRIO.opponent.IsAI ) {
						this.StartCoroutine(this.MakeAiMove());
					}
				} else {
					this.GameOver(this.MyColor);
				}
			} else {
				if ( CurrentColor == this.MyColor ) {
					infoMe.transform.GetChild(3).localScale = new Vector3(percentage, 1f, 1f);
					// Adding 1 before truncating rounds the shown seconds up, so 0.5 s elapsed of
					// 16 shows "16s".
					infoMe.transform.GetChild(4).GetComponent<TextMesh>().text = ((int) (moveTimeLimit + 1f - (Time.realtimeSinceStartup - lastMoveTime))) + "s";
					// Below 40% remaining, the bar alternates colours every third of a second as
					// (int)(time*3) changes parity.
					if ( percentage < 0.4 && ((int) (Time.realtimeSinceStartup * 3)) % 2 == 0 ) {
						infoMe.transform.GetChild(3).GetComponent<SpriteRenderer>().color = timerColorShort;
					} else {
						infoMe.transform.GetChild(3).GetComponent<SpriteRenderer>().color = timerColorLong;
					}
				} else {
					infoOpponent.transform.GetChild(3).localScale = new Vector3(percentage, 1f, 1f);
				}
			}
		}
	}
	
	/// <summary>
	/// Chickening out counts as a loss for the local player: the opposing colour is passed as the
	/// winner, with the chicken flag set.
	/// </summary>
	public override void GameOverChicken()
	{
		GameOver(HexPiece.OpposingColor(this.MyColor), true);
	}
	
	/// <summary>
	/// Plays the end visuals for the given winner and reports the result from the local player's
	/// side. It then offers a replay: the again11 button offline, or the rematch bottle online if
	/// the opponent is still present.
	/// </summary>
	private void GameOver(HexPiece.PieceColor winner, bool chicken = false)
	{
		GameOver();
		OutroJingle(winner == HexPiece.PieceColor.White);
		// Shrinks the swap button only if it is currently grown, judged by its scale.
		if(hexInvert.transform.localScale.magnitude > 0.1)
			hexInvert.transform.parent.GetComponent<Animator>().Play("Shrink");
		if (winner == HexPiece.PieceColor.White)
		{
			this.StartCoroutine(this.WaitKosmoPicusAnimation("kosmo-sad", "picus-happy"));
			BurningGround.Stop();
			GreenPastures.Play("GreenPasturesOn");
			// The pasture child is mirrored horizontally depending on which side plays White
			// locally.
			if (IAmPicusWhite)
				GreenPastures.transform.GetChild(0).localScale = new Vector3(-2,2,2);
			else
				GreenPastures.transform.GetChild(0).localScale = new Vector3(2,2,2);
		}
		else
		{
			this.StartCoroutine(this.WaitKosmoPicusAnimation("kosmo-happy", "picus-sad"));
			Snows.Play("SnowMelt");
		}

		this.MatchResult(this.MyColor == winner, chicken);

		if (PlayerRIO.opponent == null) {
			again11.gameObject.SetActive(true);
		} else {
			// ONLINE PLAY
			this.UpdatePlayerInfo();

			if ( this.opponentPresent ) {
				this.ShowBottle();
			}
		}
	}

	/// <summary>
	/// Resets the scenery and every cell, swaps sides on online restarts and waits for the end of
	/// the frame. It then starts with White to move and starts the AI if the AI holds White.
	/// </summary>
	public override IEnumerator NewGame(bool isRestart) {
		
		Lightning.gameObject.SetActive(false);
		BurningGround.Play();
		
		GreenPastures.Play("GreenPasturesOff");

		Snows.Play("SnowOn");
		
		// Only online restarts swap colours; offline the colours stay as they are.
		if (isRestart && PlayerRIO.opponent != null) {
			this.MyColor = HexPiece.OpposingColor(this.MyColor);
		}
		
		if (this.MyColor == HexPiece.PieceColor.White) {
			Snow[0].SetActive(false);
			Snow[1].SetActive(false);
			Snow[2].SetActive(true);
			Snow[3].SetActive(true);
		} else {
			Snow[0].SetActive(true);
			Snow[1].SetActive(true);
			Snow[2].SetActive(false);
			Snow[3].SetActive(false);
		}
		
		for ( int i = 0; i < BOARD_SIZE; i++ ) {
			for ( int j = 0; j < BOARD_SIZE; j++ ) {
				_board[i, j].Color = HexPiece.PieceColor.None;
			}
		}
		
		yield return new WaitForEndOfFrame();
		
		// Assigning through the property replays the turn animations and, online, restarts the
		// move clock.
		CurrentColor = HexPiece.PieceColor.White;	
		NewGame();
		this.GetReadyForNextMove(this.CurrentColor);
		
		if ( PlayerRIO.opponent != null && PlayerRIO.opponent.IsAI && this.CurrentColor != this.MyColor ) {
			this.StartCoroutine(this.MakeAiMove());
		}
		
		bottle.gameObject.SetActive(false);
		again11.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Waits two seconds, then checks GameOn again because the game may have ended during the wait.
	/// If HexAI returns null, no move is made and the turn stays where it is.
	/// </summary>
	public IEnumerator MakeAiMove() {
		yield return new WaitForSeconds(2.0f);
		
		if ( this.GameOn ) 
		{
			HexPiece piece = HexAI.MakeMove(this);
			if ( piece != null ) {
				MakeMove(CurrentColor, piece.Row, piece.Col);						
			}
		}
	}

	/// <summary>
	/// Breadth-first search over the snapshot's cells of one colour. For the local player's colour
	/// it seeds from column 0 and looks for column 10; for the other colour it goes from row 0 to
	/// row 10. It returns the winning chain of scene pieces, ordered from the far edge back to the
	/// start edge, or an empty list if the edges are not connected.
	/// </summary>
	public List<HexPiece> IsGameOver(HexPiece.PieceColor color, HexPiece.HexStruct[,] board)
	{
		// The list of path nodes that would win the game
		List<HexPiece> won = new List<HexPiece>();
		
		// BFS nodes info
		int[,,] last = new int[BOARD_SIZE, BOARD_SIZE, 3];	// row * col * ( dist , lastRow, lastCol)
		// A cell is enqueued only while its distance is still 0, so each of the 121 cells enters
		// at most once and 200 slots are enough.
		int[,] queue = new int[200, 2];
		int qStart = 0;
		int qEnd = 0;
		
		// Last node of the path
		int lastRow = -1;
		int lastCol = -1;
		
		// Enqueue the borders
		if ( IAmPicusWhite && color == HexPiece.PieceColor.White || !IAmPicusWhite && color == HexPiece.PieceColor.Black ) { // horizontal
			for ( int i = 0; i < BOARD_SIZE; i++ ) {
				if ( board[i, 0].Color == color ) {
					queue[qEnd, 0] = board[i, 0].Row;
					queue[qEnd, 1] = board[i, 0].Col;
					qEnd++;

					// Seeds get distance 1 so that 0 keeps meaning unvisited. Their parent row of
					// -1 later ends the path walk.
					last[i, 0, 0] = 1;
					last[i, 0, 1] = -1;
				}
			}
		} else {
			for ( int i = 0; i < BOARD_SIZE; i++ ) {
				if ( board[0, i].Color == color ) {
					queue[qEnd, 0] = board[0, i].Row;
					queue[qEnd, 1] = board[0, i].Col;
					qEnd++;

					last[0, i, 0] = 1;
					last[0, i, 1] = -1;
				}
			}
		}
		
		// Breadth first search
		while ( qEnd != qStart ) {
			int x = queue[qStart, 0];
			int y = queue[qStart, 1];
			qStart++;
			
			// Each neighbour gets one more than the current distance. In this [row, col] layout
			// the six hex neighbours checked below are (±1,0), (0,±1), (-1,-1) and (+1,+1).
			int cur = last[x, y, 0] + 1;
			
			// Enqueue adjacent pieces
			// Top left
			if ( x > 0 && board[x-1, y].Color == color && last[x-1, y, 0] == 0 ) {
				queue[qEnd, 0] = x - 1;
				queue[qEnd, 1] = y;
				qEnd++;
				
				last[x-1, y, 0] = cur;
				last[x-1, y, 1] = x;
				last[x-1, y, 2] = y;
			}
			
			// Bottom right
			if ( x + 1 < BOARD_SIZE && board[x + 1, y].Color == color && last[x + 1, y, 0] == 0 ) {
				queue[qEnd, 0] = x + 1;
				queue[qEnd, 1] = y;
				qEnd++;
				
				last[x + 1, y, 0] = cur;
				last[x + 1, y, 1] = x;
				last[x + 1, y, 2] = y;
			}
			
			// Top right
			if ( y > 0 && board[x, y - 1].Color == color && last[x, y - 1, 0] == 0 ) {
				queue[qEnd, 0] = x;
				queue[qEnd, 1] = y - 1;
				qEnd++;
				
				last[x, y - 1, 0] = cur;
				last[x, y - 1, 1] = x;
				last[x, y - 1, 2] = y;
			}
			
			// Bottom left
			if ( y + 1 < BOARD_SIZE && board[x, y + 1].Color == color && last[x, y + 1, 0] == 0 ) {
				queue[qEnd, 0] = x;
				queue[qEnd, 1] = y + 1;
				qEnd++;
				
				last[x, y + 1, 0] = cur;
				last[x, y + 1, 1] = x;
				last[x, y + 1, 2] = y;
			}
			
			// Left
			if ( x > 0 && y > 0 && board[x - 1, y - 1].Color == color && last[x - 1, y - 1, 0] == 0 ) {
				queue[qEnd, 0] = x - 1;
				queue[qEnd, 1] = y - 1;
				qEnd++;
				
				last[x - 1, y - 1, 0] = cur;
				last[x - 1, y - 1, 1] = x;
				last[x - 1, y - 1, 2] = y;
			}
			
			// Right
			if ( x + 1 < BOARD_SIZE && y + 1 < BOARD_SIZE && board[x + 1, y + 1].Color == color && last[x + 1, y + 1, 0] == 0 ) {
				queue[qEnd, 0] = x + 1;
				queue[qEnd, 1] = y + 1;
				qEnd++;
				
				last[x + 1, y + 1, 0] = cur;
				last[x + 1, y + 1, 1] = x;
				last[x + 1, y + 1, 2] = y;
			}
		}
		
		// Get a random shortest path
		int offset = (int) (UnityEngine.Random.value * BOARD_SIZE - 0.0000001f);
	if ( IAmPicusWhite && color == HexPiece.PieceColor.White || !IAmPicusWhite && color == HexPiece.PieceColor.Black ) {
		for ( int i = 0; i < BOARD_SIZE; i++ ) {
			int newI = (i + offset) % BOARD_SIZE;
				if ( last[newI, 10, 0] > 0 ) {
					if ( lastRow == -1 || last[newI, 10, 0] < last[lastRow, lastCol, 0] ) {
						lastRow = newI;
						lastCol = 10;
					}
				}
			}
		} else {
			for ( int j = 0; j < BOARD_SIZE; j++ ) {
				int newJ = (j + offset) % BOARD_SIZE;
				if ( last[10, newJ, 0] > 0 ) {
					if ( lastRow == -1 || last[10, newJ, 0] < last[lastRow, lastCol, 0] ) {
						lastRow = 10;
						lastCol = newJ;
					}
				}
			}
		}
		
		// Create the path
		while ( lastRow != -1 ) {
			// Follows the parent links back to a seed. Pieces are taken from _board, not the
			// snapshot, so the list holds scene objects whose positions the lightning can use.
			won.Add(_board[lastRow, lastCol]);
			int nextRow = last[lastRow, lastCol, 1];
			int nextCol = last[lastRow, lastCol, 2];
			lastRow = nextRow;
			lastCol = nextCol;
		}
		
		return won;
	}
	
	#region AI AND MOVE MAKING

	
	/// <summary>
	/// Makes a value snapshot of the colours, with each entry carrying its own coordinates, so the
	/// connection search works on plain data instead of scene pieces.
	/// </summary>
	public HexPiece.HexStruct[,] CopyBoard()
	{
		HexPiece.HexStruct[,] boardMap = new HexPiece.HexStruct[BOARD_SIZE, BOARD_SIZE];
        for (int i = 0; i < BOARD_SIZE; i++)
            for (int j = 0; j < BOARD_SIZE; j++)
            {
                boardMap[i, j].Color = _board[i, j].Color;
                boardMap[i, j].Row = i;
                boardMap[i, j].Col = j;
            }
		
		return boardMap;
	}
	
	/// <summary>
	/// moveCounter rises on every call, including the colourless pass from HexInvert. The win test
	/// runs only when a stone is placed, and it checks CurrentColor, which the callers pass in as
	/// color.
	/// </summary>
	public void MakeMove(HexPiece.PieceColor color, int row, int col) {
		this.moveCounter++;
		List<HexPiece> won = new List<HexPiece>();
		
		if ( color != HexPiece.PieceColor.None ) {
			_board[row, col].Color = color;
			
			// If sound is activated, play the pieces sounds
			if ( GameMusic.SoundOn == 1 ) {
				if ( color == HexPiece.PieceColor.White ) {
					SoundWhite.Play();
				} else {
					SoundBlack.Play();
				}
			}
			won = IsGameOver(CurrentColor, CopyBoard());
		}
		
		// On a win, the lightning line is threaded through the positions of the winning chain, and
		// the turn is not handed over.
		if (won.Count > 0)
		{
			Lightning.gameObject.SetActive(true);
			
			Lightning.SetVertexCount(won.Count);
			for (int i = 0; i < won.Count; i++)
				Lightning.SetPosition(i, won[i].transform.position);
			
			GameOver(color);
		}
		else
		{
			this.CurrentColor = HexPiece.OpposingColor(this.CurrentColor);
			this.GetReadyForNextMove(this.CurrentColor);
			
			// After a move that does not win, the AI move is scheduled whenever the AI now holds
			// the turn.
			if ( PlayerRIO.opponent != null && PlayerRIO.opponent.IsAI && this.MyColor != this.CurrentColor ) {
				this.StartCoroutine(this.MakeAiMove());
			}
		}
	}
	
	/// <summary>
	/// After the first move, the swap button grows only for the player now to move. At the second
	/// move it shrinks, unless the game is online and it is the local player's turn.
	/// </summary>
	public void GetReadyForNextMove(HexPiece.PieceColor color) {
		this.StartCoroutine(
			this.WaitKosmoPicusAnimation("kosmo-neutral", "picus-neutral")
		);
		
		if ( moveCounter == 1 && this.IsMyTurn() ) {
			hexInvert.transform.parent.GetComponent<Animator>().Play("Grow");
		}
		
		if ( moveCounter == 2 ) {
			if ( this.MyColor != this.CurrentColor || PlayerRIO.opponent == null )
			hexInvert.transform.parent.GetComponent<Animator>().Play("Shrink");
		}
	}
	
	public bool IsMyTurn()
	{
		// Offline, every turn counts as the local player's, so both colours are placed from the
		// same input. Online, only the local colour's turn counts.
		return (PlayerRIO.opponent == null || this.CurrentColor == this.MyColor) && this.GameOn;
	}

	/// <summary>
	/// Ignores occupied cells and out-of-turn clicks. Against a human it sends "header:col:row",
	/// prefixed by the moveCounter that MakeMove has already incremented.
	/// </summary>
	public void OnPieceClicked(int row, int col)
	{
		if (_board[row, col].Color == HexPiece.PieceColor.None && this.IsMyTurn())
		{
			MakeMove(CurrentColor, row, col);
			if ( PlayerRIO.opponent != null && !PlayerRIO.opponent.IsAI ) {
				string message = onlineHeader + ":" + col.ToString(CultureInfo.InvariantCulture.NumberFormat) + 
					":" + row.ToString(CultureInfo.InvariantCulture.NumberFormat);
				this.StartCoroutine(RioSendMessage(PlayerRIO.opponent.Id, moveCounter.ToString(CultureInfo.InvariantCulture.NumberFormat).PadLeft(3, '0') + message, message));
			}
		}
	}
	#endregion
}
