/*
 * Chooses a move for the computer player in a nine-board tic-tac-toe game. GetNextMove copies the
 * live TTTGame into lightweight Board, SubBoard and Piece objects. It then builds a tree of
 * BoardState nodes by playing every legal move on cloned boards, to a depth set by Difficulty, and
 * scores the tree bottom-up with minimax plus heuristic bonuses. The chosen Piece is mapped back
 * to the matching TTTPiece by coordinates. Lines are found by giving each cell a magic-square
 * value: three distinct cells form a line exactly when their values add to 15.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Assets.Games.TicTacToe.Ai
{
    /// <summary>
    /// Empty marks both an unclaimed cell and "no winner yet" for a board or sub-board.
    /// </summary>
    public enum PlayerType { Empty, X, O }

    public class Ai
    {
        public PlayerRIO.AiDifficultyLevel Difficulty { get; set; }

        /// <summary>
        /// Empty, or any other value, maps to Empty, so callers passing an undecided player get
        /// Empty back.
        /// </summary>
        public static PlayerType OpposingPlayer(PlayerType player)
        {
            switch (player)
            {
                case PlayerType.O:
                    return PlayerType.X;
                
                case PlayerType.X:
                    return PlayerType.O;
                
            }
            return PlayerType.Empty;
        }

        /// <summary>
        /// Simulated moves are applied only to clones, so neither the TTTGame nor the converted
        /// root board is changed; returns null if the chosen coordinates match no TTTPiece.
        /// </summary>
        public TTTPiece GetNextMove(TTTGame game) {

            var board = ConvertToBoard(game);
            var nextMove = AnalyseBoard(board);
            return GetBoardTTTPiece(game, nextMove);
        }

        /// <summary>
        /// The root node stands for the position before the AI moves, and its children are the AI's
        /// candidate moves.
        /// </summary>
        private Piece AnalyseBoard(Board board) {
            
            var level = GetDifficultyLevel();
            var rootState = new BoardState();
            rootState.CurrentState = board;
            rootState.AiPlayer = board.CurrentPlayer;
            // Marking the root with the opponent as Player makes AnalyzeCurrentState take the
            // maximum over the AI's candidate moves at the root.
            rootState.Player = OpposingPlayer(board.CurrentPlayer);
            // Levels is the Level its children will have, so BoardState can spot them; e.g. Hard
            // gives level 3, root Level 3, Levels 2, and children get Level 2.
            rootState.Levels = level == 0 ? 0 : level - 1;
            rootState.Level = level;
            rootState.GenerateFutureStates(level);
            rootState.AnalyzeCurrentState();

            return GetBestMove(rootState);
        }

        /// <summary>
        /// Collects every child sharing the highest Strength and picks one at random, so equally
        /// rated moves vary between games.
        /// </summary>
        private Piece GetBestMove(BoardState boardState) {

            var maxStrength = int.MinValue;

            foreach (BoardState bs in boardState.FutureStates) {
               
                if(maxStrength < bs.Strength) {
                    maxStrength = bs.Strength;
                }

            }

            var strongestFutures = new List<BoardState>();
            foreach (BoardState bs in boardState.FutureStates) {
                
                if(bs.Strength == maxStrength) {
                    strongestFutures.Add(bs);
                }

            }

            var randIndex = 0;
            if( strongestFutures.Count > 1) {
                var r = new Random();
                randIndex = r.Next(0, strongestFutures.Count);
            }

            // LastMove of the child board is the Piece that was placed; only its Row, Col and
            // SubBoard coordinates are used afterwards.
            return strongestFutures[randIndex].CurrentState.LastMove;
        }

        /// <summary>
        /// Easy, Medium and Hard give search depths 1, 2 and 3; any other value gives 0, which
        /// still generates the first-level moves but never recurses.
        /// </summary>
        private int GetDifficultyLevel() {

            var level = 0;
            switch (Difficulty) {
                
                case PlayerRIO.AiDifficultyLevel.Easy :
                    level = 1;
                break;
                    
                case PlayerRIO.AiDifficultyLevel.Medium :
                    level = 2 ;
                break;
                    
                case PlayerRIO.AiDifficultyLevel.Hard :
                    level = 3;
                break;
                    
            }

            return level;
        }

        /// <summary>
        /// Matches first the sub-board and then the cell by Row and Col, because the AI's Piece
        /// objects are separate from the game's TTTPiece objects.
        /// </summary>
        private TTTPiece GetBoardTTTPiece(TTTGame game, Piece piece)
        {
           
            
            foreach (TTTSubBoard stb in game.board)
            {
                if (stb.Row == piece.SubBoard.Row && stb.Col == piece.SubBoard.Col)
                {
                    foreach (TTTPiece tp in stb.subBoard)
                    {
                        if (tp.Row == piece.Row && tp.Col == piece.Col)
                        {
                            return tp;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Each sub-board is stored at its own Row and Col, so the order of tttGame.board does not
        /// matter.
        /// </summary>
        private Board ConvertToBoard(TTTGame tttGame)
        {
            
            var board = new Board();
            board.SubBoards = new SubBoard[3, 3];
            
            board.CurrentPlayer = ConvertToPlayerType(tttGame.CurrentColor);

            foreach (TTTSubBoard tsb in tttGame.board)
            {
                var subBoard = ConvertToSubBoard(tsb);
                board.SubBoards[subBoard.Row, subBoard.Col] = subBoard;
            }

            if (tttGame.lastMove != null)
            {
                
                board.LastMove = ConvertToPiece(tttGame.lastMove);
                // LastMove is relinked to the converted sub-board, so its SubBoard refers into
                // this Board and not to a TTTSubBoard.
                board.LastMove.SubBoard = board.SubBoards[tttGame.lastMove.subBoard.Row, tttGame.lastMove.subBoard.Col];
            }

            return board;
        }

        private SubBoard ConvertToSubBoard(TTTSubBoard tttSubBoard)
        {
            
            var subBoard = new SubBoard();
            subBoard.Row = tttSubBoard.Row;
            subBoard.Col = tttSubBoard.Col;
            // The sub-board color becomes its Winner; any color other than Black or White reads as
            // no winner.
            subBoard.Winner = ConvertToPlayerType(tttSubBoard.Color);
            subBoard.Pieces = new Piece[3, 3];
            
            foreach (TTTPiece tp in tttSubBoard.subBoard)
            {
                var piece = ConvertToPiece(tp);
                piece.SubBoard = subBoard;
                subBoard.Pieces[piece.Row, piece.Col] = piece;
            }
            // Full must be set here because GetLegalMoves reads it and nothing else computes it
            // for the imported state.
            subBoard.CheckFull();
            
            return subBoard;
        }

        private Piece ConvertToPiece(TTTPiece tttPiece)
        {
            return new Piece
            {
                Row = tttPiece.Row,
                Col = tttPiece.Col,
                Type = ConvertToPlayerType(tttPiece.Color)
            };
        }

        /// <summary>
        /// Black maps to X and White to O; every other color, such as an empty or inactive one,
        /// becomes Empty.
        /// </summary>
        private PlayerType ConvertToPlayerType(TTTPiece.PieceColor color)
        {
            
            switch (color)
            {
                case TTTPiece.PieceColor.Black:
                    return PlayerType.X;
                
                    case TTTPiece.PieceColor.White:
                    return PlayerType.O;
                
            }

            return PlayerType.Empty;
        }
    }

    /// <summary>
    /// Whole game position: a 3x3 grid of sub-boards, whose turn it is, the last move and the
    /// overall winner.
    /// </summary>
    public class Board
    {
        public SubBoard[,] SubBoards { get; set; }
        
        public PlayerType Winner { get; set; }
        
        public PlayerType CurrentPlayer { get; set; }
        
        public Piece LastMove { get; set; }

        /// <summary>
        /// LastMove is set before the turn passes, so CheckWinner afterwards reads the mover's type
        /// from LastMove.Type.
        /// </summary>
        public bool PlacePiece(Piece piece)
        {
            LastMove = piece;
            NextPlayer();
            foreach (SubBoard sb in SubBoards)
            {

                // Matches by coordinates, not by reference, because a move generated on a parent
                // board still points at the parent's SubBoard while being placed on a clone.
                if (sb.Row == piece.SubBoard.Row && sb.Col == piece.SubBoard.Col)
                {
                    return sb.PlacePiece(piece);
                }
            }
            return false;
        }

        public void NextPlayer()
        {
            CurrentPlayer = CurrentPlayer == PlayerType.O ? PlayerType.X : PlayerType.O;
        }

        /// <summary>
        /// Looks for three sub-boards won by the last mover whose position values add to 15, e.g. 8
        /// + 5 + 2 for the anti-diagonal; requires LastMove to be set.
        /// </summary>
        public bool CheckWinner()
        {
            
            var scores = GetScores(LastMove.Type);
            if (scores == null || scores.Count < 3)
            {
                return false;
            }

            var i = 0;
            var j = 1;
            var k = 2;

            for (; i < scores.Count - 2; i++)
            {
                j = i + 1;
                for (; j < scores.Count - 1; j++)
                {
                    k = j + 1;
                    for (; k < scores.Count; k++)
                    {
                        if (scores[i] + scores[j] + scores[k] == 15)
                        {
                            GameOver();
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public List<int> GetScores(PlayerType player)
        {

            var scores = new List<int>();
            foreach (SubBoard sb in SubBoards)
            {
                
                if (sb.Winner == player)
                {
                    scores.Add(sb.Score);
                }
            }

            return scores;
        }

        public void GameOver()
        {
            Winner = LastMove.Type;
        }

        /// <summary>
        /// Sub-boards and their pieces are copied, so placing a piece on the clone leaves this
        /// board unchanged.
        /// </summary>
        public Board Clone()
        {
      
            var board = new Board();
            board.CurrentPlayer = CurrentPlayer;
            board.Winner = Winner;
            // Piece.Clone keeps the same SubBoard reference, so the cloned LastMove still points
            // at this board's sub-board; readers look it up by Row and Col instead.
            board.LastMove = LastMove != null ? LastMove.Clone() : null;
            board.SubBoards = new SubBoard[3, 3];

            for (int row = 0; row < 3; row++)
            {
                for (int col = 0; col < 3; col++)
                {
                   
                    board.SubBoards[row, col] = SubBoards[row, col].Clone();
                }
            }

            return board;
        }
    }

    /// <summary>
    /// Node of the search tree: one Board after MoveMade, its child positions and the scores
    /// computed for it.
    /// </summary>
    public class BoardState
    {
        /// <summary>
        /// -1 marks Level and Levels as unset; AnalyseBoard and GenerateFutureStates assign real
        /// values.
        /// </summary>
        public BoardState()
        {
            
            FutureStates = new List<BoardState>();
            Level = -1;
            Levels = -1;
            Multiplier = -1;
        }

        public Board CurrentState { get; set; }
        
        public List<BoardState> FutureStates { get; set; }
        
        public int Strength { get; set; }
        
        public int StrengthWin { get; set; }
        
        public int StrengthWinTile { get; set; }
        
        public int Strength2iar { get; set; }
        
        public int Strength2iarTile { get; set; }
        
        public int StrengthInherit { get; set; }
        
        public int Level { get; set; }
        
        public int Levels { get; set; }
        
        public int Multiplier { get; set; }

        public PlayerType Player { get; set; }
        
        public Piece MoveMade { get; set; }

        public PlayerType AiPlayer { get; set; }

        /// <summary>
        /// Returns the child-derived minimax value plus heuristic bonuses for this position, and
        /// stores both the total and each part in the Strength properties.
        /// </summary>
        public int AnalyzeCurrentState()
        {
            var strength = 0;

            if (FutureStates != null && FutureStates.Count > 0)
            {
                var futureStrength = 0;
                // Player is who made the move leading here; if that was the AI, the opponent moves
                // next and the worst child for the AI is taken, otherwise the best.
                if (Player == AiPlayer)
                {
                    
                    strength = 100000000;

                    for (int i = 0; i < FutureStates.Count; i++)
                    {
                        futureStrength = FutureStates[i].AnalyzeCurrentState();
                        if (futureStrength < strength)
                        {
                            strength = futureStrength;
                        }
                    }
                }
                else
                {
                    
                    strength = -1000000000;

                    for (int i = 0; i < FutureStates.Count; i++)
                    {
                        futureStrength = FutureStates[i].AnalyzeCurrentState();
                        if (futureStrength > strength)
                        {
                            strength = futureStrength;
                        }
                    }
                }
            }

            // Leaves have no children, so they inherit 0 and are scored only by the heuristics
            // below.
            StrengthInherit = strength;
            strength += CalculateWin();
            strength += Calculate2InARowFactor();
            strength += Calculate2InARowTileFactor();
            strength += CalculateWinTile();

            
            Strength = strength;
            // Only the AI's immediate candidate moves have Level equal to Levels; one that wins
            // the whole game gets exactly 2000, whatever its subtree or heuristics added.
            if (Level == Levels && StrengthWin == 1000)
            {
                Strength = 2000;
            }

            return Strength;
        }

        /// <summary>
        /// Plus 1000 if the AI has won the whole game, minus 1000 if the opponent has, 0 otherwise.
        /// </summary>
        public int CalculateWin()
        {
            
            var strength = 0;
            if (CurrentState.Winner != PlayerType.Empty)
            {
               
                if (CurrentState.Winner == AiPlayer)
                {
                    strength = 1000;
                }
                else
                {
                    strength = -1000;
                }
            }

            StrengthWin = strength;
           
            return strength;
        }

        /// <summary>
        /// Plus or minus 500 when the sub-board the last move landed in has a winner; the sub-board
        /// is looked up by coordinates in this board.
        /// </summary>
        public int CalculateWinTile()
        {
            SubBoard subBoard = null;
            if (CurrentState.LastMove != null)
            {
                 subBoard = CurrentState.SubBoards[CurrentState.LastMove.SubBoard.Row, CurrentState.LastMove.SubBoard.Col];
            }
            
            var strength = 0;
            if (subBoard != null && subBoard.Winner != PlayerType.Empty)
            {
                if (subBoard.Winner == AiPlayer)
                {
                    strength = 500;
                }
                else
                {
                    strength = -500;
                }
            }

            StrengthWinTile = strength;
            return strength;
        }

        /// <summary>
        /// For each sub-board, one open two-in-a-row is worth 10 and two or more are worth 30, with
        /// the same amounts subtracted for the opponent.
        /// </summary>
        public int Calculate2InARowFactor()
        {
            var strength = 0;
            var opponentRows = 0;
            var aiRows = 0;

            foreach (SubBoard sb in CurrentState.SubBoards)
            {
                opponentRows = sb.CheckTwoInARow(Ai.OpposingPlayer(AiPlayer));
                aiRows = sb.CheckTwoInARow(AiPlayer);

                if (aiRows == 1)
                {
                    strength += 10;
                }
                else if (aiRows > 1)
                {
                    strength += 30;
                }

                if (opponentRows == 1)
                {
                    strength += -10;
                }
                else if (opponentRows > 1)
                {
                    strength += -30;
                }
            }
            
            Strength2iar = strength;
            return strength;
        }

        /// <summary>
        /// With Empty this returns the position values of every sub-board that has no winner.
        /// </summary>
        private List<int> GetBoardScoresByType(PlayerType type)
        {
            var scores = new List<int>();
            foreach (SubBoard sb in CurrentState.SubBoards)
            {
                if (sb.Winner == type)
                {
                    scores.Add(sb.Score);
                }
            }

            return scores;
        }

        /// <summary>
        /// The same two-in-a-row idea one level up, using won sub-boards: plus or minus 100 for one
        /// open line and 300 for two or more.
        /// </summary>
        public int Calculate2InARowTileFactor()
        {
            var strength = 0;
            var opponentRows = 0;
            var aiRows = 0;
            var emptyBoards = GetBoardScoresByType(PlayerType.Empty);
            var opponentBoards = GetBoardScoresByType(Ai.OpposingPlayer(AiPlayer));
            var aiBoards = GetBoardScoresByType(AiPlayer);

            var i = 0;
            var j = 0;
            var k = 0;

            if (opponentBoards.Count > 1)
            {
                i = 0;
                j = 1;
                k = 0;
                for (; i < opponentBoards.Count - 1; i++)
                {
                    j = i + 1;
                    for (; j < opponentBoards.Count; j++)
                    {
                        k = 0;
                        for (; k < emptyBoards.Count; k++)
                        {
                            // E.g. opponent holds sub-boards valued 4 and 5, and the undecided one
                            // valued 6 completes the diagonal, so that pair counts once and the
                            // search moves on.
                            if (opponentBoards[i] + opponentBoards[j] + emptyBoards[k] == 15)
                            {
                                opponentRows++;
                                break;
                            }
                        }
                    }
                }
            }

            if (aiBoards.Count > 1)
            {
                i = 0;
                j = 1;
                k = 0;
                for (; i < aiBoards.Count - 1; i++)
                {
                    j = i + 1;
                    for (; j < aiBoards.Count; j++)
                    {
                        k = 0;
                        for (; k < emptyBoards.Count; k++)
                        {
                            if (aiBoards[i] + aiBoards[j] + emptyBoards[k] == 15)
                            {
                                aiRows++;
                                break;
                            }
                        }
                    }
                }
            }

            if (aiRows == 1)
            {
                strength += 100;
            }
            else if (aiRows > 1)
            {
                strength += 300;
            }

            if (opponentRows == 1)
            {
                strength += -100;
            }
            else if (opponentRows > 1)
            {
                strength += -300;
            }

            Strength2iarTile = strength;
            return strength;
        }

        /// <summary>
        /// Builds children for every legal move; each child gets its own cloned board, the move
        /// placed on it and any overall win recorded.
        /// </summary>
        public void GenerateFutureStates(int level)
        {
            
            List<Piece> potentialMoves = GetLegalMoves();
            var futureLevel = level - 1;
            FutureStates = new List<BoardState>();

            foreach (Piece p in potentialMoves)
            {
                var bs = new BoardState();
                bs.CurrentState = CurrentState.Clone();
                bs.Level = futureLevel;
                bs.Levels = Levels;
                // The board's current player is the one making move p, so the child records who
                // moved into it.
                bs.Player = CurrentState.CurrentPlayer;
                bs.AiPlayer = AiPlayer;
                bs.MoveMade = p;

                bs.CurrentState.PlacePiece(p);
                bs.CurrentState.CheckWinner();

                // Recursion stops at depth 0, at a won position, or when this position has 20 or
                // more legal moves, which keeps wide open-board positions to a single level.
                if (futureLevel > 0 && bs.CurrentState.Winner == PlayerType.Empty && potentialMoves.Count < 20)
                {
                 
                    bs.GenerateFutureStates(futureLevel);
                }

              FutureStates.Add(bs);
            }
        }

        /// <summary>
        /// The cell position of the last move chooses the sub-board for the next move; if that
        /// sub-board is won or full, or there is no last move, every open cell of every undecided,
        /// non-full sub-board is legal.
        /// </summary>
        public List<Piece> GetLegalMoves()
        {
            var legalMoves = new List<Piece>();
            SubBoard activeSubBoard = null;
            if (CurrentState.LastMove != null)
            {
                // Indexed by LastMove.Row and Col, not by its sub-board, e.g. a move in cell (0,2)
                // sends play to sub-board (0,2).
                activeSubBoard = CurrentState.SubBoards[CurrentState.LastMove.Row, CurrentState.LastMove.Col];
            }
            if (activeSubBoard != null && activeSubBoard.Winner == PlayerType.Empty && !activeSubBoard.Full)
            {
                
                List<Piece> emptyPieces = activeSubBoard.GetEmptyPieces();
                if (emptyPieces != null)
                {
                    
                    // New Piece objects carry the current player's type and point at this board's
                    // sub-board; Board.PlacePiece later finds the clone's sub-board by its
                    // coordinates.
                    legalMoves.AddRange(emptyPieces.Select(p => new Piece()
                    {
                        Row = p.Row,
                        Col = p.Col,
                        SubBoard = p.SubBoard,
                        Type = CurrentState.CurrentPlayer
                    }));
                }
            }
            else
            {
     
                foreach (SubBoard sb in CurrentState.SubBoards)
                {

                    if (sb.Winner == PlayerType.Empty && !sb.Full)
                    {
                        List<Piece> emptyPieces = sb.GetEmptyPieces();
                        if (emptyPieces != null && emptyPieces.Count > 0)
                        {
                            legalMoves.AddRange(emptyPieces.Select(p => new Piece()
                            {
                                Row = p.Row,
                                Col = p.Col,
                                SubBoard = p.SubBoard,
                                Type = CurrentState.CurrentPlayer
                            }));
                        }
                    }
                }
            }
            return legalMoves;
        }
    }

    public class Piece
    {
        /// <summary>
        /// 3x3 magic square: every row, column and diagonal adds to 15, and no other three distinct
        /// cells do, e.g. 4 + 9 + 2 or 2 + 5 + 8.
        /// </summary>
        public static int[,] PieceValues = new [,]  {{4,9,2}, {3,5,7}, {8,1,6}};
        
        public PlayerType Type { get; set; }

        public int Row { get; set; }

        public int Col { get; set; }

        public SubBoard SubBoard { get; set; }

        /// <summary>
        /// Position value of this cell within its sub-board, used for line checks.
        /// </summary>
        public int Score
        {
            
            get
            {
                return PieceValues[Row, Col];
            }
        }

        public Piece Clone()
        {
           
            return new Piece
            {
                Type = Type,
                Row = Row,
                Col = Col,
                SubBoard = SubBoard,
            };
        }
    }

    /// <summary>
    /// One small 3x3 grid; Winner and Full are cached and updated by PlacePiece and CheckFull.
    /// </summary>
    public class SubBoard
    {

        public Piece[,] Pieces { get; set; }
        
        public int Row { get; set; }
        
        public int Col { get; set; }
        
        public PlayerType Winner { get; set; }
        
        /// <summary>
        /// Uses the same magic-square value for the sub-board's position on the big board.
        /// </summary>
        public int Score
        {
            get
            {
                return Piece.PieceValues[Row, Col];
            }
        }
        
        public bool Full { get; set; }

        public List<int> GetScores(PlayerType player)
        {
            
            var scores = new List<int>();
            foreach (Piece p in Pieces)
            {

                if (p.Type == player)
                {
                    scores.Add(p.Score);
                }
            }
            return scores;
        }

        /// <summary>
        /// Counts lines with two of player's cells and the third empty, e.g. X on 4 and 2 with 9
        /// empty gives 4 + 2 + 9 = 15.
        /// </summary>
        public int CheckTwoInARow(PlayerType player)
        {
            var emptyScores = GetScores(PlayerType.Empty);
            var playerScores = GetScores(player);
            var rows = 0;
            if (playerScores != null && playerScores.Count > 1)
            {
                
                var i = 0;
                var j = 1;
                var k = 0;

                for (; i < playerScores.Count - 1; i++)
                {
                    j = i + 1;
                    for (; j < playerScores.Count; j++)
                    {
                        k = 0;
                        for (; k < emptyScores.Count; k++)
                        {
                            if (playerScores[i] + playerScores[j] + emptyScores[k] == 15)
                            {
                                
                                rows++;
                                // The completing empty cell is removed, so two pairs that need the
                                // same empty cell count as one row.
                                emptyScores.RemoveAt(k);
                                break;
                            }
                        }
                    }
                }
            }
            return rows;
        }

        public List<Piece> GetEmptyPieces()
        {
            
           
            var pieces = new List<Piece>();
            foreach(Piece p in Pieces)
            {
                if (p.Type == PlayerType.Empty)
                {
                    pieces.Add(p);
                }
            }
            return pieces;
        }

        /// <summary>
        /// Sets the type on the existing piece at those coordinates, then refreshes Winner and
        /// Full; always returns true.
        /// </summary>
        public bool PlacePiece(Piece newPiece)
        {
          
            foreach (Piece p in Pieces)
            {
                
                if (p.Row == newPiece.Row && p.Col == newPiece.Col)
                {
                    p.Type = newPiece.Type;
                    break;
                }
            }
            CheckWinner(newPiece.Type);
            CheckFull();
            return true;
        }

        /// <summary>
        /// Sets Winner when any three of player's cells add to 15; it never clears a winner already
        /// set.
        /// </summary>
        public bool CheckWinner(PlayerType player)
        {
            var scores = GetScores(player);
            if (scores == null || scores.Count < 3)
            {
                return false;
            }

            var i = 0;
            var j = 1;
            var k = 2;

            for (; i < scores.Count - 2; i++)
            {
                j = i + 1;
                for (; j < scores.Count - 1; j++)
                {
                    k = j + 1;
                    for (; k < scores.Count; k++)
                    {
                        if (scores[i] + scores[j] + scores[k] == 15)
                        {
                            
                            Winner = player;
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public void CheckFull()
        {
            Full = GetEmptyPieces().Count == 0;
        }

        public SubBoard Clone()
        {
           
            var subBoard = new SubBoard();
            subBoard.Row = Row;
            subBoard.Col = Col;
            subBoard.Winner = Winner;
            subBoard.Full = Full;
            subBoard.Pieces = new Piece[3, 3];

            for (int row = 0; row < 3; row++)
            {
                for (int col = 0; col < 3; col++)
                {
                    
                    // Each copied piece is pointed at the new sub-board, so pieces of the clone do
                    // not refer back to the original.
                    subBoard.Pieces[row, col] = Pieces[row, col].Clone();
                    subBoard.Pieces[row, col].SubBoard = subBoard;
                }
            }

            return subBoard;
        }
    }
}
