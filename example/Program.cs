// The example: does the engine's part for the game's scripts. It registers the scenes, runs frames in real time
// and takes typed commands from standard input, one a line.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;

public static class Program
{
	/// <summary>
	/// Printed once at start-up, again for an unknown command word, and after any line whose words
	/// could not be read.
	/// </summary>
	const string Help = "commands: load SCENE [GAME] | tap NAME [INDEX] [DX DY] | drag NAME INDEX (NAME INDEX | X Y) | key Escape|Menu|Up|Down"
		+ " | type TEXT | pause | wait SECONDS | show | quit";

	public static void Main(string[] args)
	{
		string prefs = "player.prefs", scene = "Lobby", game = null;
		// Minus one means that no game is chosen. Load sets a value from 0 to 3 only when a game
		// is named or numbered, and Screen.Show adds the game to its header only when this is 0 or
		// more.
		LobbyList.gameId = -1;
		var rest = args.ToList();
		// "--prefs FILE" may stand anywhere and is taken out only when a value follows it. The
		// first word left is the scene and the second is the game, so "--prefs a.prefs Ships" uses
		// a.prefs and loads Ships with game id 1.
		int at = rest.IndexOf("--prefs");
		if (at >= 0 && at + 1 < rest.Count) { prefs = rest[at + 1]; rest.RemoveRange(at, 2); }
		if (rest.Count > 0) scene = rest[0];
		if (rest.Count > 1) game = rest[1];
		EngineHost.UsePrefs(prefs);
		Scenes.Register();
		Console.WriteLine(Help);
		// the app always starts at its first scene, which goes on to the menu; then to the scene asked for
		Load("Lobby", null);
		if (scene != "Lobby" || game != null) Load(scene, game);

		var lines = new BlockingCollection<string>();
		// Console.ReadLine blocks, so lines are read on a background thread and queued. The main
		// loop keeps stepping frames while no line waits, and CompleteAdding at the end of input
		// makes IsCompleted true once the queue is drained.
		new Thread(() => { string line; while ((line = Console.ReadLine()) != null) lines.Add(line); lines.CompleteAdding(); }) { IsBackground = true }.Start();
		var clock = Stopwatch.StartNew();
		double last = 0;
		while (true)
		{
			// At most one command is taken per pass, and a frame is stepped after it. Execute
			// returns false only for "quit".
			if (lines.TryTake(out string command))
			{
				if (!Execute(command.Trim())) break;
			}
			else if (lines.IsCompleted) break;
			Frame(clock, ref last);
		}
	}

	static void Frame(Stopwatch clock, ref double last)
	{
		// Sleeps until one FrameTime after the last step, or not at all when behind. With last at
		// 1.0 s, a FrameTime of 0.02 and 1.005 s elapsed, it sleeps 15 ms.
		Thread.Sleep(Math.Max(0, (int)((last + EngineHost.FrameTime - clock.Elapsed.TotalSeconds) * 1000)));
		double now = clock.Elapsed.TotalSeconds;
		// The step is capped at 0.1 s, so after a long gap (last 2.0, now 2.5) the engine still
		// advances only 0.1 s.
		EngineHost.Step((float)Math.Min(0.1, now - last));
		last = now;
	}

	static void Load(string scene, string game)
	{
		// A game given by the caller is used first. Otherwise a scene that is itself a game name
		// picks that game, so "load Reversi" gives id 2.
		string chosen = game ?? (Scenes.GameNames.Contains(scene) ? scene : null);
		if (chosen != null)
		{
			int id = Array.IndexOf(Scenes.GameNames, chosen);
			// A word not in GameNames must parse as a number, and any id outside 0 to 3 is refused
			// before gameId changes. "load Lobby 1" gives id 1, while "load Lobby 7" prints the
			// list of games.
			if (id < 0 && !int.TryParse(chosen, out id) || id < 0 || id > 3) { Console.WriteLine("no game " + chosen + " (" + string.Join(", ", Scenes.GameNames) + ")"); return; }
			LobbyList.gameId = id;
		}
		if (!EngineHost.SceneNames.Contains(scene)) { Console.WriteLine("no scene " + scene + " (" + string.Join(", ", EngineHost.SceneNames) + ")"); return; }
		Application.LoadLevel(scene);
		// Three fixed-length frames run at once, with no real-time waiting.
		for (int i = 0; i < 3; i++) EngineHost.Step(EngineHost.FrameTime);
	}

	static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
	static bool IsNumber(string s) { return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out _); }

	static GameObject Object(string name, string index)
	{
		// The index is parsed as a float and truncated, so "1.7" finds object 1; with no index,
		// object 0 is used.
		GameObject go = EngineHost.Find(name, index == null ? 0 : (int)Number(index));
		if (go == null) Console.WriteLine("nothing called " + name + " " + (index ?? "0") + " is on screen (show lists what is)");
		return go;
	}

	static bool Execute(string line)
	{
		// Splits on spaces and drops empty words, so a blank line does nothing.
		string[] w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) return true;
		try
		{
			switch (w[0].ToLowerInvariant())
			{
				case "quit": return false;
				case "show": Console.Write(Screen.Show()); break;
				case "load": Load(w[1], w.Length > 2 ? w[2] : null); break;
				case "wait":
					var clock = Stopwatch.StartNew();
					double last = 0;
					while (clock.Elapsed.TotalSeconds < Number(w[1])) Frame(clock, ref last);
					break;
				case "tap":
				{
					GameObject go = Object(w[1], w.Length > 2 ? w[2] : null);
					// An offset is used only when both DX and DY are given; with only DX, the tap
					// has no offset.
					var offset = w.Length > 4 ? new Vector3(Number(w[3]), Number(w[4])) : Vector3.zero;
					if (go != null && !EngineHost.Tap(go, offset)) Console.WriteLine(w[1] + " does not answer a tap");
					break;
				}
				case "drag":
				{
					GameObject go = Object(w[1], w[2]);
					if (go == null) break;
					Vector3 to;
					// A numeric fourth word means world coordinates. Otherwise it names the target
					// object, and that object's position is the drop point.
					if (IsNumber(w[3])) to = new Vector3(Number(w[3]), Number(w[4]));
					else { GameObject target = Object(w[3], w.Length > 4 ? w[4] : null); if (target == null) break; to = target.transform.position; }
					if (!EngineHost.Drag(go, to)) Console.WriteLine(w[1] + " cannot be dragged");
					break;
				}
				case "key":
					string key = w[1].ToLowerInvariant();
					// Up and Down are mapped by hand. Other names go through Enum.Parse with case
					// ignored, so "escape" gives KeyCode.Escape.
					EngineHost.Key(key == "up" ? KeyCode.UpArrow : key == "down" ? KeyCode.DownArrow : (KeyCode)Enum.Parse(typeof(KeyCode), w[1], true));
					break;
				case "type":
					// Takes the raw line after the first space, keeping inner spaces, and turns
					// the two-character sequences \t and \n into a tab and a newline.
					EngineHost.Type(line.Substring(line.IndexOf(' ') + 1).Replace("\\t", "\t").Replace("\\n", Environment.NewLine));
					break;
				case "pause": EngineHost.Pause(true); EngineHost.Pause(false); break;
				default: Console.WriteLine(Help); break;
			}
		}
		catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
		{
			Console.WriteLine("could not read '" + line + "': " + Help);
		}
		return true;
	}
}
