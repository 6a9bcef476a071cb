/*
 * Chooses moves for a Hex computer player by Monte Carlo playouts. MakeMove takes (5,5) if it is
 * empty, calls HexInvertButton and returns null when moveCounter is 1, and otherwise fills the
 * board at random many times to rate each empty cell. The neighbour helpers, PathEnd and PathCheck
 * find one local pattern whose cells have their ratings cut.
 */
using UnityEngine;
using System.Collections.Generic;

public static class HexAI
{
	private enum MoveRating {
		None,
		MakeBridge,
		ForcedCloseBridge
	};

	public static HexPiece MakeMove(HexGame game) {
		if (game._board[5, 5].Color == HexPiece.PieceColor.None)
			return game._board[5, 5];
		if (game.moveCounter == 1) {
			game.HexInvertButton();
			return null;
		}
		
		int[,] ratings = new int[HexGame.BOARD_SIZE, HexGame.BOARD_SIZE];
		
		
		// A single copy is reused: each run recolours every initially empty cell, so the previous
		// run's fill is overwritten without a reset.
		HexPiece.HexStruct[,] playout = game.CopyBoard();
		
		List<HexPiece.HexStruct> available = new List<HexPiece.HexStruct>();
		for (int i = 0; i < HexGame.BOARD_SIZE; i++) {
			for (int j = 0; j < HexGame.BOARD_SIZE; j++) {
				if (playout[i, j].Color == HexPiece.PieceColor.None) {
					available.Add(playout[i, j]);
				}
			}	
		}
		
		// Each run that the mover wins adds 1 to every cell of the mover's colour, so a rating
		// counts wins with that cell owned.
		int runs = 2048;
		for (int i = 0; i < runs; i++){
			HexPiece.HexStruct[] empty = available.ToArray();
			
			HexPiece.PieceColor color = game.CurrentColor;
			
			// Picks a random remaining cell, then moves the last remaining cell into its slot, so
			// each cell is filled once. Colours alternate starting with the mover, who gets
			// ceil(n/2) cells.
			int count = empty.Length;
			while (count > 0) {
				int pick = Random.Range(0, count);
				
				playout[empty[pick].Row, empty[pick].Col].Color = color;
				
				if (count > 0) empty[pick] = empty[count - 1];
				count--;
				
				color = HexPiece.OpposingColor(color);
				
			}
			
			if (game.IsGameOver(game.CurrentColor, playout).Count > 0) { // actual victory 
				for (int row = 0; row < HexGame.BOARD_SIZE; row++) {
					for (int j = 0; j < HexGame.BOARD_SIZE; j++) {
						if (playout[row, j].Color == game.CurrentColor)
							ratings[row, j] += 1;
					}	
				}
			}
		}
		// Integer division demotes pattern cells strongly: a rating of 1000 becomes 3.
		for (int i = 0; i < HexGame.BOARD_SIZE; i++) {
			for (int j = 0; j < HexGame.BOARD_SIZE; j++) {
				if (game._board[i, j].Color == HexPiece.PieceColor.None && PathCheck(game._board[i, j], game._board, game))
					ratings[i, j] /= 256;
				
			}	
		}
		
		int bestRow = 0;
		int bestCol = 0;
		// Starting at -1 lets an empty cell with zero wins still be chosen; ties keep the first
		// cell in row-major order, and with no empty cell (0,0) is returned.
		int bestRating = -1;
		for (int i = 0; i < HexGame.BOARD_SIZE; i++) {
			for (int j = 0; j < HexGame.BOARD_SIZE; j++) {
				if (game._board[i, j].Color == HexPiece.PieceColor.None && ratings[i, j] > bestRating){
					bestRow = i;
					bestCol = j;
					bestRating = ratings[i, j];
				}	
			}	
		}
		
		return game._board[bestRow, bestCol];
	}

	public static List<HexPiece> GetNeighbours(HexPiece piece, HexPiece[,] board) {
		return GetNeighbours(piece.Row, piece.Col, board);
	}
	
	/// <summary>
	/// Hex neighbours on a rhombus board are the offsets (±1,0), (0,±1), (-1,-1) and (1,1); edge
	/// cells get fewer than six.
	/// </summary>
	public static List<HexPiece> GetNeighbours(int row, int col, HexPiece[,] board) {
		List<HexPiece> result = new List<HexPiece>();
		if (row > 0)
			result.Add(board[row - 1, col]);
		if (row + 1 < HexGame.BOARD_SIZE)
			result.Add(board[row + 1, col]);
		if (col > 0)
			result.Add(board[row, col - 1]);
		if (col + 1 < HexGame.BOARD_SIZE)
			result.Add(board[row, col + 1]);
		if (row > 0 && col > 0)
			result.Add(board[row - 1, col - 1]);
		if (row + 1 < HexGame.BOARD_SIZE && col + 1 < HexGame.BOARD_SIZE)
			result.Add(board[row + 1, col + 1]);
		return result;
	}

	public static bool AreNeighbours(HexPiece a, HexPiece b, HexPiece[,] board) {
		return GetNeighbours(a, board).Contains(b);
	}

	/// <summary>
	/// Walks from a in the direction away from b while cells are in bounds and empty. Reaching an
	/// occupied cell returns null; leaving the board returns the last cell inside. Example: a
	/// (3,4), b (3,5) with empty cells to the left gives (3,0).
	/// </summary>
	public static HexPiece PathEnd(HexPiece a, HexPiece b, HexPiece[,] board) {
		int rowDiff = a.Row - b.Row;
		int colDiff = a.Col - b.Col;
		int i = a.Row;
		int j = a.Col;
		while (i >= 0 && j >= 0 && i < HexGame.BOARD_SIZE && j < HexGame.BOARD_SIZE && board[i, j].Color == HexPiece.PieceColor.None) {
			i += rowDiff;
			j += colDiff;
		}
		return (i >= 0 && j >= 0 && i < HexGame.BOARD_SIZE && j < HexGame.BOARD_SIZE) ? null : board[i - rowDiff, j - colDiff];
	}
	
	/// <summary>
	/// True only for an interior cell with exactly one white and one black neighbour, where the
	/// empty line leading away from the mover's neighbour leaves the board through column 0 or 10.
	/// </summary>
	public static bool PathCheck(HexPiece a, HexPiece[,] board, HexGame game) {
		List<HexPiece> neigh = HexAI.GetNeighbours(a, board);
		int numWhite = 0;
		int numBlack = 0;
		int whichWhite = -1;
		int whichBlack = -1;
		for (int i = 0; i < neigh.Count; i++) {
			if (neigh[i].Color == HexPiece.PieceColor.White) {
				numWhite++;
				whichWhite = i;
			}
			if (neigh[i].Color == HexPiece.PieceColor.Black) {
				numBlack++;
				whichBlack = i;
			}
		}
		
		if (neigh.Count != 6 || numWhite != 1 || numBlack != 1) return false;
		
		HexPiece endPiece = null;
		if (game.CurrentColor == HexPiece.PieceColor.White) {
			endPiece = HexAI.PathEnd(a, neigh[whichWhite], board);
		}else {
			endPiece = HexAI.PathEnd(a, neigh[whichBlack], board);
		}
		if (endPiece == null) return false;
		if (endPiece.Col == 0 || endPiece.Col == 10) return true;
		
		return false;
	}
	
}
