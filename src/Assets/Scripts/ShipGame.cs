/*
 * Runs a two-board battleship match in Unity: board 0 holds the local player's fleet and takes the
 * opponent's shots, and board 1 holds the opponent's fleet. Start builds both 10x10 grids of
 * fields and starts a new game. During placement the player drags or shuffles ships, and
 * ShipsConfirm serializes them and either sends a READY message or marks an AI opponent ready;
 * CheckPhase1 starts shooting once both sides are ready. Update takes one queued server message
 * per frame (moves, skips, give-ups, exits, invites) and drives the turn timers. MakeMove applies
 * a shot, sinks ships, decides whether the turn passes and ends the game when a fleet is gone,
 * while MakeAiMove picks shots against board 0. Most methods branch on the shared readyMe,
 * readyOpponent and isMyTurn flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public class ShipGame : Game {
	/// <summary>
	/// Side length of both grids; WaitSink, GetOpMoves and MakeAiMove also test edges against the
	/// literal 9, which equals BOARD_SIZE - 1.
	/// </summary>
	public const int BOARD_SIZE = 10;
	/// <summary>
	/// World-unit spacing between field centres; Start places column j at x = 0.887*j - 4, so
	/// columns run from -4 to about 3.98 relative to the board.
	/// </summary>
	public const float TILE_SIZE = 0.887f;

	/// <summary>
	/// True while the local player shoots; flipped on misses, skips and own timeouts, and set from
	/// IAmPicusWhite by NewGame.
	/// </summary>
	public bool isMyTurn;
	
	public GameObject ShipFieldPrefab;
	public GameObject Blinds;
	public GameObject BoardOpponent;
	public GameObject Arrow;
	
	public ShipRotate RotateButton;
	public Button Shufle;
	public Button Confirm;
	public Button Reset;
		
	/// <summary>
	/// Ships[0] is the local fleet and Ships[1] the opponent's; slot i in both is the same ship,
	/// which DeserializeOpponentShips relies on when it matches serialized entries by order.
	/// </summary>
	private ShipShip[][] Ships = new ShipShip[2][];
	/// <summary>
	/// Indexed [boardId, row, col] with boardId 0 for the local board and 1 for the opponent's;
	/// every cell is filled once in Start and only recoloured afterwards.
	/// </summary>
	public ShipField[,,] _board = new ShipField[2, BOARD_SIZE, BOARD_SIZE];
	
	/// <summary>
	/// MakeMove plays FX[boardId] on a miss and FX[boardId + 2] on a hit, so four entries are
	/// needed.
	/// </summary>
	public ParticleSystem[] FX;
	
	public Animator BackgroundRed;
	
	public AudioSource SoundCannon;
	public AudioSource SoundBoom;
	public AudioSource SoundSplash;
	public AudioSource SoundSink;
	public AudioSource SoundPlop;

	public bool AiEnabled { get; set; }

	#region Ready
	/// <summary>
	/// readyMe is set by ShipsConfirm and readyOpponent by a READY message or by confirming against
	/// an AI; NewGame clears both, and both true means the shooting phase.
	/// </summary>
	public bool readyMe, readyOpponent;

	public bool ReadyMe { get { return readyMe; } }

	#endregion Ready
	
	/// <summary>
	/// Collects both fleets, records each ship's default pose, builds the 200 field objects and
	/// then starts the first game without restart clearing.
	/// </summary>
	private void Start() {
		base.Start();
		
		if (IAmPicusWhite) {
			Kosmo.SetActive(true);
		} else {
			Picus.SetActive(true);
		}

		Shufle.Action += (sender, e) => ShipsShuffle(0);
		Confirm.Action += (sender, e) => ShipsConfirm();
		Reset.Action += (sender, e) => ShipsReset();
		
		Ships[0] = transform.GetChild(0).GetComponentsInChildren<ShipShip>();
		
		// The opponent board is activated first because GetComponentsInChildren skips inactive
		// objects by default.
		BoardOpponent.SetActive(true);
		Ships[1] = BoardOpponent.transform.GetChild(0).GetComponentsInChildren<ShipShip>();
		
		// Assumes both fleets have the same number of ships, since slot i is used in both arrays.
		for (int i = 0; i < Ships[0].Length; i++) {
			Ships[0][i].defPosition = Ships[0][i].transform.position;
			Ships[0][i].defHoriz = Ships[0][i].Horizontal;
			Ships[1][i].defPosition = Ships[0][i].transform.position;
			Ships[1][i].defHoriz = Ships[0][i].Horizontal;
			
			// Starts each local ship's idle floating coroutine, with its index passed along.
			StartCoroutine(Ships[0][i].WaitFloat(i));
		}
		
		// Builds one field per cell of each board, parented to that board so it moves and animates
		// with it.
		for (int boardId = 0; boardId < 2; boardId++)
			for (int i = 0; i < BOARD_SIZE; i++)
				for (int j = 0; j < BOARD_SIZE; ++j) {
					GameObject newField = Instantiate(ShipFieldPrefab) as GameObject;
					
					if (boardId == 0) {
						newField.transform.parent = gameObject.transform;
						// Row i goes down from y = 3.995, so row 2, column 3 lands at (-1.339,
						// 2.221) relative to the board.
						newField.transform.position = new Vector3(TILE_SIZE * j - 4, -TILE_SIZE * i + 3.995f, 0) + gameObject.transform.position;
					} else {
						newField.transform.parent = BoardOpponent.transform;
						newField.transform.position = new Vector3(TILE_SIZE * j - 4, -TILE_SIZE * i + 3.995f, 0) + BoardOpponent.transform.position;
					}
					ShipField field = newField.GetComponent<ShipField>();
					field.Row = i;
					field.Col = j;
					field.BoardId = boardId;
					_board[boardId, i, j] = field;
				}
		
		// false skips the restart-only reset, because ships and fields are freshly built.
		StartCoroutine(NewGame(false));
	}
	
	/// <summary>
	/// Hides the placement UI and shows the local player's character; used when a game ends before
	/// both fleets are confirmed.
	/// </summary>
	private void ChickenPhase0() {
		Blinds.GetComponent<Animator>().Play("BlindsUp");
		Arrow.SetActive(false);
		Confirm.GetComponent<Animator>().Play("Scale0");
		Shufle.gameObject.SetActive(false);
		Reset.gameObject.SetActive(false);
		RotateButton.gameObject.SetActive(false);
		if (IAmPicusWhite) {
			Picus.SetActive(true);
		} else {
			Kosmo.SetActive(true);
		}
	}
	
	/// <summary>
	/// The opponent gave up or left, so the local player is recorded as the winner without the
	/// chicken flag.
	/// </summary>
	private void OpponentChicken() {
		ChickenPhase0();
		GameOver(true, false);
	}
	
	/// <summary>
	/// Handles at most one server message per frame, then updates the timers for the current phase.
	/// </summary>
	private new void Update() {
		base.Update();
		
		if (serverUpdates.Count > 0) {
			string lastUpdate = serverUpdates.Dequeue();
			
			if (gameOn) {
				// SKIP means the opponent's turn timed out, so the turn flips back here as it
				// would after a miss.
				if (lastUpdate == onlineHeader + ":SKIP") {
					isMyTurn = !isMyTurn;
					GetReadyForNextMove(true);
				} else if (lastUpdate == onlineHeader + ":GIVEUP") {
					OpponentChicken();
				} else if (lastUpdate == onlineHeader + ":EXIT") {
					opponentPresent = false;
					OpponentChicken();
					OpponentExitUpdates();
				} else if (lastUpdate.StartsWith(onlineHeader + ":READY")) {
					DeserializeOpponentShips(lastUpdate.Remove(0, onlineHeader.Length + 7));
					readyOpponent = true;
					// Activates the first child of the blinds once the opponent has confirmed.
					Blinds.transform.GetChild(0).gameObject.SetActive(true);
					CheckPhase1();
				} else if (lastUpdate.StartsWith(onlineHeader + ":")) {
					// A move arrives as header:row:col; malformed or off-board coordinates are
					// ignored without a reply.
					lastUpdate = lastUpdate.Remove(0, onlineHeader.Length + 1);
					string[] data = lastUpdate.Split(':');
					int row, col;
					if (data.Length >= 2
						&& int.TryParse(data[0], NumberStyles.Integer, CultureInfo.InvariantCulture.NumberFormat, out row)
						&& int.TryParse(data[1], NumberStyles.Integer, CultureInfo.InvariantCulture.NumberFormat, out col)
						&& IsOnBoard(row, col)) {
						// The opponent's shot always lands on the local board 0.
						MakeMove(0, row, col);
					}
				}
			} else {
				// A rematch starts only when both sides have invited; otherwise the bottle
				// switches to its accept sprite.
				if (lastUpdate == onlineHeader + ":INVITE") {
					inviteReceived = true;
					if (inviteReceived && inviteSent) {
						StartCoroutine(NewGame(true));
					} else {
						bottle.transform.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>().sprite = bottle.SpriteAccept;
					}
				} else if (lastUpdate == onlineHeader + ":EXIT") {
					opponentPresent = false;
					bottle.gameObject.SetActive(false);
					OpponentExitUpdates();
				}
			}
		}
		
		// Timers run only during a live match with an opponent.
		if (PlayerRIO.opponent != null && gameOn) {
			if (ReadyMe && readyOpponent) {
				// Shooting phase: 15 seconds for the local player's turn and 30 seconds while
				// waiting on the opponent.
				float timeOver = 15;
				if (!isMyTurn) {
					timeOver = 30;
				}
				
				// Fraction of time left, for example 6 s into the local turn gives 1 - 6/15 = 0.6;
				// it goes negative once time is up.
				float left = (1f - ((Time.realtimeSinceStartup - lastMoveTime) / timeOver));
				
				if (left < 0) {
					left = 0;

					// On the local player's own timeout, tells a human opponent to skip, passes
					// the turn and, for an AI, schedules its shot after 3 seconds.
					if (isMyTurn) {
						if (PlayerRIO.opponent != null && !PlayerRIO.opponent.IsAI) {
							StartCoroutine(RioSendMessage(PlayerRIO.opponent.Id, "RevMoveResign", onlineHeader + ":SKIP"));
						}
						isMyTurn = !isMyTurn;
						GetReadyForNextMove(true);
						if (PlayerRIO.opponent != null && PlayerRIO.opponent.IsAI) {
							StartCoroutine(MakeAiMove(3));
						}
					} else {
						// The opponent exceeded its 30 s, so the local player wins.
						GameOver(true);
					}
				} else {
					if (isMyTurn) {
						infoMe.transform.GetChild(3).localScale = new Vector3(left, 1f, 1f);
						// Whole seconds left, shown rounded up: at 6.4 s elapsed, (int)(1 + 15 -
						// 6.4) = 9 gives "9s".
						infoMe.transform.GetChild(4).GetComponent<TextMesh>().text = ((int)(1f + timeOver - (Time.realtimeSinceStartup - lastMoveTime))).ToString() + "s";
						// Below 40% left, the bar alternates colours every third of a second
						// because (int)(t*3) % 2 changes parity at each third.
						if (left < 0.4 && ((int)(Time.realtimeSinceStartup * 3 ) % 2 == 0)) {
							infoMe.transform.GetChild(3).GetComponent<SpriteRenderer>().color = timerColorShort;
						} else {
							infoMe.transform.GetChild(3).GetComponent<SpriteRenderer>().color = timerColorLong;
						}
					} else {
						infoOpponent.transform.GetChild(3).localScale = new Vector3(left, 1f, 1f);
					}
				}
			} else if (!readyMe) {
				float timeOver = 60;
				
				infoOpponent.transform.GetChild(3).localScale = new Vector3(0f, 1f, 1f);
				
				float left = (1f - ((Time.realtimeSinceStartup - lastMoveTime) / timeOver));
				
				if (left < 0) {
					// On timeout, tries an automatic shuffle and confirms if every ship fitted;
					// otherwise the player forfeits.
					if (ShipsShuffle(0)) {
						ShipsConfirm();
					} else {
						if (PlayerRIO.opponent != null && !PlayerRIO.opponent.IsAI) {
							StartCoroutine(RioSendMessage(PlayerRIO.opponent.Id, "RevMoveResign", onlineHeader + ":GIVEUP"));
						}
						Blinds.GetComponent<Animator>().Play("BlindsUp");
						Arrow.SetActive(false);
						Confirm.GetComponent<Animator>().Play("Scale0");
						Shufle.gameObject.SetActive(false);
						Reset.gameObject.SetActive(false);
						RotateButton.gameObject.SetActive(false);
						if (IAmPicusWhite) {
							Picus.SetActive(true);
						} else {
							Kosmo.SetActive(true);
						}
						
						// Ships that reached the board are shown sunk, and the rest are hidden.
						foreach (ShipShip ship in Ships[0]) {
							if (ship.InaBoard()) {
								ship.GetComponent<SpriteRenderer>().sprite = ship.Sunk;
							} else {
								ship.gameObject.SetActive(false);
							}
						}
						GameOver(false);
					}
				} else {
					infoMe.transform.GetChild(3).localScale = new Vector3(left, 1f, 1f);
					infoMe.transform.GetChild(4).GetComponent<TextMesh>().text = ((int)(1f + timeOver - (Time.realtimeSinceStartup - lastMoveTime))).ToString() + "s";
					if (left < 0.4 && ((int)(Time.realtimeSinceStartup * 3) % 2 == 0)) {
						infoMe.transform.GetChild(3).GetComponent<SpriteRenderer>().color = timerColorShort;
					} else {
						infoMe.transform.GetChild(3).GetComponent<SpriteRenderer>().color = timerColorLong;
					}
				}
			} else {
				// Local fleet confirmed but the opponent's is not: after 75 seconds of waiting the
				// local player wins.
				infoMe.transform.GetChild(3).localScale = new Vector3(0f, 1f, 1f);
				
				float left = (1f - ((Time.realtimeSinceStartup - lastMoveTime) / 75));

				if (left < 0) {
					Blinds.GetComponent<Animator>().Play("BlindsUp");
					GameOver(true);
				} else {	

					infoOpponent.transform.GetChild(3).localScale = new Vector3(left, 1f, 1f);
				}
			}
		}
	}

	/// <summary>
	/// Each ':'-separated entry reads "size;H|V;row;col;row;col...", for example "3;H;4;2;4;3;4;4".
	/// Entries past the fleet size or with a bad size are skipped, and fields are appended to
	/// Fields, which must already have been cleared by ClearMyFields at restart.
	/// </summary>
	private void DeserializeOpponentShips(string serialized) {
		string[] split = serialized.Split(':');
		
		for (int i = 0; i < split.Length && i < Ships[1].Length; i++) {
			string[] shipData = split[i].Split(';');
			
			int size;
			if (shipData.Length < 2 || !int.TryParse(shipData[0], NumberStyles.Integer, CultureInfo.InvariantCulture.NumberFormat, out size)) {
				continue;
			}
			
			// Rotates the ship by 90 degrees only when its current orientation differs from the
			// received one.
			if ((shipData[1] == "H" && Ships[1][i].Horizontal == false) || (shipData[1] == "V" && Ships[1][i].Horizontal == true)) {
				Ships[1][i].Horizontal = !Ships[1][i].Horizontal;
				Ships[1][i].transform.Rotate(new Vector3(0, 0, 90));
			}
			
			// Reads at most size coordinate pairs and stops early if the entry is short; the
			// example above gives (4,2), (4,3) and (4,4). Pairs off the board are dropped.
			for (int j = 0; j < size && j * 2 + 3 < shipData.Length; j++)	{
				int row, col;
				if (int.TryParse(shipData[j * 2 + 2], NumberStyles.Integer, CultureInfo.InvariantCulture.NumberFormat, out row)
					&& int.TryParse(shipData[j * 2 + 3], NumberStyles.Integer, CultureInfo.InvariantCulture.NumberFormat, out col)
					&& IsOnBoard(row, col)) {
					Ships[1][i].Fields.Add(_board[1, row, col]);
				}
			}
		}
	}

	/// <summary>
	/// Bounds check against BOARD_SIZE, used for every coordinate received over the network.
	/// </summary>
	private static bool IsOnBoard(int row, int col) {
		return row >= 0 && row < BOARD_SIZE && col >= 0 && col < BOARD_SIZE;
	}
	
	/// <summary>
	/// The local player gives up; if the match was still in placement the placement UI is torn
	/// down, and it counts as a loss with the chicken flag.
	/// </summary>
	public override void GameOverChicken() {
		if (!readyMe || !readyOpponent) {
			ChickenPhase0();
		}
		GameOver(false, true);
	}
	
	/// <summary>
	/// Ends the match in two ways: after both fleets were confirmed it raises the winner's trophy
	/// to y 2.4, runs the cannon and jingle outro and reveals the opponent fleet; during placement
	/// it puts the trophy at y -1.2 and hides unplaced local ships. Both paths then set the faces,
	/// record the result and shrink a board.
	/// </summary>
	private void GameOver(bool iwon, bool chicken=false) {
		GameOver();
		
		if (readyMe && readyOpponent) {
			if (iwon) {
				trophyMe.transform.parent.position = new Vector3(trophyMe.transform.parent.position.x, 2.4f, trophyMe.transform.parent.position.z);
			} else {
				trophyOpponent.transform.parent.position = new Vector3(trophyOpponent.transform.parent.position.x, 2.4f, trophyOpponent.transform.parent.position.z);
			}

			// The outro runs if the opponent is still here or it is the local turn; otherwise the
			// turn is handed to the local side and the board animations play without the cannon.
			if (opponentPresent || isMyTurn) {
				if ((IAmPicusWhite && iwon) || (!IAmPicusWhite && !iwon)) {
					Picus.transform.GetChild(1).GetComponent<Animator>().Play("CannonOut");

					OutroJingle(true);
				} else {
					Kosmo.transform.GetChild(1).GetComponent<Animator>().Play("CannonOut");

					OutroJingle(false);
				}
			} else {
				isMyTurn = true;
				StartCoroutine(WaitChangeTurnAnimations(0, false));
			}
			
			// Reveals the opponent fleet: intact ships keep the normal sprite only while the
			// opponent is present, and every other ship shows as sunk.
			foreach (ShipShip ship in Ships[1]) {
				ship.gameObject.SetActive(true);
				if (opponentPresent && !ship.IsDestroyed()) {
					ship.GetComponent<SpriteRenderer>().sprite = ship.Normal;
				} else {
					ship.GetComponent<SpriteRenderer>().sprite = ship.Sunk;
				}
			}
		} else {
			if (iwon) {
				trophyMe.transform.parent.position = new Vector3(trophyMe.transform.parent.position.x, -1.2f, trophyMe.transform.parent.position.z);
			} else {
				trophyOpponent.transform.parent.position = new Vector3(trophyOpponent.transform.parent.position.x, -1.2f, trophyOpponent.transform.parent.position.z);
			}
			
			foreach (ShipShip ship in Ships[0]) {
				if (!ship.InaBoard()) {
					ship.gameObject.SetActive(false);
				}
			}
		}

		// Picus looks happy when Picus won, which is true when the local player is Picus and won,
		// or is Kosmo and lost.
		if ((iwon && IAmPicusWhite) || (!iwon && !IAmPicusWhite)) {
			StartCoroutine(WaitKosmoPicusAnimation("kosmo-sad", "picus-happy"));
		} else {
			StartCoroutine(WaitKosmoPicusAnimation("kosmo-happy", "picus-sad"));	
		}
		
		MatchResult(iwon, chicken);
		UpdatePlayerInfo();
		if (opponentPresent) {
			ShowBottle();
		}
		// After one second shrinks the loser's board, or the opponent's board when the opponent
		// has left.
		StartCoroutine(WaitRevBoardSmaller(iwon));
	}
	
	/// <summary>
	/// iWon shrinks the opponent board; a loss shrinks this board.
	/// </summary>
	private IEnumerator WaitRevBoardSmaller(bool iWon) {
		yield return new WaitForSeconds(1f);
		if (opponentPresent) {
			if (iWon) {
				BoardOpponent.GetComponent<Animator>().Play("RevBoardSmaller");
			} else {
				GetComponent<Animator>().Play("RevBoardSmaller");
			}
		} else {
			BoardOpponent.GetComponent<Animator>().Play("RevBoardSmaller");
		}
	}
	
	/// <summary>
	/// Resets for a new round. Only on a restart does it rewind the animators, swap sides with an
	/// opponent so the starting player alternates, and reset both fleets; it then clears all
	/// fields, places an AI fleet, hides the opponent board and sets whose turn it is.
	/// </summary>
	public override IEnumerator NewGame(bool isRestart) {
		transform.GetChild(0).gameObject.SetActive(true);
		BoardOpponent.SetActive(true);
		
		// A speech element scaled above 0.1 is still visible, so it is shrunk and the character
		// regrown.
		if (Kosmo.transform.GetChild(0).GetChild(1).GetChild(0).localScale.magnitude > 0.1f) {
			Kosmo.transform.GetChild(0).GetChild(1).GetChild(0).GetComponent<Animator>().Play("Shrink");
			Kosmo.transform.GetChild(0).GetComponent<Animator>().Play("ShipCharacterGrow");
		}
		if (Picus.transform.GetChild(0).GetChild(1).GetChild(0).localScale.magnitude > 0.1f) {
			Picus.transform.GetChild(0).GetChild(1).GetChild(0).GetComponent<Animator>().Play("Shrink");
			Picus.transform.GetChild(0).GetComponent<Animator>().Play("ShipCharacterGrow");
		}

		// prepare everything to be cleared for new game only if it's a restart
		// otherwise skip
		if (isRestart) {
			GetComponent<Animator>().Play("All0");
			BoardOpponent.GetComponent<Animator>().Play("All0");
			// Waits a frame so the All0 poses take effect before ships are reset.
			yield return new WaitForEndOfFrame();
			if (PlayerRIO.opponent != null) {
				IAmPicusWhite = !IAmPicusWhite;
			}

			foreach (ShipShip ship in Ships[0]) {
				ship.gameObject.SetActive(true);
				ship.GetComponent<SpriteRenderer>().sprite = ship.Normal;
				ship.ClearMyFields();
				ship.Reset(true);
			}

			foreach (ShipShip ship in Ships[1]) {
				ship.ClearMyFields();
				ship.Reset(false);
			}
		}

		Blinds.GetComponent<Animator>().Play("BlindsDown");
		Shufle.gameObject.SetActive(true);
		Shufle.GetComponent<Animator>().Play("Grow");
		
		readyMe = false;
		readyOpponent = false;

		infoMe.transform.GetChild(3).gameObject.SetActive(true);
		infoOpponent.transform.GetChild(3).gameObject.SetActive(true);
		
		// Clears all 200 fields, including red placement marks and earlier shots.
		for (int boardId = 0; boardId < 2; boardId++) {
			for (int i = 0; i < BOARD_SIZE; i++) {
				for (int j = 0; j < BOARD_SIZE; j++) {
					_board[boardId, i, j].Color = ShipField.PieceColor.None;
				}
			}
		}
		
		// The AI fleet is shuffled until every ship fits, then the red marks are cleared so only
		// Occupied cells stay coloured.
		if (PlayerRIO.opponent != null && PlayerRIO.opponent.IsAI) {
			bool shuffled = false;
			while (!shuffled) {
				shuffled = ShipsShuffle(1);
			}

			for (int i = 0; i < BOARD_SIZE; i++) {
				for (int j = 0; j < BOARD_SIZE; j++) {
					if (_board[1, i, j].Color != ShipField.PieceColor.Occupied) {
						_board[1, i, j].Color = ShipField.PieceColor.None;
					}
				}
			}
		}
		
		// The opponent board and the local character stay hidden until placement ends, and
		// ShipsConfirm shows the character again.
		BoardOpponent.SetActive(false);
		if (IAmPicusWhite) {
			Picus.SetActive(false);
		} else {
			Kosmo.SetActive(false);
		}

		// Waits a frame before reading IAmPicusWhite for the turn, so the restart swap has already
		// applied.
		yield return new WaitForEndOfFrame();

		// The Picus side always shoots first.
		isMyTurn = IAmPicusWhite;
		NewGame();
		// Also restarts the timer base through lastMoveTime.
		GetReadyForNextMove(true);

		bottle.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Shows the sunk sprite at once; after 0.55 s plays the sink sound, marks the ship's cells
	/// Sunk and marks every untouched cell among their eight neighbours as Missed.
	/// </summary>
	private IEnumerator WaitSink(ShipShip ship) {
		ship.gameObject.SetActive(true);
		ship.GetComponent<SpriteRenderer>().sprite = ship.Sunk;
		yield return new WaitForSeconds(0.55f);
		if (GameMusic.SoundOn == 1) {
			SoundSink.Play();
		}
		foreach (ShipField field in ship.Fields) {
			field.Color = ShipField.PieceColor.Sunk;
			
			int row = field.Row;
			int col = field.Col;
			int boardId = field.BoardId;
			
			// Edge tests against 0 and 9 keep each neighbour inside the 10x10 grid; cells already
			// shot or sunk are not overwritten.
			if (row > 0 && _board[boardId, row-1, col].Color == ShipField.PieceColor.None) {// up
				_board[boardId, row-1, col].Color = ShipField.PieceColor.Missed; 
			}
			if (col > 0 && _board[boardId, row, col-1].Color == ShipField.PieceColor.None) // left
				_board[boardId, row, col-1].Color = ShipField.PieceColor.Missed;
			
			if (row < 9 && _board[boardId, row+1, col].Color == ShipField.PieceColor.None) // down
				_board[boardId, row+1, col].Color = ShipField.PieceColor.Missed;
			if (col < 9 && _board[boardId, row, col+1].Color == ShipField.PieceColor.None) // right
				_board[boardId, row, col+1].Color = ShipField.PieceColor.Missed;
			
			if (row > 0 && col > 0 && _board[boardId, row-1, col-1].Color == ShipField.PieceColor.None)
				_board[boardId, row-1, col-1].Color = ShipField.PieceColor.Missed;
			if (row < 9 && col > 0 && _board[boardId, row+1, col-1].Color == ShipField.PieceColor.None)
				_board[boardId, row+1, col-1].Color = ShipField.PieceColor.Missed;
			if (row < 9 && col < 9 && _board[boardId, row+1, col+1].Color == ShipField.PieceColor.None)
				_board[boardId, row+1, col+1].Color = ShipField.PieceColor.Missed;
			if (row > 0 && col < 9 && _board[boardId, row-1, col+1].Color == ShipField.PieceColor.None)
				_board[boardId, row-1, col+1].Color = ShipField.PieceColor.Missed;
		}
	}

	/// <summary>
	/// Applies a shot with no legality check of its own, so callers must pass an unshot cell. A
	/// None cell becomes Missed and passes the turn, and any other colour counts as a hit, turns
	/// Burning and keeps the turn. Any ship that ShouldGoDown reports is sunk.
	/// </summary>
	public void MakeMove(int boardId, int row, int col) {
		if (GameMusic.SoundOn == 1) {
			SoundCannon.Play();
		}
		bool changeTurn;
		if (_board[boardId, row, col].Color == ShipField.PieceColor.None) {
			_board[boardId, row, col].Color = ShipField.PieceColor.Missed;
			StartCoroutine(ShotEffect(SoundSplash));
			FX[boardId].Stop();
			FX[boardId].Play();
			changeTurn = true;
		} else {
			_board[boardId, row, col].Color = ShipField.PieceColor.Burning;
			StartCoroutine(ShotEffect(SoundBoom));
			FX[boardId + 2].Stop();
			FX[boardId + 2].Play();
			BackgroundRed.Play("AlphaFlash");
			foreach (ShipShip ship in Ships[boardId]) {
				if (ship.ShouldGoDown()) {
					StartCoroutine(WaitSink(ship));
				}
			}
			changeTurn = false;
		}
		
		// moveCounter is later padded into the id of the outgoing move message.
		moveCounter++;
		
		// Picus fires when the target is the other side of the board from Picus: board 1 if the
		// local player is Picus, board 0 otherwise. Its particles are sent left or right to match.
		if ((boardId == 1 && IAmPicusWhite) || (boardId == 0 && !IAmPicusWhite)) {
			ParticleEmitter cannonFireHit = Picus.transform.GetChild(1).GetChild(0).GetChild(0).GetChild(0).GetComponent<ParticleEmitter>();
			ParticleEmitter cannonFireSmoke = Picus.transform.GetChild(1).GetChild(0).GetChild(0).GetChild(1).GetComponent<ParticleEmitter>();
			if (IAmPicusWhite) {
				cannonFireHit.worldVelocity = cannonFireSmoke.worldVelocity = new Vector3(-6, 3, 0);
			} else {
				cannonFireHit.worldVelocity = cannonFireSmoke.worldVelocity = new Vector3(6, 3, 0);
			}
			Picus.transform.GetChild(1).GetChild(0).GetComponent<Animator>().Play("CannonShoot");
			cannonFireHit.Emit(24);
			cannonFireSmoke.Emit(50);			
		} else {
			ParticleSystem cannonFire;
			if (IAmPicusWhite) {
				cannonFire = Kosmo.transform.GetChild(1).GetChild(0).GetChild(1).GetComponent<ParticleSystem>();
			} else {
				cannonFire = Kosmo.transform.GetChild(1).GetChild(0).GetChild(0).GetComponent<ParticleSystem>();
			}
			
			Kosmo.transform.GetChild(1).GetChild(0).GetComponent<Animator>().Play("CannonShoot");
			cannonFire.Play();
		}

		// Counts ship cells still neither Burning nor Sunk. Because a hit turns Burning
		// immediately, the count is correct even though WaitSink marks Sunk later.
		int occupiedFields = 0;
		foreach (ShipShip ship in Ships[boardId]) {
			foreach (ShipField field in ship.Fields) {
				if (field.Color != ShipField.PieceColor.Sunk && field.Color != ShipField.PieceColor.Burning) {
					occupiedFields++;
				}
			}
		}
		
		if (occupiedFields > 0) {
			if (changeTurn) {
				isMyTurn = !isMyTurn;
			}
			GetReadyForNextMove(changeTurn);
			if (PlayerRIO.opponent != null && PlayerRIO.opponent.IsAI  && !isMyTurn) {
				StartCoroutine(MakeAiMove(3));
			}
		} else {
			// Nothing left on board 1 means the local player sank the opponent's fleet and won.
			GameOver(boardId == 1);
		}
	}
	
	/// <summary>
	/// Counts surviving ships on each side and sets the faces: equal counts give neutral, a lead of
	/// more than one gives happy and sad, and a lead of one makes the trailing side suspicious. For
	/// example, Picus 4 and Kosmo 2 give kosmo-sad and picus-happy, while 3 to 2 gives
	/// kosmo-suspicious. It also plays turn or reset animations in the shooting phase and always
	/// restarts the timer.
	/// </summary>
	public void GetReadyForNextMove(bool changeTurn) {
		int myShips = 0, opponentShips = 0;
		foreach (ShipShip ship in Ships[0]) {
			if (!ship.IsDestroyed()) {
				myShips++;
			}
		}
		foreach (ShipShip ship in Ships[1]) {
			if (!ship.IsDestroyed()) {
				opponentShips++;
			}
		}

		if (myShips == opponentShips)  {
			StartCoroutine(WaitKosmoPicusAnimation("kosmo-neutral", "picus-neutral"));
		} else {
			int picuses, kosmoses;
			if (iAmPicusWhite) {
				picuses = myShips;
				kosmoses = opponentShips;
			} else {
				picuses = opponentShips;
				kosmoses = myShips;
			}
			if (picuses > kosmoses) {
				if (picuses > (kosmoses + 1)) {
					StartCoroutine(WaitKosmoPicusAnimation("kosmo-sad", "picus-happy"));
				} else {
					StartCoroutine(WaitKosmoPicusAnimation("kosmo-suspicious", "picus-happy"));
				}
			} else {
				if (kosmoses > (picuses + 1)) {
					StartCoroutine(WaitKosmoPicusAnimation("kosmo-happy", "picus-sad"));
				} else {
					StartCoroutine(WaitKosmoPicusAnimation("kosmo-happy", "picus-suspicious"));
				}
			}
		}

		if (readyMe && readyOpponent) {
			if (changeTurn) {
				StartCoroutine(WaitChangeTurnAnimations(1f, true));
			} else {
				StartCoroutine(WaitResetAnimations(1f));
			}
		}
		
		// Every timer in Update measures from this moment.
		lastMoveTime = Time.realtimeSinceStartup;
	}
	
	/// <summary>
	/// Used when the same side shoots again, and clears the cannon and red flash after the delay.
	/// </summary>
	private IEnumerator WaitResetAnimations(float waitTime) {
		yield return new WaitForSeconds(waitTime);
		
		Picus.transform.GetChild(1).GetChild(0).GetComponent<Animator>().Play("All0");
		Kosmo.transform.GetChild(1).GetChild(0).GetComponent<Animator>().Play("All0");
		BackgroundRed.Play("Alpha0");
	}
	
	/// <summary>
	/// Clears red marks on board 0, shrinks the shooter's character with its cannon in, and brings
	/// the other character back if its y is above 2 or its cannon is within x -6..6. On the local
	/// turn it shows the local timer and shrinks the local board while the opponent board grows,
	/// and the reverse otherwise.
	/// </summary>
	private IEnumerator WaitChangeTurnAnimations(float waitTime, bool cannonIn) {
		yield return new WaitForSeconds(waitTime);

		BoardVanishRed(0);
		
		Picus.transform.GetChild(1).GetChild(0).GetComponent<Animator>().Play("All0");
		Kosmo.transform.GetChild(1).GetChild(0).GetComponent<Animator>().Play("All0");
		BackgroundRed.Play("Alpha0");
		
		if ((isMyTurn && IAmPicusWhite) || (!isMyTurn && !IAmPicusWhite)) {
			Picus.transform.GetChild(0).GetComponent<Animator>().Play("ShipCharacterShrink");
			if (cannonIn) {
				Picus.transform.GetChild(1).GetComponent<Animator>().Play("CannonIn");
			}
			if (Kosmo.transform.GetChild(0).position.y > 2f) {
				Kosmo.transform.GetChild(0).GetComponent<Animator>().Play("ShipCharacterGrow");
			}
			float canX = Kosmo.transform.GetChild(1).transform.position.x;
			if (canX > -6f && canX < 6f) {
				Kosmo.transform.GetChild(1).GetComponent<Animator>().Play("CannonOut");
			}
			Picus.transform.GetChild(0).GetChild(1).GetChild(0).GetComponent<Animator>().Play("Grow");
			if (Kosmo.transform.GetChild(0).GetChild(1).GetChild(0).localScale.magnitude > 0.1f) {
				Kosmo.transform.GetChild(0).GetChild(1).GetChild(0).GetComponent<Animator>().Play("Shrink");
			}
		} else {
			if (Picus.transform.GetChild(0).position.y > 2f) {
				Picus.transform.GetChild(0).GetComponent<Animator>().Play("ShipCharacterGrow");
			}
			float canX = Picus.transform.GetChild(1).transform.position.x;
			if (canX > -6f && canX < 6f) {
				Picus.transform.GetChild(1).GetComponent<Animator>().Play("CannonOut");
			}
			Kosmo.transform.GetChild(0).GetComponent<Animator>().Play("ShipCharacterShrink");
			if (cannonIn) {
				Kosmo.transform.GetChild(1).GetComponent<Animator>().Play("CannonIn");
			}
			Kosmo.transform.GetChild(0).GetChild(1).GetChild(0).GetComponent<Animator>().Play("Grow");
			if (Picus.transform.GetChild(0).GetChild(1).GetChild(0).localScale.magnitude > 0.1f) {
				Picus.transform.GetChild(0).GetChild(1).GetChild(0).GetComponent<Animator>().Play("Shrink");
			}
		}
		
		if (isMyTurn) {
			infoMe.transform.GetChild(3).gameObject.SetActive(true);
			infoMe.transform.GetChild(4).gameObject.SetActive(true);
			infoOpponent.transform.GetChild(3).gameObject.SetActive(false);
			GetComponent<Animator>().Play("ShipBoardMeShrink");
			BoardOpponent.GetComponent<Animator>().Play("ShipBoardOpGrow");
		} else {
			infoOpponent.transform.GetChild(3).gameObject.SetActive(true);
			infoMe.transform.GetChild(3).gameObject.SetActive(false);
			infoMe.transform.GetChild(4).gameObject.SetActive(false);
			GetComponent<Animator>().Play("ShipBoardMeGrow");
			BoardOpponent.GetComponent<Animator>().Play("ShipBoardOpShrink");
		}
	}
	
	/// <summary>
	/// With no opponent and AI disabled every click may shoot; otherwise shooting is allowed only
	/// on the local turn.
	/// </summary>
	private bool CanMove() {
		return ((PlayerRIO.opponent == null && !AiEnabled) || isMyTurn);
	}
	
	/// <summary>
	/// Accepts only unshot cells (None or Occupied). For a human opponent it sends "row:col" after
	/// the header, with an id made of the already incremented move counter padded to three digits
	/// plus the payload; for example, move 7 at 4,2 gives "007" + header + ":4:2".
	/// </summary>
	public void OnPieceClicked(int boardId, int row, int col) {
		
		if (CanMove()) {
			if (_board[boardId, row, col].Color == ShipField.PieceColor.None || _board[boardId, row, col].Color == ShipField.PieceColor.Occupied) {
				MakeMove(boardId, row, col);
				if (PlayerRIO.opponent != null && !PlayerRIO.opponent.IsAI) {
					string serializedData = onlineHeader + ":" + row.ToString(CultureInfo.InvariantCulture.NumberFormat) + ":" + col.ToString(CultureInfo.InvariantCulture.NumberFormat);
					StartCoroutine(RioSendMessage(PlayerRIO.opponent.Id, moveCounter.ToString(CultureInfo.InvariantCulture.NumberFormat).PadLeft(3, '0') + serializedData, serializedData));
				}
			}
		}
	}
	
	/// <summary>
	/// Gives each ship not yet on the board up to 180 random tries, flipping orientation half the
	/// time and dropping it at a random point. Board 0 uses the drag-drop handler and board 1 uses
	/// Align, resetting on failure. Ships already placed stay put, and the method returns false if
	/// any ship still did not fit.
	/// </summary>
	public bool ShipsShuffle(int boardId) {
		bool onBoard = true;
		
		if (GameMusic.SoundOn == 1 && boardId == 0) {
			SoundPlop.Play();
		}
		
		BoxCollider2D bounds;
		if (boardId == 0) {
			bounds = GetComponent<BoxCollider2D>();
		} else {
			bounds = BoardOpponent.GetComponent<BoxCollider2D>();
		}
		
		// place ships on board randomly
		foreach (ShipShip ship in Ships[boardId]) {
			for (int iterations = 0; !ship.InaBoard() && iterations < 180; iterations++)	{
				if (UnityEngine.Random.value > 0.5f) {
					ship.Horizontal = !ship.Horizontal;
					ship.transform.Rotate(new Vector3(0, 0, 90));
				}
				
				// Positions are centred on the world origin within the collider size; for example,
				// a size.x of 9 gives x in [-4.5, 4.5).
				ship.transform.position = new Vector3((UnityEngine.Random.value - 0.5f) * bounds.size.x, (UnityEngine.Random.value - 0.5f) * bounds.size.y, 0);
				if (boardId == 0) {
					ship.OnMouseUp();
				} else {
					if (!ship.Align()) {
						ship.Reset(false);
					}
				}
			}
			if (!ship.InaBoard()) {
				onBoard = false;
			}
		}
		
		return onBoard;
	}
	
	/// <summary>
	/// Shows Confirm only when every local ship is placed and Reset when at least one is; with none
	/// placed the hint arrow returns.
	/// </summary>
	public bool CheckAllOnBoard() {
		bool allOnBoard = true, anyOnBoard = false;
		
		foreach (ShipShip ship in Ships[0]) {
			if (ship.InaBoard()) {
				anyOnBoard = true;
			} else {
				allOnBoard = false;
			}
		}
		
		if (allOnBoard) {
			Shufle.GetComponent<Animator>().Play("Shrink");
			Confirm.GetComponent<Animator>().Play("Grow");
		} else {
			Confirm.GetComponent<Animator>().Play("Scale0");
			Shufle.GetComponent<Animator>().Play("Grow");
		}
		
		if (anyOnBoard) {
			Arrow.SetActive(false);
			Reset.gameObject.SetActive(true);
			Reset.GetComponent<Animator>().Play("Grow");
		} else {
			Reset.GetComponent<Animator>().Play("Shrink");
			Arrow.SetActive(true);
		}
		
		return allOnBoard;
	}
	
	/// <summary>
	/// Recomputes red marks: each non-Occupied cell turns Red if any of its 3x3 neighbours is
	/// Occupied, and None otherwise. A ship cell at (4,4) reddens (3..5, 3..5) apart from itself.
	/// This overwrites shot colours, so it only suits the placement phase.
	/// </summary>
	public void UpdateRed(int boardId) {
		for (int i = 0; i < BOARD_SIZE; i++) {
			for (int j = 0; j < BOARD_SIZE; j++) {
				if (_board[boardId, i, j].Color != ShipField.PieceColor.Occupied) {
					bool isRed = false;
					for (int a = -1; a <= 1; a ++) {
						for (int b = -1; b <= 1; b ++) {
							int x = i + b;
							int y = j + a;
							if (x >= 0 && x < BOARD_SIZE && y >= 0 && y < BOARD_SIZE && _board[boardId, x, y].Color == ShipField.PieceColor.Occupied) {
								isRed = true;
							}
						}
					}
					if (isRed) {
						_board[boardId, i, j].Color = ShipField.PieceColor.Red;
					} else {
						_board[boardId, i, j].Color = ShipField.PieceColor.None;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Returns every local ship to its default pose, then recomputes red marks and button state.
	/// </summary>
	public void ShipsReset() {
		foreach (var item in Ships[0]) {
			item.Reset(true);
			item.ClearMyFields();
		}
		
		RotateButton.gameObject.SetActive(false);
		UpdateRed(0);
		
		CheckAllOnBoard();
	}
	
	/// <summary>
	/// Clears only Red cells, leaving ship and shot colours.
	/// </summary>
	public void BoardVanishRed(int boardId) {
		for (int i = 0; i < BOARD_SIZE; i++) {
			for (int j = 0; j < BOARD_SIZE; j++) {
				if (_board[boardId, i, j].Color == ShipField.PieceColor.Red) {
					_board[boardId, i, j].Color = ShipField.PieceColor.None;
				}
			}
		}
	}
	
	/// <summary>
	/// Called from both ready paths and only acts when both flags are set. It marks the opponent's
	/// ship cells Occupied so MakeMove can detect hits, places and hides those ships, starts the
	/// first turn, and lets the AI shoot if it starts.
	/// </summary>
	public void CheckPhase1() {
		if (readyMe && readyOpponent) {
			Blinds.GetComponent<Animator>().Play("BlindsUp");
			BoardOpponent.SetActive(true);
			
			foreach (ShipShip ship in Ships[1]) {
				foreach (ShipField shipPart in ship.Fields) {
					shipPart.Color = ShipField.PieceColor.Occupied;
				}
				
				ship.PlaceOnFields();
				ship.gameObject.SetActive(false); // hide the opponent's ships
			}
			GetReadyForNextMove(true);
			if (PlayerRIO.opponent != null && PlayerRIO.opponent.IsAI && !isMyTurn)  {
				StartCoroutine(MakeAiMove(3));
			}
		}
	}
	
	/// <summary>
	/// Only acts once every ship is on the board. It builds one ":size;H|V;row;col..." entry per
	/// ship, for example ":3;H;4;2;4;3;4;4", which DeserializeOpponentShips parses on the other
	/// side.
	/// </summary>
	public void ShipsConfirm() {
		if (CheckAllOnBoard()) {
			string serializedShips = string.Empty;
			if (GameMusic.SoundOn == 1) {
				SoundSplash.Play();
			}
			
			foreach (ShipShip ship in Ships[0])	{
				serializedShips += ":" + ship.Size.ToString(CultureInfo.InvariantCulture.NumberFormat);
				if (ship.Horizontal) {
					serializedShips += ";H";
				} else {
					serializedShips += ";V";
				}
				foreach (ShipField field in ship.Fields) {
					serializedShips += ";" + field.Row.ToString(CultureInfo.InvariantCulture.NumberFormat);
					serializedShips += ";" + field.Col.ToString(CultureInfo.InvariantCulture.NumberFormat);
				}
			}
			
			if (PlayerRIO.opponent != null) {
				if (PlayerRIO.opponent.IsAI) {
					// An AI opponent's fleet is already placed by NewGame, so it is ready at once.
					readyOpponent = true;
				} else {
					StartCoroutine(RioSendMessage(PlayerRIO.opponent.Id, "ShipsReady", onlineHeader + ":READY" + serializedShips));
				}
			}
			
			Confirm.GetComponent<Animator>().Play("Shrink");
			Reset.GetComponent<Animator>().Play("Shrink");
			RotateButton.gameObject.SetActive(false);
			if (IAmPicusWhite) {
				Picus.SetActive(true);
				Picus.transform.GetChild(0).GetComponent<Animator>().Play("Grow");
				Picus.transform.GetChild(0).GetChild(0).GetComponent<Animator>().Play("picus-neutral");
			} else {
				Kosmo.SetActive(true);
				Kosmo.transform.GetChild(0).GetComponent<Animator>().Play("Grow");
				Kosmo.transform.GetChild(0).GetChild(0).GetComponent<Animator>().Play("kosmo-neutral");
			}
			
			readyMe = true;
			
			CheckPhase1();
		}
	}
	
	/// <summary>
	/// Hit cells of unsunk local ships, grouped by ship in fleet order; MakeAiMove uses them to
	/// follow up on hits.
	/// </summary>
	private List<ShipField> GetOpFieldsBurning() {
		List<ShipField> myFieldsBurning = new List<ShipField>();
		foreach (var item in Ships[0]) {
			foreach (var field in item.Fields) {
				if (field.Color == ShipField.PieceColor.Burning) {
					myFieldsBurning.Add(field);
				}
			}
		}
		return myFieldsBurning;
	}
	
	/// <summary>
	/// Candidate AI targets on board 0: unshot cells (None or Occupied) with no Sunk cell among
	/// their eight neighbours, since a sunk ship's ring cannot hold another ship.
	/// </summary>
	private HashSet<ShipField> GetOpMoves() {
		HashSet<ShipField> opMoves = new HashSet<ShipField>();
		for (int i = 0; i < BOARD_SIZE; i++) {
			for (int j = 0; j < BOARD_SIZE; j++) {
				if (_board[0, i, j].Color == ShipField.PieceColor.None || _board[0, i, j].Color == ShipField.PieceColor.Occupied) {
					if (i == 0 || _board[0, i - 1, j].Color != ShipField.PieceColor.Sunk) {
						if (j == 0 || _board[0, i, j - 1].Color != ShipField.PieceColor.Sunk) {
							if (i == 9 || _board[0, i + 1, j].Color != ShipField.PieceColor.Sunk) {
								if (j == 9 || _board[0, i, j + 1].Color != ShipField.PieceColor.Sunk) {
									if (i == 0 || j == 0 || _board[0, i - 1, j - 1].Color != ShipField.PieceColor.Sunk) {
										if (i == 0 || j == 9 || _board[0, i - 1, j + 1].Color != ShipField.PieceColor.Sunk) {
											if (i == 9 || j == 0 || _board[0, i + 1, j - 1].Color != ShipField.PieceColor.Sunk) {
												if (i == 9 || j == 9 || _board[0, i + 1, j + 1].Color != ShipField.PieceColor.Sunk) {
													opMoves.Add(_board[0, i, j]);
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}
		return opMoves;
	}

	/// <summary>
	/// After a delay picks a target on board 0 with one of three strategies: one burning cell, a
	/// line of burning cells, or a random search. It shoots only if the game is still on.
	/// </summary>
	private IEnumerator MakeAiMove(float waitTime) {
		yield return new WaitForSeconds(waitTime);
		
		int row, col;
			List<ShipField> burning = GetOpFieldsBurning();
			
			HashSet<ShipField> moves = GetOpMoves();

			// One hit: each count starts at 1 and grows per legal cell in that direction, and the
			// AI shoots next to the hit in the longest direction. Ties go to north, then south,
			// west and east because only a strictly greater count wins. For example, hit (5,5)
			// with legal (4,5) and (3,5) gives N=3, and S=2 gives a shot at (4,5).
			if (burning.Count == 1)	{
				// count longest line on available spaces
				
				int N = 1;
				int E = 1;
				int W = 1;
				int S = 1;
				
				while (burning[0].Row - N >= 0 && moves.Contains(_board[0, burning[0].Row - N, burning[0].Col])) {
					N++;
				}
				while (burning[0].Row + S < BOARD_SIZE && moves.Contains(_board[0, burning[0].Row + S, burning[0].Col])) {
					S++;
				}
				while (burning[0].Col - W >= 0 && moves.Contains(_board[0, burning[0].Row, burning[0].Col - W])) {
					W++;
				}
				while (burning[0].Col + E < BOARD_SIZE && moves.Contains(_board[0, burning[0].Row, burning[0].Col + E])) {
					E++;
				}
				
				int dr = -1, dc = 0;
				int len = N;
				if (S > len) {
					dr = 1;
					dc = 0;
					len = S;
				}
				if (W > len) {
					dr = 0;
					dc = -1;
					len = W;
				}
				if (E > len)	{
					dr = 0;
					dc = 1;
					len = E;
				}
				
				row = burning[0].Row+dr;
				col = burning[0].Col+dc;
			} else if (burning.Count > 1 ) {
				// Several hits: orientation comes from whether burning[0] has a burning left or
				// right neighbour.
				bool horiz = (burning[0].Col > 0 && _board[0, burning[0].Row, burning[0].Col - 1].Color == ShipField.PieceColor.Burning)
					|| (burning[0].Col < 9 && _board[0, burning[0].Row, burning[0].Col + 1].Color == ShipField.PieceColor.Burning);				
				int dr = 0, dc = 0;
				if (horiz) {
					dc = 1;
				} else {
					dr = 1;
				}
				
				// Extends from burning[0] to both ends of the contiguous burning run along that
				// orientation.
				int minR = burning[0].Row, maxR = burning[0].Row, minC = burning[0].Col, maxC = burning[0].Col;
				while (minR - dr >= 0 && minC - dc >= 0 && _board[0, minR - dr, minC - dc].Color == ShipField.PieceColor.Burning) {
					minR -= dr;
					minC -= dc;
				}
				while (maxR + dr < BOARD_SIZE && maxC + dc < BOARD_SIZE && _board[0, maxR + dr, maxC + dc].Color == ShipField.PieceColor.Burning) {
					maxR += dr;
					maxC += dc;
				}
				
				// Counts legal cells beyond each end and shoots the end with more room, with ties
				// going to the low end. For example, burning (2,3) and (2,4) with legal (2,5),
				// (2,6) and (2,2) give plus=3 and minus=2, so the shot is (2,5).
				int plus = 1, minus = 1;
				while (minR - dr*minus >= 0 && minC - dc*minus >= 0 && moves.Contains(_board[0, minR - dr*minus, minC - dc*minus])) {
					minus++;
				}
				while (maxR + dr*plus < BOARD_SIZE && maxC + dc*plus < BOARD_SIZE && moves.Contains(_board[0, maxR + dr*plus, maxC + dc*plus])) {
					plus++;
				}
				
				if (plus > minus) {
					row = maxR + dr;
					col = maxC + dc;
				} else {
					row = minR - dr;
					col = minC - dc;
				}
				
			} else {
				// No hits: samples 16 legal cells at random, repeats allowed, and scores each by
				// how many of its four orthogonal neighbours are legal.
				ShipField[] fieldsAll = moves.ToArray();
				ShipField[] fieldsChosen = new ShipField[16];

				int[] fieldsNeighboursFree = new int[16];

				int index = 0;
				
				for (int i = 0; i < fieldsChosen.Length; i++) {
					fieldsChosen[i] = fieldsAll[UnityEngine.Random.Range(0, moves.Count)];

					int neighboursFree = 0;
					if (fieldsChosen[i].Row - 1 >= 0 && moves.Contains(_board[0, fieldsChosen[i].Row - 1, fieldsChosen[i].Col])) {
						neighboursFree++;
					}
					if (fieldsChosen[i].Row + 1 < BOARD_SIZE && moves.Contains(_board[0, fieldsChosen[i].Row + 1, fieldsChosen[i].Col])) {
						neighboursFree++;
					}
					if (fieldsChosen[i].Col - 1 >= 0 && moves.Contains(_board[0, fieldsChosen[i].Row, fieldsChosen[i].Col - 1])) {
						neighboursFree++;
					}
					if (fieldsChosen[i].Col + 1 < BOARD_SIZE && moves.Contains(_board[0, fieldsChosen[i].Row, fieldsChosen[i].Col + 1])) {
						neighboursFree++;
					}

					fieldsNeighboursFree[i] = neighboursFree;

					// Keeps the first sample with the highest score; for example, sample 5 scoring
					// 4 beats sample 0 scoring 2.
					if (fieldsNeighboursFree[i] > fieldsNeighboursFree[index]) {
						index = i;
					}
				}
				
				// Easy difficulty ignores the scores and takes the first sample.
				if (PlayerRIO.opponent.AIDifficulty == PlayerRIO.AiDifficultyLevel.Easy)	{
					row = fieldsChosen[0].Row;
					col = fieldsChosen[0].Col;
				} else {
					row = fieldsChosen[index].Row;
					col = fieldsChosen[index].Col;
				}
			}
		
		if (GameOn) {
			MakeMove(0, row, col);
		}
	}
	
	/// <summary>
	/// Waits 0.25 s so the splash or boom sound follows the cannon shot.
	/// </summary>
	private IEnumerator ShotEffect(AudioSource sound) {
		yield return new WaitForSeconds(0.25f);
		if (GameMusic.SoundOn == 1) {
			sound.Play();
		}
	}
}
