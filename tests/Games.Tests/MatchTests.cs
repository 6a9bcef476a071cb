using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;

public class MatchTests
{
	[Fact]
	public void TheStakeGoesToThePotAndWinLossDrawAndEscapeSettleIt()
	{
		World.Fresh();
		for (int i = 0; i < PlayerRIO.HistoryLen; i++) PlayerRIO.me.History[i] = 1000;
		Assert.Equal(63, PlayerRIO.me.StakeMyLoss);
		Assert.Equal(20, PlayerRIO.CreateAI(PlayerRIO.AiDifficultyLevel.Easy).StakeYourWin);
		PlayerRIO.PointsToPot();
		Assert.Equal(937, PlayerRIO.me.Points);
		Assert.Equal(1000, PlayerRIO.me.History[1]);
		PlayerRIO.Draw();
		Assert.Equal(1000, PlayerRIO.me.Points);
		PlayerRIO.PointsToPot();
		Assert.Equal(63, PlayerRIO.Lose());
		Assert.Equal(937, PlayerRIO.me.Points);
		PlayerRIO.PointsToPot();
		PlayerRIO.Win(20);
		Assert.Equal(937 + 20, PlayerRIO.me.Points);
		PlayerRIO.PointsToPot();
		Assert.Equal(61, PlayerRIO.Chicken());
		Assert.Equal(new[] { 1, 1, 1 }, new[] { PlayerRIO.me.StatWins, PlayerRIO.me.StatLoses, PlayerRIO.me.StatEscapes });
	}

	[Fact]
	public void ALossAgainstTheComputerShowsAndSavesThePotLost()
	{
		World.Fresh(0);
		for (int i = 0; i < PlayerRIO.HistoryLen; i++) PlayerRIO.me.History[i] = 500;
		PlayerRIO.opponent = PlayerRIO.CreateAI(PlayerRIO.AiDifficultyLevel.Hard);
		World.Load("TicTacToe");
		TTTGame game = World.Find<TTTGame>();
		Assert.Equal(459, PlayerRIO.me.Points);
		game.MyColor = TTTPiece.PieceColor.White;
		TicTacToeTests.XWins(game);
		Assert.Equal("-41★", World.Text("Result"));
		Assert.Equal(1, PlayerRIO.me.StatLoses);
		Assert.True(game.trophyOpponent.activeSelf);
		Assert.Equal(PlayerRIO.me.Pack(), PlayerPrefs.GetString("Game0"));
	}

	[Fact]
	public void OnTimeOutMyTurnPassesAndAnIdleOpponentLoses()
	{
		PlayerRIO bob = Play.Bob();
		RevGame game = Play.Online<RevGame>("Reversi", 2, bob);
		Assert.Equal(game.MyColor, game.CurrentColor);
		World.Run(4.5f);
		Assert.Equal("12s", World.Text("MeSeconds"));
		World.Run(12.5f);
		Assert.NotEqual(game.MyColor, game.CurrentColor);
		Assert.True(Play.Received(bob.Id, "PLAY_REV:SKIP"));
		Assert.True(game.GameOn);
		World.Run(31);
		Assert.False(game.GameOn);
		Assert.Equal(1, PlayerRIO.me.StatWins);
	}

	[Fact]
	public void TheBottleAfterAGameRestartsAgainstTheComputerWithColoursSwapped()
	{
		TTTGame game = Play.Start<TTTGame>("TicTacToe", 0, PlayerRIO.CreateAI(PlayerRIO.AiDifficultyLevel.Easy));
		TTTPiece.PieceColor before = game.MyColor;
		TicTacToeTests.XWins(game);
		World.Run(4.2f);
		World.Tap("Bottle");
		World.Run(0.1f);
		Assert.True(game.GameOn);
		Assert.Equal(TTTPiece.OpposingColor(before), game.MyColor);
		Assert.False(game.bottle.gameObject.activeSelf);
	}

	[Fact]
	public void BothInvitingOnlineStartsANewGameAndAnOpponentWhoLeavesIsShownGone()
	{
		PlayerRIO bob = Play.Bob();
		TTTGame game = Play.Online<TTTGame>("TicTacToe", 0, bob);
		Server.Send(PlayerRIO.me.Id, "PLAY_TTT:GIVEUP");
		Assert.True(World.Until(() => !game.GameOn));
		Assert.Equal(1, PlayerRIO.me.StatWins);
		World.Run(4.2f);
		Server.Send(PlayerRIO.me.Id, "PLAY_TTT:INVITE");
		Assert.True(World.Until(() => game.bottle.transform.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>().sprite == game.bottle.SpriteAccept));
		World.Tap("Bottle");
		World.Run(0.1f);
		Assert.True(game.GameOn);
		Assert.Equal(TTTPiece.PieceColor.Black, game.MyColor);
		Assert.True(Play.Received(bob.Id, "PLAY_TTT:INVITE"));

		Server.Send(PlayerRIO.me.Id, "PLAY_TTT:EXIT");
		Assert.True(World.Until(() => !game.infoOpponent.activeSelf));
		Assert.False(game.GameOn);
		Assert.False(game.bottle.gameObject.activeSelf);
		Assert.Equal(2, PlayerRIO.me.StatWins);
	}

	[Fact]
	public void LeavingAnOnlineGameAsksFirstAndCountsAsAnEscape()
	{
		PlayerRIO bob = Play.Bob();
		HexGame game = Play.Online<HexGame>("Hex", 3, bob);
		EngineHost.Key(KeyCode.Escape);
		Assert.True(game.ExitConfirmWindow.activeSelf);
		World.Tap("No");
		Assert.False(game.ExitConfirmWindow.activeSelf);
		Assert.Equal("Hex", Application.loadedLevelName);
		World.Tap("Back");
		World.Tap("Yes");
		Assert.Equal("Lobby", Application.loadedLevelName);
		Assert.Equal(1, PlayerRIO.me.StatEscapes);
		Assert.True(Play.Received(bob.Id, "PLAY_HEX:EXIT"));
	}

	[Fact]
	public void PausingTheAppDuringAGameCountsAsAnEscape()
	{
		RevGame game = Play.Start<RevGame>("Reversi", 2, PlayerRIO.CreateAI(PlayerRIO.AiDifficultyLevel.Easy));
		EngineHost.Pause(true);
		Assert.False(game.GameOn);
		Assert.Equal(1, PlayerRIO.me.StatEscapes);
		Assert.True(game.trophyOpponent.activeSelf);
	}

	[Fact]
	public void AnInterstitialIsAskedForAfterAGameWhenTheServerWasReachable()
	{
		PlayerRIO bob = Play.Bob();
		TTTGame game = Play.Online<TTTGame>("TicTacToe", 0, bob);
		Server.Send(PlayerRIO.me.Id, "PLAY_TTT:GIVEUP");
		string output = World.Output(() => Assert.True(World.Until(() => !game.GameOn)));
		output += World.Output(() => World.Run(2));
		Assert.Contains("[AppLovin] interstitial shown", output);

		World.Fresh(0);
		PlayerRIO.opponent = Play.Bob();
		World.Load("TicTacToe");
		output = World.Output(() => Assert.True(World.Until(() => !World.Find<TTTGame>().GameOn, 30)));
		output += World.Output(() => World.Run(2));
		Assert.Equal(1, PlayerRIO.me.StatEscapes);
		Assert.DoesNotContain("interstitial shown", output);
	}

	[Fact]
	public void AFirstWinUnlocksThatGamesAchievementAndTheWinCompletingTheFourUnlocksTheFifth()
	{
		string[] ids = Enumerable.Range(1, 5).Select(i => "ACHIEVEMENT_ID_PLACEHOLDER_" + i).ToArray();
		Assert.Equal(new[] { ids[0] }, UnlockedAfterWinningTicTacToe());
		Assert.Equal(ids, UnlockedAfterWinningTicTacToe(ids[1], ids[2], ids[3]));
	}

	// A fresh account that won the other games before a restart wins at tic-tac-toe.
	static string[] UnlockedAfterWinningTicTacToe(params string[] wonBefore)
	{
		string account = CloudSaveTests.Account();
		World.Fresh(0, account: account);
		World.Load("GameSelect");
		foreach (string id in wonBefore) Social.ReportProgress(id, 100, ok => Assert.True(ok));
		World.Fresh(0, account: account);
		World.Load("GameSelect");
		PlayerRIO.opponent = PlayerRIO.CreateAI(PlayerRIO.AiDifficultyLevel.Easy);
		World.Load("TicTacToe");
		TTTGame game = World.Find<TTTGame>();
		game.MyColor = TTTPiece.PieceColor.Black;
		TicTacToeTests.XWins(game);
		IAchievement[] all = null;
		Social.LoadAchievements(a => all = a);
		Assert.Equal(5, all.Length);
		return all.Where(a => a.completed).Select(a => a.id).ToArray();
	}
}
