/*
 * Runs one match on a RevBoard as a Unity component. Start creates a clickable scene piece for
 * each cell and stores it in the board, then NewGame sets up the four centre pieces with White to
 * move. Each turn goes through MakeMove: it applies the move, hands the turn to the other color
 * and calls GetReadyForNextMove, which marks that color's legal cells and adjusts the backgrounds
 * and character animations. If the new side cannot move, the game either ends or passes the turn
 * back. Moves come from local clicks, from RevAi after a delay, or from queued online messages
 * read in Update, which also runs the turn timer.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using System;

public class RevGame : Game {

	public GameObject RevPiecePrefab;
	public GameObject Vignete;
	public GameObject BackgroundDefault;
	public GameObject BackgroundSky;
	public GameObject BackgroundFlames;

	public Button again11;
	public RevNoMove NoMoveWindow;

	public AudioSource soundWhite;
	public AudioSource soundBlack1;
	public AudioSource soundBlack2;

	/// <summary>
	/// Assign through CurrentColor rather than this field, so that the side animations and the turn
	/// timer follow the change.
	/// </summary>
	private RevPiece.PieceColor currentColor;
	public RevPiece.PieceColor CurrentColor {
		get {
			return currentColor;
		}
		set {
			currentColor = value;
			if (currentColor == RevPiece.PieceColor.White) {
				Kosmo.transform.GetChild(0).GetComponent<Animator>().Play("SmallerSlow");
				Picus.transform.GetChild(0).GetComponent<Animator>().Play("SmallerSlowBack");
			}
			else {
                Kosmo.transform.GetChild(0).GetComponent<Animator>().Play("SmallerSlowBack");
                Picus.transform.GetChild(0).GetComponent<Animator>().Play("SmallerSlow");
            }
            // This applies only when there is an opponent (AI or online). Resetting lastMoveTime
            // restarts the countdown that Update reads, and only the side to move shows its timer
            // bar.
            if(PlayerRIO.opponent != null && gameOn) {
                lastMoveTime = Time.realtimeSinceStartup;
                if(currentColor == MyColor) {
                    infoMe.transform.GetChild(3).gameObject.SetActive(true);
                    infoMe.transform.GetChild(4).gameObject.SetActive(true);
                    infoOpponent.transform.GetChild(3).gameObject.SetActive(false);
                    infoMe.transform.GetChild(3).localScale = Vector3.one;
                } else {
                    infoMe.transform.GetChild(3).gameObject.SetActive(false);
                    infoMe.transform.GetChild(4).gameObject.SetActive(false);
                    infoOpponent.transform.GetChild(3).gameObject.SetActive(true);
                    infoOpponent.transform.GetChild(3).localScale = Vector3.one;
                }
            }
		}
	}
	
	/// <summary>
	/// MyColor is derived from IAmPicusWhite. Setting White stores true, and any other value,
	/// including None, stores false and reads back as Black.
	/// </summary>
	public RevPiece.PieceColor MyColor {
		get {
			if (IAmPicusWhite) {
				return RevPiece.PieceColor.White;
			} else {
				return RevPiece.PieceColor.Black;
			}
		}
		set {
            if(value == RevPiece.PieceColor.White) {
                IAmPicusWhite = true;
            } else {
                IAmPicusWhite = false;
            }
		}
	}

	private RevBoard _board = new RevBoard();
	private RevAi _ai = new RevAi();
	/// <summary>
	/// These hold the current and target opacity of the default background. GetReadyForNextMove and
	/// GameOver set the target, and FixedUpdate moves the current value toward it.
	/// </summary>
	private float defBackgroundAlphaCurrent = 1;
	private float defBackgroundAlphaTarget = 1;

	// Use this for initialization
	void Start () {
		base.Start();

        // A restart passes true, which swaps the two sides' colors when there is an opponent.
        again11.Action += delegate { StartCoroutine(NewGame(true)); };
        
        for (int row = 0; row < _board.BoardSize; row++) {
			for (int col = 0; col < _board.BoardSize; col++) {
				//instantiate piece object
				GameObject piece = Instantiate(RevPiecePrefab) as GameObject;
				piece.transform.parent = gameObject.transform;
				// Cells are spaced 1.062 units apart, with columns running right and rows running
				// down. Cell (0,0) sits at (-3.675, 3.72) relative to the board object.
				piece.transform.position = new Vector3(1.062f * col - 3.675f, -1.062f * row + 3.72f) + gameObject.transform.position;

				//initialize the script
				RevPiece revPiece = piece.GetComponent<RevPiece>();
				revPiece.Row = row;
				revPiece.Col = col;
                revPiece.MouseDown += revPiece_MouseDown;
                revPiece.MouseUp += revPiece_MouseUp;
				// The scene component itself becomes the board cell, so RevBoard reads and
				// recolors these components directly.
				_board[row, col] = revPiece;
			}
		}


		if (PlayerRIO.opponent != null && PlayerRIO.opponent.IsAI) {
			_ai.Difficulty = PlayerRIO.opponent.AIDifficulty;
			// The AI always takes the color opposite this player's.
			_ai.Color = RevPiece.OpposingColor(MyColor);
		}

		StartCoroutine(NewGame(false));
	}

    void revPiece_MouseUp(object sender, EventArgs e)
    {
        RevPiece piece = sender as RevPiece;
        // Presses on illegal cells, or made while it is not this player's turn, are ignored, using
        // the same checks as MouseDown.
        if(!_board.IsValidMove(CurrentColor, piece.Row, piece.Col)) {
            return;
        }
        if(!IsMyTurn()) {
            return;
        }
        Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        piece.transform.GetChild(0).GetComponent<Animator>().Play("SmallerBack");
        // Stops the shaking that MouseDown started on the pieces this move would flip.
        List<IRevPiece> toShake = _board.GetFlips(CurrentColor, piece.Row, piece.Col);
        foreach (RevPiece p in toShake) {
            p.IsShaky = false;
            p.transform.GetChild(0).GetComponent<Animator>().Play("Nothin");
        }
        // A move is committed only if the pointer is released over the cell it was pressed on.
        // Releasing elsewhere cancels the move and returns both faces to neutral.
        if(piece.GetComponent<BoxCollider2D>().OverlapPoint(new Vector2(pos.x, pos.y))) {
            OnPieceClicked(piece.Row, piece.Col);
        } else {
            Kosmo.transform.GetChild(0).GetChild(0).GetComponent<Animator>().Play("kosmo-neutral");
            Picus.transform.GetChild(0).GetChild(0).GetComponent<Animator>().Play("picus-neutral");
        }
    }

    void revPiece_MouseDown(object sender, EventArgs e)
    {
        RevPiece piece = sender as RevPiece;
        if(!_board.IsValidMove(CurrentColor, piece.Row, piece.Col)) {
            return;
        }
        if(!IsMyTurn()) {
            return;
        }
        piece.transform.GetChild(0).GetComponent<Animator>().Play("Smaller");
        // Previews the move by shaking every piece it would flip. The two faces react according to
        // which color is about to move.
        List<IRevPiece> toShake = _board.GetFlips(CurrentColor, piece.Row, piece.Col);
        foreach (RevPiece p in toShake) {
            StartCoroutine(p.WaitShake());
        }
        if(CurrentColor == RevPiece.PieceColor.White) {
            Kosmo.transform.GetChild(0).GetChild(0).GetComponent<Animator>().Play("kosmo-scared");
            Picus.transform.GetChild(0).GetChild(0).GetComponent<Animator>().Play("picus-tongue");
        } else {
            Kosmo.transform.GetChild(0).GetChild(0).GetComponent<Animator>().Play("kosmo-tongue");
            Picus.transform.GetChild(0).GetChild(0).GetComponent<Animator>().Play("picus-scared");
        }
        
    }

	// Update is called once per frame
	void Update () {
		base.Update();

		// At most one queued server message is handled per frame. Any others wait for the
		// following frames.
		if(serverUpdates.Count > 0) {

			string message = serverUpdates.Dequeue();
			if(gameOn) {
                if(message == onlineHeader + ":SKIP") { //opponent player skip its move
                    CurrentColor = RevPiece.OpposingColor(CurrentColor);
                    GetReadyForNextMove(CurrentColor);
                } else if(message == onlineHeader + ":GIVEUP") { //opponent player gives up, he/she lost
					GameOver(MyColor);
				} else if(message == onlineHeader + ":EXIT") {
                    opponentPresent = false;
                    GameOver(MyColor);
                    OpponentExitUpdates();
				} else if(message.StartsWith(onlineHeader + ":")) {
					message = message.Remove(0, onlineHeader.Length + 1);
					string[] strs = message.Split(':');
					int r;
					int c;
					if(strs.Length >= 2
						&& int.TryParse(strs[0], NumberStyles.Integer, CultureInfo.InvariantCulture.NumberFormat, out r)
						&& int.TryParse(strs[1], NumberStyles.Integer, CultureInfo.InvariantCulture.NumberFormat, out c)
						&& r >= 0 && r < _board.BoardSize
						&& c >= 0 && c < _board.BoardSize
						&& CurrentColor != MyColor
						&& _board.IsValidMove(CurrentColor, r, c)) {
						MakeMove(CurrentColor, r, c);
					}
				}
			} else {
				// game isn't on, and opponent clicked "Play Again"
				if(message == onlineHeader + ":INVITE") {
					inviteReceived = true;
					if(inviteReceived && inviteSent)
						StartCoroutine(NewGame(true));
					else
						bottle.transform.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>().sprite = bottle.SpriteAccept;
                } else if(message == onlineHeader + ":EXIT") {
                    opponentPresent = false;
                    OpponentExitUpdates();
				}
			}
		}
        if(PlayerRIO.opponent != null && gameOn) {

            
            // The time limit is 16 seconds on this player's own turn and 30 seconds while waiting
            // for the opponent.
            float maxTime = 16;
            if(CurrentColor != MyColor) {
                maxTime = 30;
            }
            // The variable a is the fraction of time left. For example, 4 seconds into this
            // player's turn gives 1 - 4/16 = 0.75.
            float a = 1 - ((Time.realtimeSinceStartup - lastMoveTime) / maxTime);
            if(a < 0) {
                // time for move ran out
                if(CurrentColor == MyColor) {
                    // i'm the one that's overdue with moves, then forego the turn
                    if(_board.IsAnyMovePossible(RevPiece.OpposingColor(CurrentColor))) {
                        // opponent can make move if he didn't give up while he was out of turn
                        if(PlayerRIO.opponent != null && !PlayerRIO.opponent.IsAI) {
                            StartCoroutine(RioSendMessage(PlayerRIO.opponent.Id, "RevMoveResign", onlineHeader + ":SKIP"));
                        }
                        
                        // After skipping, the turn passes to the opponent. An AI opponent is
                        // prompted to move at once.
                        CurrentColor = RevPiece.OpposingColor(CurrentColor);
                        GetReadyForNextMove(CurrentColor);
                        if(PlayerRIO.opponent != null && PlayerRIO.opponent.IsAI) {
                            StartCoroutine(MakeAiMove());
                        }
                    } else {
                        // opponent can't make turn also -> game over
                        if(PlayerRIO.opponent != null && !PlayerRIO.opponent.IsAI) {
                            StartCoroutine(RioSendMessage(PlayerRIO.opponent.Id, "RevMoveResign", onlineHeader + ":GIVEUP"));
                        }
                        // When neither side can move after the timeout, the opponent is declared
                        // the winner.
                        GameOver(RevPiece.OpposingColor(MyColor));
                    }
                } else {
                    // opponent didn't make move, i win
                    GameOver(MyColor);
                }
            } else {
                if(CurrentColor == MyColor) {
                    infoMe.transform.GetChild(3).localScale = new Vector3(a, 1, 1);
                    // The label shows (int)(1 + maxTime - elapsed) seconds. After 4.2 seconds of a
                    // 16-second turn, (int)12.8 = 12, so it reads "12s".
                    infoMe.transform.GetChild(4).GetComponent<TextMesh>().text = ((int)(1f + maxTime - (Time.realtimeSinceStartup - lastMoveTime))).ToString() + "s";
                    // Below 40% of the time left, the bar alternates between two colors. The
                    // parity of (int)(time*3) changes every third of a second.
                    if(a < 0.4 && (int)(Time.realtimeSinceStartup * 3) % 2 == 0) {
                        infoMe.transform.GetChild(3).GetComponent<SpriteRenderer>().color = timerColorShort;
                    } else {
                        infoMe.transform.GetChild(3).GetComponent<SpriteRenderer>().color = timerColorLong;
                    }
                } else {
                    infoOpponent.transform.GetChild(3).localScale = new Vector3(a, 1, 1);
                    // While the opponent moves, this player's bar is squashed to zero width.
                    infoMe.transform.GetChild(3).localScale = new Vector3(0, 1, 1);
                }
            }
        }
	}

    /// <summary>
    /// The color change is held until the end of the frame before CurrentColor is set, and before
    /// the next move is prepared if asked.
    /// </summary>
    IEnumerator WaitSetColor(RevPiece.PieceColor color, bool getReadyForMove)
    {
        yield return new WaitForEndOfFrame();
        CurrentColor = color;
        if(getReadyForMove)
            GetReadyForNextMove(CurrentColor);
    }

    override public void GameOverChicken() {
        // Giving up hands the win to the opponent's color and flags the result as a forfeit.
        GameOver(RevPiece.OpposingColor(MyColor), true);
    }

	/// <summary>
	/// Counts both colors and clears leftover Potential markers. A winner of None means the result
	/// is decided by count. If the counts are equal, the game is a draw.
	/// </summary>
	void GameOver(RevPiece.PieceColor winner, bool chicken = false)
	{
        base.GameOver();
		int whiteCount = 0;
		int blackCount = 0;

		for (int row = 0; row < _board.BoardSize; row++) {
			for (int col = 0; col < _board.BoardSize; col++) {
				if (_board[row, col].Color == RevPiece.PieceColor.White)
					whiteCount++;
				if (_board[row, col].Color == RevPiece.PieceColor.Black)
					blackCount++;
				if (_board[row, col].Color == RevPiece.PieceColor.PotentialBlack || _board[row, col].Color == RevPiece.PieceColor.PotentialWhite)
					_board[row, col].Color = RevPiece.PieceColor.None;
			}
		}

		if (winner == RevPiece.PieceColor.None) {
			if (whiteCount > blackCount)
				winner = RevPiece.PieceColor.White;
			if (blackCount > whiteCount)
				winner = RevPiece.PieceColor.Black;
		}

		if (winner == RevPiece.PieceColor.None) {
			//DRAW
			if (CurrentColor == RevPiece.PieceColor.White) {
				// In a draw, only the side whose turn it was plays the shrink-back animation.
				Kosmo.transform.GetChild(0).GetComponent<Animator>().Play("SmallerSlowBack");
			}
			else {
                Picus.transform.GetChild(0).GetComponent<Animator>().Play("SmallerSlowBack");
            }
            if(PlayerRIO.opponent != null) {
                PlayerRIO.Draw();
                PlayerRIO.cloudSave.SaveState();
            }
		} else {
            // WIN OR LOSS
		    StartCoroutine(WaitSetColor(winner, false));
            OutroJingle(winner == RevPiece.PieceColor.White);
			// FixedUpdate then fades the default background fully out, leaving the sky or flames
			// background visible.
			defBackgroundAlphaTarget = 0;
			if (winner == RevPiece.PieceColor.White) {
                StartCoroutine(WaitKosmoPicusAnimation("kosmo-sad", "picus-happy"));
                BackgroundSky.SetActive(true);
                BackgroundFlames.SetActive(false);
			} else {
                StartCoroutine(WaitKosmoPicusAnimation("kosmo-happy", "picus-sad"));
                BackgroundSky.SetActive(false);
                BackgroundFlames.SetActive(true);
            }
           
            MatchResult(MyColor == winner, chicken);
        }
        
		// A game without an opponent shows the restart button. A match refreshes player info and
		// offers the bottle only while the opponent is still present.
		if (PlayerRIO.opponent == null) {
            again11.gameObject.SetActive(true);
            
        }
        else {
            UpdatePlayerInfo();
			if(opponentPresent)
				ShowBottle();
		}

		GetComponent<Animator>().Play("RevBoardSmaller");


	}

	override public IEnumerator NewGame(bool isRestart)
	{
		// On restart against an opponent, the two colors swap. The AI takes this player's old
		// color before MyColor flips, so the two always stay opposite.
		if (isRestart) {
			GetComponent<Animator>().Play("RevBoardSmallerBack");
			if (PlayerRIO.opponent != null) {
				if (PlayerRIO.opponent.IsAI)
					_ai.Color = MyColor; //switch immediately
				MyColor = RevPiece.OpposingColor(MyColor);
			}
				
		}
		
        _board.ClearBoard();
		yield return new WaitForEndOfFrame();

		// In the starting position, White sits on the (3,3)-(4,4) diagonal, Black on the other,
		// and White moves first.
		_board[3, 3].Color = RevPiece.PieceColor.White;
		_board[3, 4].Color = RevPiece.PieceColor.Black;
		_board[4, 3].Color = RevPiece.PieceColor.Black;
		_board[4, 4].Color = RevPiece.PieceColor.White;
		CurrentColor = RevPiece.PieceColor.White;


        NewGame();
        GetReadyForNextMove(CurrentColor);
		// If the AI holds White after a swap, it opens the game.
		if (PlayerRIO.opponent != null && PlayerRIO.opponent.IsAI && CurrentColor != MyColor) {
			StartCoroutine(MakeAiMove());
		}
        
        bottle.gameObject.SetActive(false);
        again11.gameObject.SetActive(false);
	}

	public IEnumerator MakeAiMove()
	{
		// After the 1.5-second pause, GameOn is checked again because the game may have ended
		// during the wait. A null result from the AI makes no move.
		yield return new WaitForSeconds(1.5f);
		if (GameOn) {
			IRevPiece nextMove = _ai.CalculateNextMove(_board);
			if (nextMove != null)
				MakeMove(CurrentColor, nextMove.Row, nextMove.Col);
		}
	}

	/// <summary>
	/// The move is not checked for legality here. Every caller checks IsValidMove first.
	/// </summary>
	public void MakeMove(RevPiece.PieceColor color, int row, int col)
	{
		//apply move
		_board.ApplyMove(color, row, col);
        if(GameMusic.SoundOn == 1) {
            if(color == RevPiece.PieceColor.White) {
                soundWhite.Play();
            }
            else {
                soundBlack1.Play();
                soundBlack2.Play();
            }
        }
        // moveCounter feeds the background threshold in GetReadyForNextMove and the prefix of
        // online move messages.
        moveCounter++;
		//prepare next move
		CurrentColor = RevPiece.OpposingColor(CurrentColor);
        bool validMoveFound = GetReadyForNextMove(CurrentColor);
		if (!validMoveFound) {
			//If no move is possible, the game ends or the turn passes back to the other player
            if (!_board.IsAnyMovePossible(RevPiece.OpposingColor(CurrentColor)))
                GameOver(RevPiece.PieceColor.None);
			else {
				// When the blocked side is the opponent, the turn returns to this player at the
				// end of the frame. When this player is blocked, or in a local game, NoMoveWindow
				// must be dismissed first.
				if (PlayerRIO.opponent != null && CurrentColor != MyColor) {
                    StartCoroutine(WaitSetColor(RevPiece.OpposingColor(CurrentColor), true));
				}
				else
					NoMoveWindow.Init();
			}
		} else if (PlayerRIO.opponent != null && PlayerRIO.opponent.IsAI && MyColor != CurrentColor) {
			StartCoroutine(MakeAiMove());
		}
	}

	public bool GetReadyForNextMove(RevPiece.PieceColor color)
	{
        // Every empty cell, including last turn's markers, is reset. Legal cells get the Potential
        // color only when it is this player's turn, so the opponent's options are never shown. The
        // return value reports whether the color has any legal move.
        bool validMoveFound = false;
        for (int row = 0; row < _board.BoardSize; row++) {
			for (int col = 0; col < _board.BoardSize; col++) {
                if (_board[row, col].IsEmpty()) {
                    if (_board.IsValidMove(color, row, col)) {
                        if (IsMyTurn()) {
                            _board[row, col].Color = RevPiece.PotentialColor(color);
                        }
                        else {
                            _board[row, col].Color = RevPiece.PieceColor.None;
                        }
                        validMoveFound = true;
				    } else {
					    _board[row, col].Color = RevPiece.PieceColor.None;
				    }
                    
			    }
            }
		}

		float blackCount = _board.GetScore(RevPiece.PieceColor.Black);
		float whiteCount = _board.GetScore(RevPiece.PieceColor.White);
		// Each side's score is its share of the pieces on the board. With 10 White and 5 Black,
		// whiteScore is 0.667 and blackScore is 0.333.
		float whiteScore = whiteCount / (whiteCount + blackCount);
		float blackScore = 1.0f - whiteScore;

		// During the first four moves, or while neither side holds 60% of the pieces, the
		// background and faces stay neutral.
		if (moveCounter < 4 || (whiteScore < 0.6f && blackScore < 0.6f)) {
			defBackgroundAlphaTarget = 1;
            StartCoroutine(WaitKosmoPicusAnimation("kosmo-neutral", "picus-neutral"));
		} else {
			if (whiteScore >= 0.6f) {
                BackgroundSky.SetActive(true);
                BackgroundFlames.SetActive(false);
				// The default background fades as the lead grows. At 0.667, alpha is 1 - 5*0.067 =
				// 0.667. It reaches 0 at a score of 0.8 and is clamped to 0..1.
				float alphaTr = 1 - (5 * (whiteScore - 0.6f));
				if (alphaTr < 0) alphaTr = 0;
				if (alphaTr > 1) alphaTr = 1;
				defBackgroundAlphaTarget = alphaTr;

                    // A lead of three to one or more changes the loser's face from suspicious to
                    // sad.
                    if (whiteCount >= 3 * blackCount) {
                        StartCoroutine(WaitKosmoPicusAnimation("kosmo-sad", "picus-happy"));
                    }
                    else {
                        StartCoroutine(WaitKosmoPicusAnimation("kosmo-suspicious", "picus-happy"));
                    }
                }

            if (blackScore >= 0.6f) {
                BackgroundSky.SetActive(false);
                BackgroundFlames.SetActive(true);
                float alphaTr = 1 - (5 * (blackScore - 0.6f));
				if (alphaTr < 0) alphaTr = 0;
				if (alphaTr > 1) alphaTr = 1;
				defBackgroundAlphaTarget = alphaTr;

                    if (blackCount >= 3 * whiteCount) {
                        StartCoroutine(WaitKosmoPicusAnimation("kosmo-happy", "picus-sad"));
                    }
                    else {
                        StartCoroutine(WaitKosmoPicusAnimation("kosmo-happy", "picus-suspicious"));
                    }
                }
            }
        return validMoveFound;
	}
	
	void FixedUpdate()
	{
		// The opacity moves 0.05 per fixed step and is clamped at the target, so a full fade from
		// 1 to 0 takes 20 steps. The vignette maps opacity 0..1 to 0.25..1, so it never fully
		// disappears.
		if (defBackgroundAlphaCurrent != defBackgroundAlphaTarget) {
			if (defBackgroundAlphaCurrent < defBackgroundAlphaTarget) {
				defBackgroundAlphaCurrent += .05f;
				if (defBackgroundAlphaCurrent > defBackgroundAlphaTarget)
					defBackgroundAlphaCurrent = defBackgroundAlphaTarget;
				BackgroundDefault.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, defBackgroundAlphaCurrent);
				Vignete.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, defBackgroundAlphaCurrent * 0.75f + 0.25f);
			}
			if (defBackgroundAlphaCurrent > defBackgroundAlphaTarget) {
				defBackgroundAlphaCurrent -= .05f;
				if (defBackgroundAlphaCurrent < defBackgroundAlphaTarget)
					defBackgroundAlphaCurrent = defBackgroundAlphaTarget;
				BackgroundDefault.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, defBackgroundAlphaCurrent);
				Vignete.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, defBackgroundAlphaCurrent * 0.75f + 0.25f);
			}
		}
	}

	/// <summary>
	/// Without an opponent, both colors are played locally, so every turn counts as this player's.
	/// </summary>
	bool IsMyTurn(){
		return PlayerRIO.opponent == null || CurrentColor == MyColor;
	}

	public void OnPieceClicked(int row, int col)
	{
		// The move is applied locally first, then sent to a human opponent as header:row:col. The
		// other argument adds the move counter after this move, padded to three digits, so 7
		// becomes "007".
		if (_board.IsValidMove(CurrentColor, row, col) && IsMyTurn()) {
			MakeMove(CurrentColor, row, col);
			if (PlayerRIO.opponent != null && !PlayerRIO.opponent.IsAI) {
				string message = onlineHeader + ":" + row.ToString(CultureInfo.InvariantCulture.NumberFormat) + ":" + col.ToString(CultureInfo.InvariantCulture.NumberFormat);
				StartCoroutine(RioSendMessage(PlayerRIO.opponent.Id, moveCounter.ToString(CultureInfo.InvariantCulture.NumberFormat).PadLeft(3, '0') + message, message));
			}
		}
	}
}
