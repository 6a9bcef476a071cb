// Stand-in for the Google Play Games plugin (GooglePlayGames.PlayGamesPlatform): hands every call on to the client
// that the plugin's own PlayGamesClientFactory chooses.
using System;
using System.Linq;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform
	{
		static PlayGamesPlatform instance;
		readonly IPlayGamesClient client;
		readonly PlayGamesLocalUser user;

		PlayGamesPlatform(IPlayGamesClient client)
		{
			this.client = client;
			user = new PlayGamesLocalUser(this);
		}

		public static PlayGamesPlatform Instance
		{
			get { return instance ?? (instance = new PlayGamesPlatform(PlayGamesClientFactory.GetPlatformPlayGamesClient())); }
		}

		// Makes the platform the one behind UnityEngine.Social.
		public static PlayGamesPlatform Activate()
		{
			OurUtils.Logger.d("Activating PlayGamesPlatform " + PluginVersion.VersionString);
			Social.Active = Instance;
			return Instance;
		}

		internal static void Forget() { instance = null; }

		internal IPlayGamesClient Client { get { return client; } }
		public ILocalUser localUser { get { return user; } }
		public void Authenticate(Action<bool> callback, bool silent) { client.Authenticate(callback, silent); }
		public void SignOut() { client.SignOut(); }
		public void UpdateState(int slot, byte[] data, OnStateLoadedListener listener) { client.UpdateState(slot, data, listener); }
		public void LoadState(int slot, OnStateLoadedListener listener) { client.LoadState(slot, listener); }
		public void ReportScore(long score, string board, Action<bool> callback) { client.SubmitScore(board, score, callback ?? (ok => { })); }

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (progress >= 100) client.UnlockAchievement(achievementID, callback);
			else callback(false);
		}

		public void LoadAchievements(Action<IAchievement[]> callback)
		{
			client.LoadAchievements(list => callback(list.Select(a => (IAchievement)new PlayGamesAchievement(a)).ToArray()));
		}

		public void ShowAchievementsUI() { client.ShowAchievementsUI(); }
	}

	public class PlayGamesLocalUser : ILocalUser
	{
		readonly PlayGamesPlatform platform;
		internal PlayGamesLocalUser(PlayGamesPlatform platform) { this.platform = platform; }
		public string id { get { return platform.Client.GetUserId(); } }
		public string userName { get { return platform.Client.GetUserDisplayName(); } }
		public bool authenticated { get { return platform.Client.IsAuthenticated(); } }
		public void Authenticate(Action<bool> callback) { platform.Authenticate(callback, false); }
	}

	public class PlayGamesAchievement : IAchievement
	{
		readonly Achievement achievement;
		internal PlayGamesAchievement(Achievement achievement) { this.achievement = achievement; }
		public string id { get { return achievement.Id; } }
		public bool completed { get { return achievement.IsUnlocked; } }
	}
}

namespace GooglePlayGames.OurUtils
{
	// What the Play Games stand-ins log with.
	public static class Logger
	{
		/// <summary>
		/// Logs every message, while the plugin's own Logger.d writes only when its debug logging
		/// is turned on.
		/// </summary>
		public static void d(string message) { Debug.Log("[Play Games] " + message); }
	}
}
