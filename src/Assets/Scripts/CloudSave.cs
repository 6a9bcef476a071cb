/*
 * Keeps four per-game player records in step across PlayerPrefs, a web score service and Google
 * Play Games cloud state slots. Saving copies the current player into the slot for
 * LobbyList.gameId, stores it locally and posts the score. When signed in, it also writes the
 * cloud slot, reports the leaderboard score and uploads the profile. Loading reads PlayerPrefs
 * first, then the web profile, then each cloud slot through OnStateLoaded callbacks. Each pair of
 * sources is reconciled by StatsTotal: the higher record wins and the lower side is overwritten.
 * Slot 100 holds the player name rather than a game record.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System;
using System.Globalization;
using System.Text;

public class CloudSave: GooglePlayGames.BasicApi.OnStateLoadedListener {
	/// <summary>
	/// One label per game id; when the array is null, display updates are skipped.
	/// </summary>
	public static TextMesh[] points;

	private WWW wwwSave;
	/// <summary>
	/// One record per game id 0-3. Entries start null, so LoadDataFromPlayerPerfs must run before
	/// LoadDataFromCloud or OnStateLoaded compare against them.
	/// </summary>
	public PlayerRIO[] myData = new PlayerRIO[4];
	/// <summary>
	/// One pending profile upload per game id; a new upload for the same id replaces the previous
	/// reference.
	/// </summary>
	private WWW[] www = new WWW[4];
	/// <summary>
	/// Indexed by game id in the same order as myData.
	/// </summary>
	public static string[] leaderboardCodes = new string[4] {
		"LEADERBOARD_ID_0",
		"LEADERBOARD_ID_1",
		"LEADERBOARD_ID_2",
		"LEADERBOARD_ID_3"
	};

	public void SaveName() {
		PlayerPrefs.SetString ("UserName", PlayerRIO.me.Name);
		PlayerPrefs.SetString ("UserId", PlayerRIO.me.Id);
		if (Social.localUser.authenticated) {
			// Slot 100 lies outside game slots 0-3 and is reserved for the name, stored as UTF-16
			// bytes to match the decoding in OnStateLoaded.
			GooglePlayGames.PlayGamesPlatform.Instance.UpdateState (100, Encoding.Unicode.GetBytes (PlayerRIO.me.Name), this);
		}
	}

	public void SaveState() {
		// The current player is copied in first so that the packed string, the "Game{id}" key and
		// the cloud copy all agree.
		myData [LobbyList.gameId] = PlayerRIO.me;
		string passObj = myData [LobbyList.gameId].Pack ();
		PlayerPrefs.SetString ("Game" +LobbyList.gameId.ToString (CultureInfo.InvariantCulture.NumberFormat), passObj);

		wwwSave = new WWW("http://scores.example/GameService.svc/rest/RioUpdateScore?guid="+WWW.EscapeURL(PlayerRIO.me.Id)+"&name="+WWW.EscapeURL(PlayerRIO.me.Name)+"&country=00&score="+PlayerRIO.me.Points.ToString(CultureInfo.InvariantCulture.NumberFormat)+"&gameId="+ LobbyList.gameId.ToString(CultureInfo.InvariantCulture.NumberFormat)+"&hash="+LeaderboardMain.Hash(PlayerRIO.me.Id,PlayerRIO.me.Points).ToString(CultureInfo.InvariantCulture.NumberFormat));

		if (Social.localUser.authenticated) {
			GooglePlayGames.PlayGamesPlatform.Instance.UpdateState (LobbyList.gameId, Encoding.Unicode.GetBytes (passObj), this);
			GooglePlayGames.PlayGamesPlatform.Instance.ReportScore (myData[LobbyList.gameId].Points, leaderboardCodes[LobbyList.gameId], null);
			// The hash is taken over the packed string with 0 as the second argument, the same
			// form LoadDataFromCloud checks on download.
			RioProfileSave (GooglePlayGames.PlayGamesPlatform.Instance.localUser.id, LobbyList.gameId, passObj, LeaderboardMain.Hash (passObj, 0));
		}
	}

	void RioProfileSave(string googleId, int gameId, string content, int hash) {
		www[gameId] = new WWW("http://scores.example/GameService.svc/rest/RioProfileSave?googleId="+WWW.EscapeURL(googleId)+"&gameId="+gameId.ToString(CultureInfo.InvariantCulture.NumberFormat)+"&content="+WWW.EscapeURL(content)+"&hash="+hash.ToString(CultureInfo.InvariantCulture.NumberFormat));
	}

	public void OnStateSaved(bool success, int slot) {}

	public void LoadName() {
		PlayerRIO.me.Name = PlayerPrefs.GetString ("UserName", "Rebel");
		// The fresh GUID is only a default; SaveName is what persists it.
		PlayerRIO.me.Id = PlayerPrefs.GetString ("UserId", Guid.NewGuid ().ToString ());
		if (Social.localUser.authenticated) {
			GooglePlayGames.PlayGamesPlatform.Instance.LoadState (100, this);
		}
	}

	public void LoadDataFromPlayerPerfs() {
		for (int i = 0; i < 4; i++) {
			// Reads keys "Game0" to "Game3", then overwrites each record's Name and Id with the
			// current player's.
			myData [i] = PlayerRIO.Unpack (PlayerPrefs.GetString ("Game" + i.ToString (CultureInfo.InvariantCulture.NumberFormat)));
			myData [i].Name = PlayerRIO.me.Name;
			myData [i].Id = PlayerRIO.me.Id;
			if (points != null) {
				if (myData [i].Points > 0) {
					points [i].text = myData [i].Points.ToString () + "★";
					// Blends two thirds record colour with one third black; white (1,1,1,1)
					// becomes (2/3,2/3,2/3,1).
					points [i].color = (2 * myData [i].Color + Color.black)/3;
				} else {
					points[i].text = string.Empty;
				}
			}
		}
	}

	public IEnumerator LoadDataFromCloud() {
		WWW wwwLoad = new WWW ("http://scores.example/GameService.svc/rest/RioProfileLoad?googleId="+WWW.EscapeURL(GooglePlayGames.PlayGamesPlatform.Instance.localUser.id));
		yield return wwwLoad;
		if (string.IsNullOrEmpty (wwwLoad.error)) {
			List<string> serialized = new List<string> ();
			XmlDocument doc = new XmlDocument ();
			doc.LoadXml (wwwLoad.text);
			// Collects, in order, the text of each child of the document's first node; the last
			// entry holds the hashes.
			foreach (XmlNode node in doc.FirstChild.ChildNodes) {
				serialized.Add (node.InnerText);
			}
			if (serialized != null && serialized.Count > 1) {
				// Drops the first character and splits on ';'. For example, ";11;22" gives "11"
				// and "22", one hash per earlier entry.
				string[] hashes = serialized [serialized.Count - 1].Remove (0, 1).Split (';');
				for (int i = 0; i < serialized.Count - 1; i++) {
					int hash = 0;
					bool parse = Int32.TryParse (hashes [i], out hash);
					// An entry whose hash fails to parse or match is skipped and the local record
					// stays.
					if (parse && hash == LeaderboardMain.Hash (serialized [i], 0)) {
						PlayerRIO azureLoaded = PlayerRIO.Unpack (serialized [i]);
						azureLoaded.Name = PlayerRIO.me.Name;
						azureLoaded.Id = PlayerRIO.me.Id;
						// Equal totals change nothing. A higher server total replaces the local
						// record and PlayerPrefs; a higher local total is uploaded back.
						if (azureLoaded.StatsTotal != myData [i].StatsTotal) {
							if (azureLoaded.StatsTotal > myData [i].StatsTotal) {
								myData [i] = azureLoaded;
								PlayerPrefs.SetString ("Game" + i.ToString (CultureInfo.InvariantCulture.NumberFormat), serialized [i]);
							} else {
								string data = myData [i].Pack ();
								RioProfileSave (GooglePlayGames.PlayGamesPlatform.Instance.localUser.id, i, data, LeaderboardMain.Hash (data, 0));
							}
						}
					}
				}
			} else {
				// With zero or one entries there is no usable profile, so every local record is
				// uploaded.
				for (int i = 0; i < myData.Length; i++) {
					string data = myData [i].Pack ();
					RioProfileSave (GooglePlayGames.PlayGamesPlatform.Instance.localUser.id, i, data, LeaderboardMain.Hash (data, 0));
				}
			}
		}

		// Cloud slots are requested even if the web request failed; each result arrives in
		// OnStateLoaded.
		if (Social.localUser.authenticated) {
			for(int i = 0; i < 4; i++)
				GooglePlayGames.PlayGamesPlatform.Instance.LoadState (i, this);
		}
	}

	public void OnStateLoaded(bool success, int slot, byte[] data) {
		if (success) {
			if (slot == 100) {
				PlayerRIO.me.Name = Encoding.Unicode.GetString (data);
			} else {
				string passObj = Encoding.Unicode.GetString (data);
				PlayerRIO cloudLoaded = PlayerRIO.Unpack (passObj);
				cloudLoaded.Name = PlayerRIO.me.Name;
				cloudLoaded.Id = PlayerRIO.me.Id;

				if (cloudLoaded.StatsTotal != myData [slot].StatsTotal) {
					if (cloudLoaded.StatsTotal > myData [slot].StatsTotal) {
						myData [slot] = cloudLoaded;
						PlayerPrefs.SetString ("Game" + slot.ToString (CultureInfo.InvariantCulture.NumberFormat), passObj);
						// An upload exception is dropped so the label update below still runs.
						try {
							string data2 = myData [slot].Pack ();
							RioProfileSave (GooglePlayGames.PlayGamesPlatform.Instance.localUser.id, slot, data2, LeaderboardMain.Hash (data2, 0));
						} catch (Exception) {
						}
					} else {
						// The local record is higher, so it is pushed back to the cloud slot and
						// the leaderboard.
						GooglePlayGames.PlayGamesPlatform.Instance.UpdateState (slot, Encoding.Unicode.GetBytes (myData [slot].Pack ()), this);
						GooglePlayGames.PlayGamesPlatform.Instance.ReportScore (myData[slot].Points, leaderboardCodes[slot], null);
					}
				}
				if (points != null) {
					if (myData [slot].Points > 0) {
						points [slot].text = myData [slot].Points.ToString () + "★";
						points [slot].color = (2 * myData [slot].Color + Color.black)/3;
					} else {
						points[slot].text = string.Empty;
					}
				}
			}
		} else {
			if (slot == 100) {
				// A failed name load falls back to the stored name or "Rebel".
				PlayerRIO.me.Name = PlayerPrefs.GetString ("UserName", "Rebel");
			}
		}
	}

	/// <summary>
	/// Keeps whichever copy unpacks to the higher StatsTotal; ties keep the server copy.
	/// </summary>
	public byte[] OnStateConflict (int slot, byte[] local, byte[] server) {
		PlayerRIO localLoaded = PlayerRIO.Unpack (Encoding.Unicode.GetString(local));
		PlayerRIO cloudLoaded = PlayerRIO.Unpack (Encoding.Unicode.GetString(server));

		if (localLoaded.StatsTotal > cloudLoaded.StatsTotal) {
			return local;
		}
		return server;
	}
}
