using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using F = ShipField.PieceColor;

public class ShipsTests
{
	static ShipShip[] Fleet(GameObject board)
	{
		// Ships are the children of the board's first child, in child order, so indices such as
		// mine[6] or theirs[9] depend on that order.
		return board.transform.GetChild(0).Cast<Transform>().Select(t => t.GetComponent<ShipShip>()).ToArray();
	}

	static ShipGame AgainstComputer(PlayerRIO.AiDifficultyLevel level = PlayerRIO.AiDifficultyLevel.Easy)
	{
		ShipGame game = Play.Start<ShipGame>("Ships", 1, PlayerRIO.CreateAI(level));
		World.Tap("Shuffle");
		World.Tap("Confirm");
		return game;
	}

	static void WaitMyTurn(ShipGame game)
	{
		// Waits at most 100 × 0.5 s of game time and stops early if the game ends, so the assert
		// fails instead of hanging.
		for (int i = 0; i < 100 && !game.isMyTurn && game.GameOn; i++) World.Run(0.5f);
		Assert.True(game.isMyTurn);
	}

	[Fact]
	public void ShipsArePlacedByDraggingRotatedShuffledResetAndConfirmed()
	{
		ShipGame game = Play.Start<ShipGame>("Ships", 1, PlayerRIO.CreateAI(PlayerRIO.AiDifficultyLevel.Easy));
		ShipShip[] mine = Fleet(game.gameObject);
		Assert.True(EngineHost.Drag(mine[6].gameObject, game._board[0, 2, 3].transform.position));
		Assert.Equal(F.Occupied, game._board[0, 2, 3].Color);
		Assert.Equal(F.Red, game._board[0, 2, 4].Color);
		// Dropped off the board, the ship takes no fields and goes back to its default position.
		Assert.True(EngineHost.Drag(mine[0].gameObject, new Vector3(20, 20)));
		Assert.Empty(mine[0].Fields);
		Assert.Equal(mine[0].defPosition.x, mine[0].transform.position.x, 3);
		Assert.True(EngineHost.Drag(mine[3].gameObject, game._board[0, 6, 6].transform.position));
		Assert.Equal(2, mine[3].Fields.Count);
		Assert.Single(mine[3].Fields.Select(f => f.Row).Distinct());
		World.Tap("Rotate");
		Assert.False(mine[3].Horizontal);
		Assert.Equal(2, mine[3].Fields.Count);
		Assert.Single(mine[3].Fields.Select(f => f.Col).Distinct());
		World.Tap("Shuffle");
		Assert.All(mine, s => Assert.True(s.InaBoard()));
		// The fleet covers 4 + 3 + 3 + 2 + 2 + 2 + 1 + 1 + 1 + 1 = 20 fields.
		Assert.Equal(20, mine.Sum(s => s.Fields.Count));
		Assert.Equal("Grow", game.Confirm.GetComponent<Animator>().state);
		World.Tap("Reset");
		Assert.All(mine, s => Assert.Empty(s.Fields));
		World.Tap("Shuffle");
		World.Tap("Confirm");
		Assert.True(game.readyMe && game.readyOpponent);
		Assert.True(game.BoardOpponent.activeSelf);
		// Layer 1 of _board is the opponent's board and layer 0 is mine; i / 10 and i % 10 turn
		// 0..99 into row and column.
		Assert.Equal(20, Enumerable.Range(0, 100).Count(i => game._board[1, i / 10, i % 10].Color == F.Occupied));
	}

	[Fact]
	public void AMissPassesTheTurnASunkShipMarksItsNeighboursAndTheLastShipEndsTheGame()
	{
		ShipGame game = AgainstComputer();
		ShipShip[] theirs = Fleet(game.BoardOpponent);
		var shipFields = new HashSet<ShipField>(theirs.SelectMany(s => s.Fields));
		WaitMyTurn(game);
		ShipField water = Enumerable.Range(0, 100).Select(i => game._board[1, i / 10, i % 10]).First(f => f.Color == F.None);
		Play.Tap(water);
		Assert.Equal(F.Missed, water.Color);
		Assert.False(game.isMyTurn);
		// with Random.value at 1 the computer shoots the last open field, not one past it
		World.RandomAtOne(() => WaitMyTurn(game));
		ShipField single = theirs[9].Fields[0];
		Play.Tap(single);
		World.Run(1);
		Assert.Equal(F.Sunk, single.Color);
		Assert.True(game.isMyTurn);
		for (int dr = -1; dr <= 1; dr++)
			for (int dc = -1; dc <= 1; dc++)
				if ((dr != 0 || dc != 0) && single.Row + dr >= 0 && single.Row + dr < 10 && single.Col + dc >= 0 && single.Col + dc < 10)
					Assert.Equal(F.Missed, game._board[1, single.Row + dr, single.Col + dc].Color);
		// Read before the last shots, so the result text can be checked against it.
		int stake = PlayerRIO.opponent.StakeYourWin;
		foreach (ShipField f in shipFields.Where(f => f != single)) Play.Tap(f);
		Assert.False(game.GameOn);
		Assert.Equal(1, PlayerRIO.me.StatWins);
		Assert.Equal("+" + stake + "★", World.Text("Result"));
		Assert.Equal(PlayerRIO.me.Pack(), PlayerPrefs.GetString("Game1"));
	}

	[Fact]
	public void TheComputerFinishesAHitShip()
	{
		ShipGame game = AgainstComputer(PlayerRIO.AiDifficultyLevel.Medium);
		WaitMyTurn(game);
		ShipShip longest = Fleet(game.gameObject)[0];
		ShipField hit = longest.Fields[1];
		// A burning field on my longest ship gives the Medium computer a hit to follow up.
		hit.Color = F.Burning;
		// A snapshot of my board, so that the one field the computer's reply changes can be found.
		var before = Enumerable.Range(0, 100).Select(i => game._board[0, i / 10, i % 10].Color).ToArray();
		Play.Tap(Enumerable.Range(0, 100).Select(i => game._board[1, i / 10, i % 10]).First(f => f.Color == F.None));
		World.Run(3.2f);
		ShipField shot = Enumerable.Range(0, 100).Where(i => game._board[0, i / 10, i % 10].Color != before[i]).Select(i => game._board[0, i / 10, i % 10]).Single();
		// A Manhattan distance of 1 means the shot lands right next to the hit, not diagonally.
		Assert.Equal(1, System.Math.Abs(shot.Row - hit.Row) + System.Math.Abs(shot.Col - hit.Col));
	}

	[Fact]
	public void ShipsAndShotsSentByOneArriveInTheOthersGame()
	{
		PlayerRIO bob = Play.Bob();
		ShipGame game = Play.Online<ShipGame>("Ships", 1, bob);
		World.Tap("Shuffle");
		World.Tap("Confirm");
		Assert.True(Play.Received(bob.Id, "PLAY_SHIPS:READY:4;"));
		// Each ship is given as length;H;row;col pairs, so 4;H;0;0;0;1;0;2;0;3 is a four-field
		// ship along row 0. Field (4, 1) belongs to the three-field ship in row 4, and (9, 9) is
		// water.
		Server.Send(PlayerRIO.me.Id, "PLAY_SHIPS:READY:4;H;0;0;0;1;0;2;0;3:3;H;2;0;2;1;2;2:3;H;4;0;4;1;4;2:2;H;6;0;6;1:2;H;8;0;8;1"
			+ ":2;H;0;5;0;6:1;H;2;5:1;H;4;5:1;H;6;5:1;H;8;5");
		Assert.True(World.Until(() => game.readyOpponent));
		Assert.True(game.isMyTurn);
		Play.Tap(game._board[1, 4, 1]);
		Assert.Equal(F.Burning, game._board[1, 4, 1].Color);
		// A shot travels as row:col.
		Assert.True(Play.Received(bob.Id, "PLAY_SHIPS:4:1"));
		Play.Tap(game._board[1, 9, 9]);
		Assert.False(game.isMyTurn);
		ShipField mine = Fleet(game.gameObject)[0].Fields[0];
		Server.Send(PlayerRIO.me.Id, "PLAY_SHIPS:" + mine.Row + ":" + mine.Col);
		Assert.True(World.Until(() => mine.Color == F.Burning));
	}
}
