using System.Linq;
using UnityEngine;
using Xunit;
using C = TTTPiece.PieceColor;

public class TicTacToeTests
{
	// X (or O) takes the top row of sub-boards, the last piece by a move.
	public static void XWins(TTTGame game, C winner = C.Black)
	{
		game.CurrentColor = winner;
		// For i = 0..7, the top rows of sub-boards (0, 0) and (0, 1) are filled, and so are pieces
		// (0, 0) and (0, 1) of sub-board (0, 2). The move then completes the last of these.
		for (int i = 0; i < 8; i++) game.board[0, i / 3].subBoard[0, i % 3].Color = winner;
		game.MakeMove(winner, 0, 2, 0, 2);
	}

	[Fact]
	public void HotSeatMoveSendsTheNextPlayerToTheMatchingSubBoard()
	{
		TTTGame game = Play.Start<TTTGame>("TicTacToe", 0);
		Play.Tap(game.board[1, 1].subBoard[0, 2]);
		Assert.Equal(C.Black, game.board[1, 1].subBoard[0, 2].Color);
		Assert.Equal(C.White, game.CurrentColor);
		Assert.Equal(C.None, game.board[0, 2].Color);
		// A move in piece (0, 2) sends the next player to sub-board (0, 2), so every other
		// sub-board turns inactive.
		Assert.All(game.board.Cast<TTTSubBoard>().Where(s => s != game.board[0, 2]), s => Assert.Equal(C.Inactive, s.Color));
		// This tap is outside the active sub-board, so it places nothing and the turn stays.
		Play.Tap(game.board[2, 2].subBoard[0, 0]);
		Assert.Equal(C.None, game.board[2, 2].subBoard[0, 0].Color);
		Assert.Equal(C.White, game.CurrentColor);
	}

	[Fact]
	public void ThreeInARowWinsASubBoardAndThreeSubBoardsInARowWinTheGame()
	{
		TTTGame game = Play.Start<TTTGame>("TicTacToe", 0);
		XWins(game);
		Assert.Equal(C.Black, game.board[0, 0].Color);
		Assert.True(game.board[0, 0].transform.GetChild(5 + 2).gameObject.activeSelf);
		Assert.False(game.GameOn);
		Assert.Equal("Grow", game.transform.GetChild(5).GetComponent<Animator>().state);
		Assert.True(game.again11.gameObject.activeSelf);
	}

	[Fact]
	public void NoPieceIsPlacedAfterTheGameEnded()
	{
		TTTGame game = Play.Start<TTTGame>("TicTacToe", 0);
		XWins(game, C.White);
		World.Run(0.1f);
		Play.Tap(game.board[1, 1].subBoard[1, 1]);
		Assert.Equal(C.None, game.board[1, 1].subBoard[1, 1].Color);
	}

	// Sub-boards left B W B / B W W / W B ?, the last one one move from full.
	static TTTGame NearlyFullBoard(PlayerRIO opponent)
	{
		TTTGame game = Play.Start<TTTGame>("TicTacToe", 0, opponent);
		C[] owners = { C.Black, C.White, C.Black, C.Black, C.White, C.White, C.White, C.Black };
		// Each player owns four sub-boards, so the ninth decides the game.
		for (int i = 0; i < 8; i++) game.board[i / 3, i % 3].Color = owners[i];
		C[] last = { C.Black, C.White, C.Black, C.Black, C.White, C.White, C.White, C.Black };
		for (int i = 0; i < 8; i++) game.board[2, 2].subBoard[i / 3, i % 3].Color = last[i];
		return game;
	}

	[Fact]
	public void AFullBoardGoesToThePlayerWithMoreSubBoardsOrIsADraw()
	{
		TTTGame game = NearlyFullBoard(PlayerRIO.CreateAI(PlayerRIO.AiDifficultyLevel.Easy));
		// Black in the last cell gives B W B / B W W / W B B. That has no line, so the sub-board
		// goes grey and the game is a 4–4 draw with no win or loss counted.
		game.MakeMove(C.Black, 2, 2, 2, 2);
		Assert.Equal(C.Grey, game.board[2, 2].Color);
		Assert.False(game.GameOn);
		Assert.Equal(0, PlayerRIO.me.StatWins + PlayerRIO.me.StatLoses);

		game = NearlyFullBoard(PlayerRIO.CreateAI(PlayerRIO.AiDifficultyLevel.Easy));
		// With Black in the centre, the diagonal B B B wins the sub-board, and Black wins 5
		// sub-boards to 4.
		game.board[2, 2].subBoard[1, 1].Color = C.Black;
		game.MakeMove(C.Black, 2, 2, 2, 2);
		Assert.Equal(C.Black, game.board[2, 2].Color);
		Assert.False(game.GameOn);
		Assert.Equal(game.MyColor == C.Black ? 1 : 0, PlayerRIO.me.StatWins);
		Assert.Equal(game.MyColor == C.Black ? 0 : 1, PlayerRIO.me.StatLoses);
	}

	[Theory]
	[InlineData(PlayerRIO.AiDifficultyLevel.Easy)]
	[InlineData(PlayerRIO.AiDifficultyLevel.Medium)]
	[InlineData(PlayerRIO.AiDifficultyLevel.Hard)]
	public void TheComputerAnswersWithALegalMoveAtEachLevel(PlayerRIO.AiDifficultyLevel level)
	{
		TTTGame game = Play.Start<TTTGame>("TicTacToe", 0, PlayerRIO.CreateAI(level));
		if (game.CurrentColor == game.MyColor) Play.Tap(game.board[1, 1].subBoard[2, 0]);
		C computer = TTTPiece.OpposingColor(game.MyColor);
		World.Run(2);
		var pieces = game.board.Cast<TTTSubBoard>().SelectMany(s => s.subBoard.Cast<TTTPiece>()).ToList();
		Assert.Single(pieces, p => p.Color == computer);
		if (pieces.Any(p => p.Color == game.MyColor))
			Assert.Same(game.board[2, 0], pieces.Single(p => p.Color == computer).subBoard);
		Assert.Equal(game.MyColor, game.CurrentColor);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void AMoveSentByOneArrivesInTheOthersGame()
	{
		PlayerRIO bob = Play.Bob();
		TTTGame game = Play.Online<TTTGame>("TicTacToe", 0, bob);
		Assert.Equal(C.White, game.MyColor);
		Server.Send(PlayerRIO.me.Id, "PLAY_TTT:1:1:0:2");
		Assert.True(World.Until(() => game.board[1, 1].subBoard[0, 2].Color == C.Black));
		Assert.Equal(C.White, game.CurrentColor);
		Play.Tap(game.board[0, 2].subBoard[2, 2]);
		// A move travels as sub-board row:sub-board column:row:column.
		Assert.True(Play.Received(bob.Id, "PLAY_TTT:0:2:2:2"));
	}

	[Fact]
	public void TTTAIMakesALegalSensibleMove()
	{
		TTTGame game = Play.Start<TTTGame>("TicTacToe", 0);
		PlayerRIO.opponent = PlayerRIO.CreateAI(PlayerRIO.AiDifficultyLevel.Medium);
		game.board[1, 1].subBoard[0, 0].Color = C.Black;
		game.board[1, 1].subBoard[0, 1].Color = C.Black;
		game.board[0, 0].subBoard[0, 0].Color = C.White;
		game.UpdateActive(1, 1);
		TTTAI.AIMove(game);
		// Completing the top row in the centre sub-board also wins that sub-board.
		Assert.Equal(C.Black, game.board[1, 1].subBoard[0, 2].Color);
		Assert.Equal(C.Black, game.board[1, 1].Color);

		// with Random.value at 1 it takes the last of the equal best moves, not one past it
		game = Play.Start<TTTGame>("TicTacToe", 0);
		PlayerRIO.opponent = PlayerRIO.CreateAI(PlayerRIO.AiDifficultyLevel.Medium);
		World.RandomAtOne(() => TTTAI.AIMove(game));
		// Exactly one piece, so the pick stays inside the list of moves.
		Assert.Single(game.board.Cast<TTTSubBoard>().SelectMany(s => s.subBoard.Cast<TTTPiece>()), p => p.Color != C.None);
	}
}

public class TicTacToeComputerTests
{
	// I am black and move first.
	static TTTGame AgainstTheComputer(PlayerRIO.AiDifficultyLevel level)
	{
		World.Fresh(0);
		PlayerRIO.me.Id = "A-me";
		PlayerRIO.opponent = PlayerRIO.CreateAI(level);
		World.Load("TicTacToe");
		TTTGame game = World.Find<TTTGame>();
		Assert.Equal(C.Black, game.MyColor);
		return game;
	}

	[Fact]
	public void TheComputerSentToAFullSubBoardPlaysAnywhere()
	{
		TTTGame game = AgainstTheComputer(PlayerRIO.AiDifficultyLevel.Medium);
		// Full with no line, so the sub-board is grey.
		C[] drawn = { C.Black, C.White, C.Black, C.Black, C.White, C.White, C.White, C.Black, C.Black };
		for (int i = 0; i < 9; i++) game.board[0, 0].subBoard[i / 3, i % 3].Color = drawn[i];
		Assert.Equal(C.Grey, game.board[0, 0].Color);
		Play.Tap(game.board[1, 1].subBoard[0, 0]);
		World.Run(2);
		// The four whites in the full sub-board plus the computer's one piece, played outside it.
		Assert.Equal(5, game.board.Cast<TTTSubBoard>().SelectMany(s => s.subBoard.Cast<TTTPiece>()).Count(p => p.Color == C.White));
		Assert.Equal(C.Black, game.CurrentColor);
	}

	// The computer holds the top-left sub-board, where my move sends it, and can win the top-middle one
	// (a line, the top-right still open) or the middle-right one (no line): the top-middle is worth more
	// even though winning it keeps fewer two-in-a-rows.
	[Fact]
	public void TheComputerWinsTheSubBoardThatMakesTwoInARowOnTheBigBoard()
	{
		TTTGame game = AgainstTheComputer(PlayerRIO.AiDifficultyLevel.Easy);
		game.board[0, 0].Color = C.White;
		game.board[0, 1].subBoard[0, 0].Color = game.board[0, 1].subBoard[0, 1].Color = game.board[0, 1].subBoard[1, 0].Color = C.White;
		game.board[1, 2].subBoard[0, 0].Color = game.board[1, 2].subBoard[0, 1].Color = C.White;
		Play.Tap(game.board[2, 0].subBoard[0, 0]);
		World.Run(2);
		Assert.Equal(C.White, game.board[0, 1].Color);
		Assert.NotEqual(C.White, game.board[1, 2].Color);
	}
}
