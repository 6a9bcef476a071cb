/// <summary>
/// Gives whatever implements it one read-only TTTPiece.PieceColor through Color.
/// </summary>
public interface TTTIColor
{
	TTTPiece.PieceColor Color { get; }
}
