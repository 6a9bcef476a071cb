// Stand-in for the Google Play Games plugin's clients: the editor's DummyClient (every call fails) and the
// device's AndroidClient, which signs in the account named by the setting PLAY_GAMES_ACCOUNT.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GooglePlayGames.OurUtils;

namespace GooglePlayGames.BasicApi
{
	public interface OnStateLoadedListener
	{
		void OnStateLoaded(bool success, int slot, byte[] data);
		byte[] OnStateConflict(int slot, byte[] localData, byte[] serverData);
		void OnStateSaved(bool success, int slot);
	}

	public interface IPlayGamesClient
	{
		void Authenticate(Action<bool> callback, bool silent);
		bool IsAuthenticated();
		void SignOut();
		string GetUserId();
		string GetUserDisplayName();
		void UpdateState(int slot, byte[] data, OnStateLoadedListener listener);
		void LoadState(int slot, OnStateLoadedListener listener);
		void SubmitScore(string leaderboardId, long score, Action<bool> callback);
		void UnlockAchievement(string achievementId, Action<bool> callback);
		void LoadAchievements(Action<Achievement[]> callback);
		void ShowAchievementsUI();
	}

	public class DummyClient : IPlayGamesClient
	{
		public void Authenticate(Action<bool> callback, bool silent) { Logger.d("DummyClient.Authenticate"); callback(false); }
		public bool IsAuthenticated() { return false; }
		public void SignOut() { }
		public string GetUserId() { return "DummyID"; }
		public string GetUserDisplayName() { return "Player"; }
		public void UpdateState(int slot, byte[] data, OnStateLoadedListener listener) { listener.OnStateSaved(false, slot); }
		public void LoadState(int slot, OnStateLoadedListener listener) { listener.OnStateLoaded(false, slot, null); }
		public void SubmitScore(string leaderboardId, long score, Action<bool> callback) { callback(false); }
		public void UnlockAchievement(string achievementId, Action<bool> callback) { callback(false); }
		public void LoadAchievements(Action<Achievement[]> callback) { callback(new Achievement[0]); }
		public void ShowAchievementsUI() { Logger.d("DummyClient.ShowAchievementsUI"); }
	}
}

namespace GooglePlayGames.Android
{
	using GooglePlayGames.BasicApi;

	public class AndroidClient : IPlayGamesClient
	{
		string account;
		readonly Dictionary<int, int> versionsSeen = new Dictionary<int, int>();
		readonly Dictionary<string, long> scores = new Dictionary<string, long>();
		// The game's achievements, as the Play Console defines them.
		static readonly string[] Defined = { "ACHIEVEMENT_ID_PLACEHOLDER_1", "ACHIEVEMENT_ID_PLACEHOLDER_2",
			"ACHIEVEMENT_ID_PLACEHOLDER_3", "ACHIEVEMENT_ID_PLACEHOLDER_4", "ACHIEVEMENT_ID_PLACEHOLDER_5" };

		public void Authenticate(Action<bool> callback, bool silent)
		{
			string setting = Environment.GetEnvironmentVariable("PLAY_GAMES_ACCOUNT");
			account = string.IsNullOrWhiteSpace(setting) ? null : setting.Trim();
			Logger.d(account == null ? "sign-in failed: no account on this device" : "signed in as " + account);
			callback(account != null);
		}

		public bool IsAuthenticated() { return account != null; }
		public void SignOut() { Logger.d("signed out"); account = null; }
		/// <summary>
		/// The ID is "g" plus a 32-bit hash of the account string, so it is the same on every run
		/// for one account; the plugin's Android client returns the ID Google Play Games assigns.
		/// </summary>
		public string GetUserId() { return account == null ? "" : "g" + (uint)Stable(account); }
		public string GetUserDisplayName() { return account == null ? "" : account.Split('@')[0]; }

		public void LoadState(int slot, OnStateLoadedListener listener)
		{
			if (account == null) { listener.OnStateLoaded(false, slot, null); return; }
			Dictionary<int, (int version, byte[] data)> cloud = ReadCloud();
			if (!cloud.TryGetValue(slot, out var saved)) { listener.OnStateLoaded(false, slot, null); return; }
			versionsSeen[slot] = saved.version;
			listener.OnStateLoaded(true, slot, saved.data);
		}

		// A slot that changed since this process last read or wrote it is a conflict: the listener's answer is kept.
		public void UpdateState(int slot, byte[] data, OnStateLoadedListener listener)
		{
			if (account == null) { listener.OnStateSaved(false, slot); return; }
			Dictionary<int, (int version, byte[] data)> cloud = ReadCloud();
			int version = 0;
			if (cloud.TryGetValue(slot, out var saved))
			{
				version = saved.version;
				if (!versionsSeen.TryGetValue(slot, out int seen) || seen != saved.version)
					data = listener.OnStateConflict(slot, data, saved.data);
			}
			cloud[slot] = (version + 1, data);
			versionsSeen[slot] = version + 1;
			// Saved slots go to a text file in the temp folder, one line per slot with slot,
			// version and Base64 data, unlike the plugin, which saves through Google Play
			// services.
			File.WriteAllLines(CloudFile(), cloud.Select(p => p.Key + " " + p.Value.version + " " + Convert.ToBase64String(p.Value.data)));
			listener.OnStateSaved(true, slot);
		}

		public void SubmitScore(string leaderboardId, long score, Action<bool> callback)
		{
			// Scores stay only in this object's dictionary and are gone with it; the plugin posts
			// them to the leaderboard service.
			if (account != null) { scores[leaderboardId] = score; Logger.d("score " + score + " on " + leaderboardId); }
			callback(account != null);
		}

		public void UnlockAchievement(string achievementId, Action<bool> callback)
		{
			if (account != null && !Unlocked().Contains(achievementId))
			{
				File.AppendAllLines(AccountFile("achievements"), new[] { achievementId });
				Logger.d("achievement unlocked: " + achievementId);
			}
			callback(account != null);
		}

		public void LoadAchievements(Action<Achievement[]> callback)
		{
			callback(account == null ? new Achievement[0] : Achievements());
		}

		public void ShowAchievementsUI()
		{
			if (account == null) { Logger.d("achievements: not signed in"); return; }
			Logger.d("achievements of " + account + ":");
			foreach (Achievement a in Achievements()) Logger.d("  " + a);
		}

		// Every achievement the game defines, unlocked or not, for the signed-in account.
		Achievement[] Achievements()
		{
			string[] unlocked = Unlocked();
			return Defined.Select(id => new Achievement { Id = id, IsUnlocked = unlocked.Contains(id), IsRevealed = true }).ToArray();
		}

		string[] Unlocked() { return File.Exists(AccountFile("achievements")) ? File.ReadAllLines(AccountFile("achievements")) : new string[0]; }

		string CloudFile() { return AccountFile("cloud"); }

		string AccountFile(string kind) { return Path.Combine(Path.GetTempPath(), "playgames-" + kind + "-" + (uint)Stable(account) + ".txt"); }

		Dictionary<int, (int, byte[])> ReadCloud()
		{
			var cloud = new Dictionary<int, (int, byte[])>();
			if (File.Exists(CloudFile()))
				foreach (string[] f in File.ReadAllLines(CloudFile()).Select(l => l.Split(' ')).Where(f => f.Length == 3))
					cloud[int.Parse(f[0])] = (int.Parse(f[1]), Convert.FromBase64String(f[2]));
			return cloud;
		}

		static int Stable(string s)
		{
			int h = 17;
			foreach (char c in s) h = h * 31 + c;
			return h;
		}
	}
}
