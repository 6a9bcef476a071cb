/*
 * Holds an 8x8 grid of cells and applies the outflanking move rules to it. GetFlips asks
 * GetOutflanking, once for each of the eight directions, for the run of opposing pieces closed off
 * by one of the mover's own pieces, and joins the runs. A move is valid only when that joined list
 * is non-empty. ApplyMove places the piece and recolors each outflanked run. Clone copies the
 * colors into new RevPieceBase cells, so a copy can be changed without touching the original.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class RevBoard {
	public const int BOARD_SIZE = 8;
	/// <summary>
	/// Every cell must be assigned through the indexer before any other member is used, because all
	/// of them dereference cells directly.
	/// </summary>
	private IRevPiece[,] _board = new IRevPiece[BOARD_SIZE, BOARD_SIZE];

	public int BoardSize {
		get {
			return BOARD_SIZE;
		}
	}

	public IRevPiece this[int row, int col]
	{
		get {
			return _board[row, col];
		}
		set {
			_board[row, col] = value;
		}
	}

	public IEnumerable<IRevPiece> Items {
		get {
			foreach (IRevPiece piece in _board) {
				yield return piece;
			}
		}
	}

	public void ClearBoard()
	{
		foreach (IRevPiece piece in Items) {
			piece.Color = RevPiece.PieceColor.None;
		}
	}

	public bool IsAnyMovePossible(RevPiece.PieceColor color)
	{
		return Items.Any(p => p.IsEmpty() && IsValidMove(color, p.Row, p.Col));
	}

	public bool IsValidMove(RevPiece.PieceColor color, int row, int col)
	{
		return GetFlips(color, row, col).Count > 0;
	}

	public List<IRevPiece> GetFlips(RevPiece.PieceColor color, int row, int col)
	{
		// An occupied target yields no flips, so IsValidMove is false there. Cells showing a
		// Potential color still count as empty.
		if (!_board[row, col].IsEmpty())
			return new List<IRevPiece>();

		List<IRevPiece> ret = new List<IRevPiece>();

		for (int i = -1; i <= 1; i++) {
			for (int j = -1; j <= 1; j++) {
				if (i == 0 && j == 0)
					continue;

				ret.AddRange(GetOutflanking(color, row, col, i, j));
			}
		}

		return ret;
	}
		
	/// <summary>
	/// Returns the pieces outflanked in the given direction, or an empty list if none
	/// </summary>
	public List<IRevPiece> GetOutflanking(RevPiece.PieceColor color, int row, int col, int dr, int dc)
	{
		List<IRevPiece> ret = new List<IRevPiece>();
		
		//first step
		int r = row + dr;
		int c = col + dc;
		while (r >= 0 && r < BOARD_SIZE && c >= 0 && c < BOARD_SIZE && _board[r, c].Color == RevPiece.OpposingColor(color)) {
			ret.Add(_board[r, c]);
			r += dr;
			c += dc;
		}
		// Walking off the edge means the run was never closed by the mover's own piece, so nothing
		// in that direction is outflanked.
		if (r < 0 || r > BOARD_SIZE-1 || c < 0 || c > BOARD_SIZE-1)
				return new List<IRevPiece>();
		// The first test rejects a zero-length run, where the first neighbour was not opposing.
		// Example: White moving at (3,2) with dr=0, dc=1, where (3,3) is Black and (3,4) is White,
		// returns [(3,3)].
		if ((r-dr == row && c-dc == col) || _board[r, c].Color != color)
			return new List<IRevPiece>();
		return ret;
	}
	
	public bool IsOutflanking(RevPiece.PieceColor color, int row, int col, int dr, int dc)
	{
		return GetOutflanking(color, row, col, dr, dc).Count > 0;
	}

	public void ApplyMove(RevPiece.PieceColor color, int row, int col)
	{
		// Placing the piece first works because GetOutflanking, unlike GetFlips, does not require
		// the start cell to be empty.
		this[row, col].Color = color;

		for (int i = -1; i <= 1; i++) {
			for (int j = -1; j <= 1; j++) {
				if (i == 0 && j == 0)
					continue;

				if (IsOutflanking(color, row, col, i, j)) {
					int currRow = row + i;
					int currCol = col + j;
					// This walk has no bounds check. It relies on IsOutflanking having found the
					// mover's own color at the end of the run.
					while (_board[currRow, currCol].Color == RevPiece.OpposingColor(color))
					{
						_board[currRow, currCol].Color = color;
						currRow += i;
						currCol += j;
					}
				}
			}
		}
	}

	public int GetScore(RevPiece.PieceColor color)
	{
		return Items.Count(p => p.Color.Equals(color));
	}

	public RevBoard Clone()
	{
		RevBoard ret = new RevBoard();
		for (int row = 0; row < BoardSize; row++) {
			for (int col = 0; col < BoardSize; col++) {
				RevPieceBase piece = new RevPieceBase { Color = this[row, col].Color, Row = row, Col = col };
				ret[row, col] = piece;
			}
		}

		return ret;
	}

	public IEnumerable<IRevPiece> GetPotentialMoves(RevPiece.PieceColor color)
	{
		return Items.Where(p => IsValidMove(color, p.Row, p.Col));
	}
}
