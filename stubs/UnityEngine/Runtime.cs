// Stand-in for the Unity engine (UnityEngine): clock, scenes, saved preferences, input, web requests, GUI and log.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	// The engine's clock: the host advances it.
	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
	}

	public static class Application
	{
		/// <summary>
		/// Fixed at false in this stub, while Unity returns true when the game runs inside the
		/// Editor.
		/// </summary>
		public static bool isEditor { get { return false; } }
		public static string loadedLevelName { get; internal set; }

		// Takes effect at the end of the frame.
		public static void LoadLevel(string name) { EngineHost.pendingScene = name; }

		/// <summary>
		/// Only prints the address, while Unity hands it to the system to open.
		/// </summary>
		public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
	}

	// Keys in a text file whose path the host gives, written on every set.
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values = new Dictionary<string, string>();
		static string path;

		internal static void Open(string file)
		{
			path = file;
			values = new Dictionary<string, string>();
			if (file != null && File.Exists(file))
				foreach (string line in File.ReadAllLines(file))
				{
					int tab = line.IndexOf('\t');
					if (tab > 0) values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
				}
		}

		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return values.TryGetValue(key, out string v) ? v : defaultValue; }

		public static int GetInt(string key, int defaultValue)
		{
			return values.TryGetValue(key, out string v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : defaultValue;
		}

		public static void SetInt(string key, int value) { SetString(key, value.ToString(CultureInfo.InvariantCulture)); }

		public static void SetString(string key, string value)
		{
			values[key] = value;
			// Writing the file on every set differs from Unity, whose PlayerPrefs reach disk on
			// Save or when the application quits.
			Save();
		}

		public static void Save()
		{
			if (path != null)
				File.WriteAllLines(path, values.Select(p => Escape(p.Key) + "\t" + Escape(p.Value)));
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

		static string Unescape(string s)
		{
			var sb = new System.Text.StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
				char c = s[++i];
				sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return sb.ToString();
		}
	}

	public enum KeyCode { None, Escape, Menu, UpArrow, DownArrow }

	public static class Input
	{
		internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		public static Vector3 mousePosition { get; internal set; }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
	}

	public static class Random
	{
		internal static System.Random generator = new System.Random();
		/// <summary>
		/// NextDouble stays below 1, so with the default generator this never returns 1.0, while
		/// Unity's Random.value can.
		/// </summary>
		public static float value { get { return (float)generator.NextDouble(); } }
		public static int Range(int min, int max) { return generator.Next(min, max); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
	}

	public class GUIStyle
	{
		public int fontSize;
		public TextAnchor alignment;
		public GUIStyle() { }
		public GUIStyle(GUIStyle other) { fontSize = other.fontSize; alignment = other.alignment; }
	}

	public class GUISkin
	{
		public GUIStyle textField = new GUIStyle();
	}

	public static class GUI
	{
		public static GUISkin skin = new GUISkin();
		internal static string typed;

		// Returns the text the host typed into the field, else the text given.
		public static string TextField(Rect position, string text, int maxLength, GUIStyle style)
		{
			// Position and style are ignored and nothing is drawn, unlike Unity's GUI.TextField.
			if (typed == null) return text;
			string result = typed.Length > maxLength ? typed.Substring(0, maxLength) : typed;
			typed = null;
			return result;
		}
	}

	public class YieldInstruction { }

	public class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class WaitForEndOfFrame : YieldInstruction { }

	// A real HTTP GET; the standard http_proxy setting points the scripts' hosts at this machine.
	public class WWW
	{
		static readonly Dictionary<string, HttpClient> clients = new Dictionary<string, HttpClient>();
		volatile bool done;

		public string text { get; private set; } = "";
		public string error { get; private set; }
		public bool isDone { get { return done; } }

		public WWW(string url) { Fetch(url); }

		async void Fetch(string url)
		{
			try
			{
				HttpResponseMessage response = await Client().GetAsync(url);
				text = await response.Content.ReadAsStringAsync();
				if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception e)
			{
				error = e.GetBaseException().Message;
			}
			done = true;
		}

		static HttpClient Client()
		{
			string proxy = Environment.GetEnvironmentVariable("http_proxy") ?? "";
			lock (clients)
			{
				if (!clients.TryGetValue(proxy, out HttpClient client))
				{
					var handler = new HttpClientHandler { UseProxy = proxy != "", Proxy = proxy != "" ? new WebProxy(proxy) : null };
					clients[proxy] = client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(15) };
				}
				return client;
			}
		}

		public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
	}
}
