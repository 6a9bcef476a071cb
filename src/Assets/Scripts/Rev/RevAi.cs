/*
 * Picks moves for a computer player on an 8×8 board. CalculateNextMove scores every legal move for
 * Color, keeps those with the top score and returns one of them at random. Each score comes from
 * applying the move to a cloned board and running a depth-limited minimax from the opponent's
 * reply. Leaves of that search compare the two colours' board scores, and every searched move adds
 * a positional bonus from _pieceScores. Difficulty sets the search depth.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class RevAi
{
    /// <summary>
    /// Positional weights by square: corners 15, squares touching a corner -15, other edge squares
    /// 5, the ring just inside the edge -5 and the centre 0. Indexed [row, col].
    /// </summary>
    private int[,] _pieceScores;

    public RevAi()
    {
        InitializeScoreTable();
    }

	public PlayerRIO.AiDifficultyLevel Difficulty { get; set;}
	public RevPiece.PieceColor Color { get; set;}

    private void InitializeScoreTable()
    {
        _pieceScores = new int[,] {
            { 15, -15, 5, 5, 5, 5, -15, 15 },
            { -15, -15, -5, -5, -5, -5, -15, -15 },
            {  5,  -5,  0, 0, 0, 0,  -5,  5 },
            {  5,  -5,  0, 0, 0, 0,  -5,  5 },
            {  5,  -5,  0, 0, 0, 0,  -5,  5 },
            {  5,  -5,  0, 0, 0, 0,  -5,  5 },
            { -15, -15, -5, -5, -5, -5, -15, -15 },
            {  15, -15, 5, 5, 5, 5, -15, 15 }
        };
    }

    public IRevPiece CalculateNextMove(RevBoard board)
    {
        // Each legal move is scored on its own clone of the board, so scoring one move never
        // affects another.
        IRevPiece[] moves = board.GetPotentialMoves(this.Color).ToArray();
        List<RevAiMove> scored = new List<RevAiMove>();
        foreach (IRevPiece move in moves)
        {
            int score = CalculateMoveScore(board, move);
            scored.Add(new RevAiMove(move, score));
        }
        // Starting at Int32.MinValue lets the first score become the maximum. Several moves can
        // tie, and all of them are kept for the random pick.
        int maxScore = Int32.MinValue;
        foreach (RevAiMove scoredMove in scored)
        {
            if (scoredMove.Score > maxScore)
            {
                maxScore = scoredMove.Score;
            }
        }
        List<RevAiMove> potentialMoves = new List<RevAiMove>();
        foreach (RevAiMove scoredMove in scored)
        {
            if (scoredMove.Score == maxScore)
            {
                potentialMoves.Add(scoredMove);
            }
        }
        // Pick one of the move randomly
        Random rand = new Random();
        int r = rand.Next(potentialMoves.Count);
        return potentialMoves[r].Piece;
    }

    /// <summary>
    /// Depth grows with difficulty. Easy (max depth 1) returns the score difference right after the
    /// move. Medium (2) also tries every opponent reply and keeps the worst case. Hard (3) searches
    /// one more ply and adds this square's own table value, such as +15 for a corner. Any other
    /// difficulty scores 0.
    /// </summary>
    public int CalculateMoveScore(RevBoard board, IRevPiece move)
    {
        RevBoard boardAfterMove = board.Clone();
        boardAfterMove.ApplyMove(this.Color, move.Row, move.Col);

        int totalScore = 0;
        switch (this.Difficulty)
        {
            case PlayerRIO.AiDifficultyLevel.Easy:
                totalScore = MinMaxScore(boardAfterMove, RevPiece.OpposingColor(this.Color), 1, 1);
                break;
            case PlayerRIO.AiDifficultyLevel.Medium:
                totalScore = MinMaxScore(boardAfterMove, RevPiece.OpposingColor(this.Color), 1, 2);
                break;
            case PlayerRIO.AiDifficultyLevel.Hard:
                totalScore = MinMaxScore(boardAfterMove, RevPiece.OpposingColor(this.Color), 1, 3);
                totalScore += _pieceScores[move.Row, move.Col];
                break;
        }
        return totalScore;
    }

    /// <summary>
    /// Leaves return this AI's board score minus the opponent's. Inner nodes maximize on this AI's
    /// turn and minimize on the opponent's, and each child's score gets the table value of the
    /// square just played, whichever colour played it.
    /// </summary>
    private int MinMaxScore(RevBoard board, RevPiece.PieceColor currentColor, int depth, int maxDepth)
    {
        if (depth >= maxDepth)
        {
            return board.GetScore(this.Color) - board.GetScore(RevPiece.OpposingColor(this.Color));
        }
        int returnScore = Int32.MinValue;
        IRevPiece[] moves = board.GetPotentialMoves(currentColor).ToArray();
        // Depth still rises on a pass, so the recursion ends even when neither side can move.
        if (moves.Length == 0)
        {
            // No legal move: the turn passes to the other color
            return MinMaxScore(board, RevPiece.OpposingColor(currentColor), depth + 1, maxDepth);
        }

        foreach (IRevPiece move in moves)
        {
            RevBoard boardAfterMove = board.Clone();
            boardAfterMove.ApplyMove(currentColor, move.Row, move.Col);

            int subScore = MinMaxScore(boardAfterMove, RevPiece.OpposingColor(currentColor), depth + 1, maxDepth);
            subScore += _pieceScores[move.Row, move.Col];
            if (this.Color == currentColor)
            {
                // Maximize
                if (subScore > returnScore || returnScore == Int32.MinValue)
                {
                    returnScore = subScore;
                }
            }
            else
            {
                // Minimized
                if (subScore < returnScore || returnScore == Int32.MinValue)
                {
                    returnScore = subScore;
                }
            }
        }
        return returnScore;
    }

    /// <summary>
    /// A one-ply greedy estimate. It takes this move's flips plus table value, measured before the
    /// move is applied because flips depend on the current board, then subtracts the best
    /// flips-plus-table value among the opponent's replies on the board after the move.
    /// </summary>
    private int CalculateMoveScoreAhead(RevBoard board, IRevPiece move)
    {
        RevBoard simulationBoard = board.Clone();
        int mainScore = CalculatePieceScore(simulationBoard, move);

        simulationBoard.ApplyMove(this.Color, move.Row, move.Col);
        RevPiece.PieceColor opponentColor = RevPiece.OpposingColor(this.Color);
        IRevPiece[] opponentsMoves = simulationBoard.GetPotentialMoves(opponentColor).ToArray();

        if (opponentsMoves != null && opponentsMoves.Length > 0)
        {
            int bestOpponentMove = CalculatePieceScore(simulationBoard, opponentColor, opponentsMoves[0]);
            for (int i=1; i < opponentsMoves.Length; i++)
            {
                int subMove = CalculatePieceScore(simulationBoard, opponentColor, opponentsMoves[i]);
                if (subMove > bestOpponentMove)
                {
                    bestOpponentMove = subMove;
                }
            }
            mainScore -= bestOpponentMove;
        }

        return mainScore;
    }

    private int CalculatePieceScore(RevBoard board, IRevPiece piece)
    {
        return CalculatePieceScore(board, this.Color, piece);
    }

    private int CalculatePieceScore(RevBoard board, RevPiece.PieceColor color, IRevPiece piece)
    {
        return board.GetFlips(color, piece.Row, piece.Col).Count + _pieceScores[piece.Row, piece.Col];
    }

    /// <summary>
    /// Treats pieces as equal by coordinates alone. The hash is Row*17+Col for int coordinates, so
    /// (2,3) hashes to 37.
    /// </summary>
    public class RevPieceCoordsComparer : IEqualityComparer<IRevPiece>
    {
        public bool Equals(IRevPiece x, IRevPiece y)
        {
            return x == null && y == null || (x != null && y != null && x.Row == y.Row && x.Col == y.Col);
        }

        public int GetHashCode(IRevPiece obj)
        {
            return obj.Row.GetHashCode() * 17 + obj.Col.GetHashCode();
        }
    }

    /// <summary>
    /// Pairs a candidate move with its computed score for the top-score selection in
    /// CalculateNextMove.
    /// </summary>
    public class RevAiMove
    {
        public RevAiMove(IRevPiece move, int score)
        {
            this.Piece = move;
            this.Score = score;
        }
        public IRevPiece Piece { get; set; }
        public int Score { get; set; }
    }
}
