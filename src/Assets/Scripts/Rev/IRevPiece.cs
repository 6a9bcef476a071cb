/// <summary>
/// Describes one board cell as a color plus a fixed row and column. RevPieceBase is a plain data
/// version whose IsEmpty counts None and both Potential colors as unoccupied, so move-hint markers
/// never block a move.
/// </summary>
public interface IRevPiece {
	RevPiece.PieceColor Color { get; set; }
	int Row { get; }
	int Col { get; }
	bool IsEmpty();
}

public class RevPieceBase : IRevPiece {
	public RevPiece.PieceColor Color { get; set; }

    public int Row
    {
        get;set;
    }

    public int Col
    {
        get;set;
    }

    public bool IsEmpty()
	{
		return Color == RevPiece.PieceColor.None || Color == RevPiece.PieceColor.PotentialWhite || Color == RevPiece.PieceColor.PotentialBlack;
	}
}
