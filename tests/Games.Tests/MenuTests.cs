using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Xunit;

public class MenuTests
{
	[Fact]
	public void StartShowsTheSplashThenTheMenuWithWhatPlayerPrefsHold()
	{
		World.Fresh();
		PlayerPrefs.SetString("UserName", "Ann");
		PlayerPrefs.SetString("UserId", "id-ann");
		PlayerPrefs.SetString("Game1", World.Packed("id-ann", "x", 150));
		EngineHost.LoadScene("Lobby");
		GameObject splash = World.Find<LobbyList>().SplashScreen;
		string output = World.Output(() => World.Run(0.2f));
		Assert.True(splash.activeSelf);
		Assert.Equal("GameSelect", Application.loadedLevelName);
		Assert.Equal("Ann", PlayerRIO.me.Name);
		Assert.Equal("id-ann", PlayerRIO.me.Id);
		Assert.Equal("150★", World.Text("TilePoints"));
		Assert.Null(EngineHost.Find("Tile", 1));
		Assert.Contains("sign-in failed", output);
		Assert.Contains("[AppLovin] SDK initialized", output);
		Assert.True(World.Get("SignIn").activeInHierarchy);
	}

	[Fact]
	public void NicknameDropsTabsAndNewlinesKeepsTwentyFourCharactersAndIsSavedOnLeaving()
	{
		string prefs = Path.GetTempFileName();
		World.Fresh(prefs: prefs);
		World.Load("GameSelect");
		EngineHost.Type("Bo\tb\nby");
		Assert.Equal("Bobby", PlayerRIO.me.Name);
		EngineHost.Type(new string('z', 30));
		Assert.Equal(24, PlayerRIO.me.Name.Length);
		EngineHost.Type("Carol");
		World.Tap("Tile");
		Assert.Equal("Lobby", Application.loadedLevelName);

		World.Fresh(prefs: prefs);
		World.Load("GameSelect");
		Assert.Equal("Carol", PlayerRIO.me.Name);
	}

	[Fact]
	public void SignInTakesTheAccountNameAndSignOutShowsTheSignedOutButtons()
	{
		World.Fresh();
		World.Load("GameSelect");
		Environment.SetEnvironmentVariable("PLAY_GAMES_ACCOUNT", "ann.lee@example.com");
		World.Tap("SignIn");
		Assert.True(Social.localUser.authenticated);
		Assert.Equal("ann.lee", PlayerRIO.me.Name);
		Assert.Null(EngineHost.Find("SignIn", 0));
		Assert.NotNull(EngineHost.Find("Achievements", 0));
		World.Tap("SignOut");
		Assert.False(Social.localUser.authenticated);
		Assert.NotNull(EngineHost.Find("SignIn", 0));
		Assert.Null(EngineHost.Find("Achievements", 0));
	}

	[Fact]
	public void SignInWithoutAnAccountFailsAndChangesNothing()
	{
		World.Fresh();
		World.Load("GameSelect");
		World.Tap("SignIn");
		Assert.False(Social.localUser.authenticated);
		Assert.Equal("Rebel", PlayerRIO.me.Name);
		Assert.NotNull(EngineHost.Find("SignIn", 0));
		Assert.Null(EngineHost.Find("SignOut", 0));
	}

	[Fact]
	public void AchievementsButtonShowsTheAchievements()
	{
		string account = CloudSaveTests.Account();
		World.Fresh(account: account);
		World.Load("GameSelect");
		Social.ReportProgress("ACHIEVEMENT_ID_PLACEHOLDER_2", 100, ok => Assert.True(ok));
		string output = World.Output(() => World.Tap("Achievements"));
		Assert.Contains("achievements of " + account, output);
		Assert.Matches("id=ACHIEVEMENT_ID_PLACEHOLDER_2,.* unlocked=True", output);
		Assert.Matches("id=ACHIEVEMENT_ID_PLACEHOLDER_5,.* unlocked=False", output);
	}

	[Fact]
	public void MusicAndSoundButtonsToggleGreyOutAndAreRemembered()
	{
		string prefs = Path.GetTempFileName();
		World.Fresh(prefs: prefs);
		World.Load("GameSelect");
		World.Tap("Music");
		Assert.Equal(0, GameMusic.MusicOn);
		Assert.False(World.Get("GameMusic").GetComponent<AudioSource>().isPlaying);
		Assert.Equal(0.65f, World.Get("Music").GetComponent<SpriteRenderer>().color.r, 3);
		World.Tap("Sound");
		World.Tap("Sound");
		Assert.Equal(1, GameMusic.SoundOn);
		Assert.Equal(1f, World.Get("Sound").GetComponent<SpriteRenderer>().color.r, 3);

		World.Fresh(prefs: prefs);
		World.Load("GameSelect");
		Assert.Equal(0, GameMusic.MusicOn);
		Assert.Equal(1, GameMusic.SoundOn);

		// a scene whose music has another clip replaces the menu's music object
		GameObject menuMusic = World.Get("GameMusic");
		var gameMusic = new GameObject("GameMusic");
		gameMusic.AddComponent<AudioSource>().clip = new AudioClip { name = "GameTheme" };
		gameMusic.AddComponent<GameMusic>();
		World.Run(0.1f);
		Assert.True(menuMusic == null);
		Assert.Same(gameMusic.GetComponent<GameMusic>(), GameMusic.GetInstance());
	}

	[Fact]
	public void MoreGamesOpensTheStoreAddressAndExitSavesTheNameBeforeEndingTheProgram()
	{
		World.Fresh();
		World.Load("GameSelect");
		string output = World.Output(() => World.Tap("MoreGames"));
		Assert.Contains("OpenURL: https://play.google.com/store/apps/details?id=com.samplegames.app", output);

		string prefs = Path.GetTempFileName();
		var app = Process.Start(new ProcessStartInfo("dotnet", "\"" + World.Built("example", "Example.dll") + "\" --prefs \"" + prefs + "\"")
			{ UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true });
		app.OutputDataReceived += (s, e) => { };
		app.BeginOutputReadLine();
		app.StandardInput.WriteLine("type Dana");
		app.StandardInput.WriteLine("tap Exit");
		bool ended = app.WaitForExit(60000);
		if (!ended) app.Kill();
		Assert.True(ended);
		Assert.Contains("UserName\tDana", File.ReadAllText(prefs));
	}

	[Fact]
	public void TappingTheGameTileOpensThatGamesLobby()
	{
		World.Fresh();
		World.Load("GameSelect");
		World.Tap("Tile");
		World.Run(0.1f);
		Assert.Equal("Lobby", Application.loadedLevelName);
		Assert.Equal(1, LobbyList.gameId);
		Assert.Equal(3, World.Find<LobbyList>().playerList.Count);
	}
}
