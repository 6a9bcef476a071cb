/*
 * Checks that a player's saved games reach, and come back from, each store the game keeps them in:
 * PlayerPrefs, the server's scores and profile, the Play Games cloud slots and the Play Games
 * leaderboard. Each test makes a new account with Account(), starts a fresh world on it, and
 * drives the game's own save through SaveState or a scene load. The nested Device acts as a second
 * device on the same account, writing and reading slots through its own AndroidClient, so that
 * cloud conflicts can be set up. Results that arrive later are awaited with World.Until.
 */
using System;
using System.Text;
using GooglePlayGames;
using GooglePlayGames.Android;
using GooglePlayGames.BasicApi;
using UnityEngine;
using Xunit;

public class CloudSaveTests
{
	/// <summary>
	/// Packed data that varies only in its win count, so a test can tell which copy won by reading
	/// StatWins.
	/// </summary>
	static string Packed(int wins) { return World.Packed("any", "any", 50, wins); }

	/// <summary>
	/// Eight hex digits of a new Guid keep each test's account, and so its profile and cloud slots,
	/// apart from every other test's.
	/// </summary>
	public static string Account() { return "cara-" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com"; }

	// The same account on another device.
	class Device : OnStateLoadedListener
	{
		/// <summary>
		/// Each Device has its own client, separate from the one behind PlayGamesPlatform.Instance.
		/// </summary>
		public readonly AndroidClient client = new AndroidClient();
		public string loaded;
		public Device() { client.Authenticate(ok => Assert.True(ok), false); }
		/// <summary>
		/// Loads the slot before writing it; the data goes up as UTF-16 bytes (Encoding.Unicode),
		/// the encoding OnStateLoaded reads back.
		/// </summary>
		public void Save(int slot, string data) { client.LoadState(slot, this); client.UpdateState(slot, Encoding.Unicode.GetBytes(data), this); }
		/// <summary>
		/// Reads loaded straight after LoadState, so it relies on OnStateLoaded having run by then;
		/// a failed load leaves loaded null for Unpack.
		/// </summary>
		public int Wins(int slot) { client.LoadState(slot, this); return PlayerRIO.Unpack(loaded).StatWins; }
		public void OnStateLoaded(bool success, int slot, byte[] data) { loaded = success ? Encoding.Unicode.GetString(data) : null; }
		/// <summary>
		/// In a conflict this device keeps its own bytes.
		/// </summary>
		public byte[] OnStateConflict(int slot, byte[] local, byte[] server) { return local; }
		public void OnStateSaved(bool success, int slot) { }
	}

	[Fact]
	public void SavingWritesPlayerPrefsTheServerScoreTheCloudSlotThePlayGamesScoreAndTheProfile()
	{
		string account = Account();
		World.Fresh(1, true, account);
		World.Load("GameSelect");
		Assert.True(Social.localUser.authenticated);
		PlayerRIO.me = PlayerRIO.cloudSave.myData[1];
		PlayerRIO.me.StatWins = 3;
		// Every History entry is 777, the score that the Play Games output and the server
		// leaderboard row are then expected to show.
		for (int i = 0; i < PlayerRIO.HistoryLen; i++) PlayerRIO.me.History[i] = 777;
		string output = World.Output(() => PlayerRIO.cloudSave.SaveState());
		string packed = PlayerRIO.me.Pack();
		Assert.Equal(packed, PlayerPrefs.GetString("Game1"));
		Assert.Contains("score 777 on LEADERBOARD_ID_1", output);
		Environment.SetEnvironmentVariable("PLAY_GAMES_ACCOUNT", account);
		Assert.Equal(3, new Device().Wins(1));
		string id = PlayGamesPlatform.Instance.localUser.id;
		Assert.True(World.Until(() => Server.Call("RioProfileLoad", "googleId=" + id).Contains(packed)));
		// With guid=x no row is marked as the caller's, and each row holds a guid followed by a
		// tab and its score, so this matches my Id with 777.
		Assert.Contains(PlayerRIO.me.Id + "\t777", Server.Call("RioGetLeaderboard", "guid=x&countryFilter=00&gameId=1&offset=0&count=1000"));
	}

	[Fact]
	public void LoadingTakesTheProfileItemsWhoseHashChecksWhenTheyHavePlayedMoreAndUploadsLocalDataThatHasPlayedMore()
	{
		string account = Account();
		World.Fresh(-1, true, account);
		// Local slot 3 holds 7 wins before the profile is read.
		PlayerPrefs.SetString("Game3", Packed(7));
		PlayGamesPlatform.Instance.Authenticate(ok => { }, true);
		string id = PlayGamesPlatform.Instance.localUser.id;
		string five = Packed(5), nine = Packed(9), one = Packed(1);
		// Slot 0 gets 5 wins with a matching hash, slot 2 gets 9 wins with a hash one off, and
		// slot 3 gets 1 win against the 7 kept locally.
		Server.Call("RioProfileSave", "googleId=" + id + "&gameId=0&content=" + Uri.EscapeDataString(five) + "&hash=" + LeaderboardMain.Hash(five, 0));
		Server.Call("RioProfileSave", "googleId=" + id + "&gameId=2&content=" + Uri.EscapeDataString(nine) + "&hash=" + (LeaderboardMain.Hash(nine, 0) + 1));
		Server.Call("RioProfileSave", "googleId=" + id + "&gameId=3&content=" + Uri.EscapeDataString(one) + "&hash=" + LeaderboardMain.Hash(one, 0));
		World.Load("GameSelect");
		Assert.True(World.Until(() => PlayerRIO.cloudSave.myData[0].StatWins == 5));
		Assert.Equal(five, PlayerPrefs.GetString("Game0"));
		// Slot 2's profile item is refused for its wrong hash, so no wins arrive there.
		Assert.Equal(0, PlayerRIO.cloudSave.myData[2].StatWins);
		// Slot 3's local 7 wins outnumber the profile's 1, so they are uploaded and the profile
		// comes to hold them.
		Assert.True(World.Until(() => Server.Call("RioProfileLoad", "googleId=" + id).Contains("\t7\t0\t0\t")));
	}

	[Fact]
	public void CloudSlotsReplaceLocalDataThatPlayedLessAndAConflictGoesToTheSideWithMoreGames()
	{
		string account = Account();
		Environment.SetEnvironmentVariable("PLAY_GAMES_ACCOUNT", account);
		var other = new Device();
		// Before the game starts, the other device puts 8 wins in cloud slot 0.
		other.Save(0, Packed(8));
		World.Fresh(0, false, account);
		World.Load("GameSelect");
		// The cloud's 8 wins replace what the fresh world holds locally.
		Assert.True(World.Until(() => PlayerRIO.cloudSave.myData[0].StatWins == 8));

		other.Save(0, Packed(12));
		PlayerRIO.me = PlayerRIO.cloudSave.myData[0];
		PlayerRIO.me.StatWins = 9;
		// Local 9 against cloud 12: the cloud copy stays, and Wins reads it back.
		PlayerRIO.cloudSave.SaveState();
		Assert.Equal(12, other.Wins(0));

		other.Save(0, Packed(10));
		PlayerRIO.me.StatWins = 20;
		// Now local 20 against cloud 10: the local copy is written over the slot.
		PlayerRIO.cloudSave.SaveState();
		Assert.Equal(20, other.Wins(0));
	}
}
