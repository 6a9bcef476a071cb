/*
 * Plays Hex through its scene, both by tapping pieces and by calling OnPieceClicked directly: the
 * swap of the first move, a winning chain, the computer's opening, and moves exchanged with an
 * online opponent over the server. The board is indexed as _board[x, y], and a swap mirrors a
 * piece by exchanging its two indices.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using C = HexPiece.PieceColor;

public class HexTests
{
	[Fact]
	public void TheSecondPlayerMaySwapTheFirstMoveMirroredToTheirColour()
	{
		HexGame game = Play.Start<HexGame>("Hex", 3);
		// White opens at (2, 3), and the swap button's parent then plays its Grow animation.
		Play.Tap(game._board[2, 3]);
		Assert.Equal(C.White, game._board[2, 3].Color);
		Assert.Equal("Grow", game.hexInvert.transform.parent.GetComponent<Animator>().state);
		Play.Tap(game.hexInvert);
		// The swap turns White's (2, 3) into Black at (3, 2), with the indices exchanged, and
		// hands the move back to White.
		Assert.Equal(C.None, game._board[2, 3].Color);
		Assert.Equal(C.Black, game._board[3, 2].Color);
		Assert.Equal(C.White, game.CurrentColor);
		Play.Tap(game._board[3, 2]);
		Assert.Equal(C.Black, game._board[3, 2].Color);
	}

	[Fact]
	public void AChainJoiningOnesSidesWinsAndIsDrawnWithTheLightning()
	{
		HexGame game = Play.Start<HexGame>("Hex", 3);
		// One colour fills x = 5 from y = 0 to 9 and the other fills x = 0; neither chain is
		// finished after ten pieces each.
		for (int j = 0; j < 10; j++)
		{
			game.OnPieceClicked(5, j);
			game.OnPieceClicked(0, j);
		}
		Assert.True(game.GameOn);
		Assert.False(game.Lightning.gameObject.activeSelf);
		// The eleventh piece at (5, 10) completes the chain, and the lightning runs through all 11
		// of its cells.
		game.OnPieceClicked(5, 10);
		Assert.False(game.GameOn);
		Assert.True(game.Lightning.gameObject.activeSelf);
		Assert.Equal(11, game.Lightning.positions.Length);
		Assert.Equal("GreenPasturesOn", game.GreenPastures.state);
		// IsGameOver on a copy of the board finds no winning chain for Black.
		Assert.Empty(game.IsGameOver(C.Black, game.CopyBoard()));
	}

	[Fact]
	public void TheComputerSwapsTheFirstMoveOrOpensInTheCentre()
	{
		HexGame game = Play.Start<HexGame>("Hex", 3, PlayerRIO.CreateAI(PlayerRIO.AiDifficultyLevel.Easy));
		C computer = HexPiece.OpposingColor(game.MyColor);
		// Either side may move first, so both cases are checked.
		if (game.CurrentColor == game.MyColor)
		{
			Play.Tap(game._board[5, 5]);
			// Two and a half seconds of game time let the computer answer.
			World.Run(2.5f);
			// An opening in the centre is swapped: the computer takes (5, 5) in its own colour,
			// and the turn comes back to me.
			Assert.Equal(computer, game._board[5, 5].Color);
			Assert.Equal(game.MyColor, game.CurrentColor);
			Play.Tap(game._board[7, 7]);
			World.Run(2.5f);
			// After my second move the computer has two pieces on the board.
			Assert.Equal(2, game._board.Cast<HexPiece>().Count(p => p.Color == computer));
		}
		else
		{
			World.Run(2.5f);
			// Moving first, the computer opens at the centre, (5, 5).
			Assert.Equal(computer, game._board[5, 5].Color);
		}
		Assert.Equal(game.MyColor, game.CurrentColor);
		Assert.Empty(EngineHost.Errors);

		// with Random.value at 1 the playouts pick the last open cell, not one past it
		game = Play.Start<HexGame>("Hex", 3);
		// Two pieces are placed so that HexAI.MakeMove is asked for a move on a partly filled
		// board, and the piece it returns must still be empty.
		game.OnPieceClicked(5, 5);
		game.OnPieceClicked(2, 3);
		World.RandomAtOne(() => Assert.Equal(C.None, HexAI.MakeMove(game).Color));
	}

	[Fact]
	public void MovesAndTheSwapSentByOneArriveInTheOthersGameSeenFromTheirSide()
	{
		PlayerRIO bob = Play.Bob(false);
		HexGame game = Play.Online<HexGame>("Hex", 3, bob);
		Assert.Equal(C.Black, game.MyColor);
		// Bob's move to (3, 1) arrives as White in my game.
		Server.Send(PlayerRIO.me.Id, "PLAY_HEX:3:1");
		Assert.True(World.Until(() => game._board[3, 1].Color == C.White));
		// My swap shows Black at (1, 3) and is sent to Bob as PLAY_HEX:INVERT.
		Play.Tap(game.hexInvert);
		Assert.Equal(C.Black, game._board[1, 3].Color);
		Assert.True(Play.Received(bob.Id, "PLAY_HEX:INVERT"));
		Server.Send(PlayerRIO.me.Id, "PLAY_HEX:6:2");
		Assert.True(World.Until(() => game._board[6, 2].Color == C.White));
		Assert.Equal(C.Black, game.CurrentColor);
	}
}
