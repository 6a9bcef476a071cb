using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Picks a move by rating every empty cell of every open subboard, then plays one of the top-rated
/// cells at random. Ratings are sums: a cell's own rating plus the penalty for the board the move
/// sends the opponent to.
/// </summary>
public static class TTTAI {
	private const float BIGPICMULTI = 0.25f;

	/// <summary>
	/// Values are priorities, so a higher number wins when several apply. Only Win, BlockWin, Fork
	/// and BlockFork are read.
	/// </summary>
	private enum MoveRating {Win=9, BlockWin=8, Fork=7, BlockFork=6, Center=5,
		OppositeCorner=4, EmptyCorner=3, EmptySide=2, None=0};

	public static void AIMove(TTTGame game) {

		List<TTTPiece> pieces = new List<TTTPiece>();
		List<float> ratings = new List<float>();
		TTTPiece.PieceColor[,] subboard = new TTTPiece.PieceColor[3, 3];
		TTTPiece.PieceColor[,] mainboard = new TTTPiece.PieceColor[3, 3];
		// Penalty, zero or negative, for sending the opponent to board [i, j]. A move at cell [ii,
		// jj] adds the entry at [ii, jj].
		float[,] mainBoardMoveStrength = new float[3, 3];

		float maxBest = float.MinValue;
		float minWorst = float.MaxValue;
		
		//set other boards to current state
		for(int i = 0;i < 3;i++) {
			for(int j = 0;j < 3;j++) {
				mainboard[i, j] = game.board[i, j].Color;
				mainBoardMoveStrength[i, j] = 0;
			}
		}
		
		/* assign all possible moves to the possible free spaces of the main board
		 * this is for checking the moves at the big board level */
		for(int i = 0;i < 3;i++) {
			for(int j = 0;j < 3;j++) {
				// Inactive boards are scored here too, and the reset below leaves them as None.
				// Later checks therefore treat them as open.
				if(mainboard[i, j] == TTTPiece.PieceColor.None || 
				   mainboard[i, j] == TTTPiece.PieceColor.Inactive) {
					
					bool aiFuture = false;
					for(int k = 0;k < 3;k++) {
						for(int l = 0;l < 3;l++) {
							subboard[k, l] = game.board[i, j].subBoard[k, l].Color;
						}
					}
					
					//check if you can win future subboard
					for(int k = 0;k < 3;k++) {
						for(int l = 0;l < 3;l++) {
							if(subboard[k, l] == TTTPiece.PieceColor.None) {
								// aiFuture is set when the opponent has an immediate win inside
								// this subboard.
								subboard[k, l] = TTTPiece.OpposingColor(game.CurrentColor);
								if(Victory(subboard)) {
									aiFuture = true;
								}
								subboard[k, l] = TTTPiece.PieceColor.None;
							}
						}
					}
					
					// Pretend the opponent takes this board to see whether that completes a line
					// on the big board.
					mainboard[i, j] = TTTPiece.OpposingColor(game.CurrentColor);
					
					//check if you can win this subboard
					if(Victory(mainboard)) {
						//if this move sets up free win for the opponent
						if(aiFuture) {
							// -100 outweighs every positive rating except the +1000 game win.
							mainBoardMoveStrength[i, j] = -100f;
						}
						else {
							mainBoardMoveStrength[i, j] = -BIGPICMULTI*9f;
						}
					}
					//check if this move sets up free win for the opponent
					else if(aiFuture) {
						mainBoardMoveStrength[i, j] = -8f;
					}
					//check if this move sets up free fork for the opponent
					else if(Fork(mainboard, TTTPiece.OpposingColor(game.CurrentColor))) {
						mainBoardMoveStrength[i, j] = -BIGPICMULTI*7f;
					}
					
					mainboard[i, j] = game.CurrentColor;
					//check if you now win this subboard and it was not already checked (unimportant)
					if(mainBoardMoveStrength[i, j] > -2f && Victory(mainboard)) {
						mainBoardMoveStrength[i, j] = -2f;
					}
					//check if you now fork on this subboard and it was not already checked (unimportant)
					if(mainBoardMoveStrength[i, j] > -1.5f && Fork(mainboard, game.CurrentColor)) {
						mainBoardMoveStrength[i, j] = -1.5f;
					}
					
					//save the worst board, however this is unimportant using better AI
					if(minWorst > mainBoardMoveStrength[i, j]) {
						minWorst = mainBoardMoveStrength[i, j];
					}
					
					mainboard[i, j] = TTTPiece.PieceColor.None;//reset
				}
			}
		}
		
		//loop through every open board
		for(int i = 0;i < 3;i++) {
			for(int j = 0;j < 3;j++) {
				if(game.board[i, j].Color == TTTPiece.PieceColor.None) {
					
					for(int k = 0;k < 3;k++) {
						for(int l = 0;l < 3;l++) {
							subboard[k, l] = game.board[i, j].subBoard[k, l].Color;
						}
					}
					
					//loop through every possible move on that board
					for(int ii = 0;ii < 3;ii++) {
						for(int jj = 0;jj < 3;jj++) {
							//if the possible subboad's space is empty
							if(subboard[ii, jj] == TTTPiece.PieceColor.None) {

								float moveStrength = 0f;

								//set that spot to an AI move
								subboard[ii, jj] = game.CurrentColor;
								if(Victory(subboard)) {
									moveStrength = (float)MoveRating.Win;
									// Temporarily claim the board to test for a whole-game win.
									// +1000 beats every other rating.
									mainboard[i, j] = game.CurrentColor;
									if(Victory(mainboard)) {
										moveStrength += 1000f;
									}
									mainboard[i, j] = TTTPiece.PieceColor.None;
								}
								else if(Fork(subboard, game.CurrentColor)) {
									moveStrength = (float)MoveRating.Fork;
								}

								//look for move to block enemy next move
								subboard[ii, jj] = TTTPiece.OpposingColor(game.CurrentColor);
								if(moveStrength < (float)MoveRating.BlockWin && Victory(subboard)) {
									moveStrength = (float)MoveRating.BlockWin;
								}
								if(moveStrength < (float)MoveRating.BlockFork && Fork(subboard, TTTPiece.OpposingColor(game.CurrentColor))) {
									moveStrength = (float)MoveRating.BlockFork;
								}
								
								subboard[ii, jj] = TTTPiece.PieceColor.None;

								//set center tile bonus
								if(i == 1 && j == 1) {
									// Bonus for playing in the centre subboard, not the centre
									// cell.
									moveStrength += 0.5f;
								}

								//lower difficulty, disorient AI
								if(PlayerRIO.opponent.AIDifficulty != PlayerRIO.AiDifficultyLevel.Easy || 
								   (minWorst <= -100f && (i != ii || j != jj))) {
									if(mainboard[ii, jj] == TTTPiece.PieceColor.None) {
										moveStrength += mainBoardMoveStrength[ii, jj];
									}
									else {
										// Sending the opponent to a board that is already taken
										// costs the worst penalty found.
										moveStrength += minWorst;
									}
								}
								
								//save best move
								if(maxBest < moveStrength) {
									maxBest = moveStrength;
								}
								
								pieces.Add(game.board[i, j].subBoard[ii, jj]);
								ratings.Add(moveStrength);
							}
						}
					}
				}
			}
		}
		
		//randomly pick from best moves
		List<TTTPiece> stronkMoves = new List<TTTPiece>();
		for(int i = 0;i < pieces.Count;i++) {
			// Exact comparison holds, since maxBest was copied from one of these ratings.
			if(ratings[i] == maxBest) {
				stronkMoves.Add(pieces[i]);
			}
		}
		
		// Range excludes the upper bound. With no legal move, the list is empty and the index
		// below throws.
		int pick = Random.Range(0, stronkMoves.Count);
		game.MakeMove(game.CurrentColor, stronkMoves[pick]);

	}
	
	/// <summary>
	/// True when placing color creates more than one distinct winning cell. The board is changed
	/// cell by cell and restored before returning.
	/// </summary>
	private static bool Fork(TTTPiece.PieceColor[,] board, TTTPiece.PieceColor color) {

		int winableAt = 0;
		for(int i = 0;i < 3;i++) {
			for(int j = 0;j < 3;j++) {
				if(board[i, j] == TTTPiece.PieceColor.None) {
					board[i, j] = color;
					if(Victory(board)) {
						winableAt++;
					}
					board[i, j] = TTTPiece.PieceColor.None;
				}
			}
		}
		return winableAt > 1;

	}
	
	/// <summary>
	/// True when any line holds three White or three Black. It does not say which colour won, and
	/// None or Inactive cells never make a line.
	/// </summary>
	private static bool Victory(TTTPiece.PieceColor[,] board) {

		if(board[0, 2] == TTTPiece.PieceColor.White || board[0, 2] == TTTPiece.PieceColor.Black) {
			if(board[0, 2] == board[1, 1] && board[0, 2] == board[2, 0]) {
				return true;
			}
		}
		if(board[0, 0] == TTTPiece.PieceColor.White || board[0, 0] == TTTPiece.PieceColor.Black) {
			if(board[0, 0] == board[1, 1] && board[0, 0] == board[2, 2]) {
				return true;
			}
		}

		for(int i = 0;i < 3;i++) {
			if(board[0, i] == TTTPiece.PieceColor.White || board[0, i] == TTTPiece.PieceColor.Black) {
				if(board[0, i] == board[1, i] && board[0, i] == board[2, i]) {
					return true;
				}
			}
			if(board[i, 0] == TTTPiece.PieceColor.White || board[i, 0] == TTTPiece.PieceColor.Black) {
				if(board[i, 0] == board[i, 1] && board[i, 0] == board[i, 2]) {
					return true;
				}
			}
		}

		return false;

	}

}
