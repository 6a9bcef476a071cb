using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A fresh start of the game on the stand-in engine, with the example's scenes.
public static class World
{
	static bool registered;
	public const string Offline = "http://127.0.0.1:9";

	public static void Fresh(int gameId = -1, bool online = false, string account = null, string prefs = null)
	{
		EngineHost.Reset();
		// The registered flag survives EngineHost.Reset, so scenes are registered only once per
		// process.
		if (!registered) { Scenes.Register(); registered = true; }
		string own = Path.Combine(Path.GetTempPath(), "games-tests-" + Environment.ProcessId + ".prefs");
		// With no prefs path given, the per-process file is deleted so the game starts with no
		// saved data; a given path is used with its contents kept.
		if (prefs == null) File.Delete(own);
		EngineHost.UsePrefs(prefs ?? own);
		// Setting online to true reads Server.Address, which starts the server process on first
		// use.
		Environment.SetEnvironmentVariable("http_proxy", online ? Server.Address : Offline);
		Environment.SetEnvironmentVariable("PLAY_GAMES_ACCOUNT", account);
		PlayerRIO.me = new PlayerRIO { Name = "Rebel", Flag = "00", Id = Guid.NewGuid().ToString() };
		PlayerRIO.opponent = null;
		PlayerRIO.cloudSave = new CloudSave();
		// This must come after UsePrefs so the cloud save reads the prefs file chosen above.
		PlayerRIO.cloudSave.LoadDataFromPlayerPerfs();
		LobbyList.gameId = gameId;
		CloudSave.points = null;
		// Private static fields are reset by reflection so the menu's first-time path and the
		// music singleton start over.
		typeof(MenuInit).GetField("firstTime", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
		typeof(GameMusic).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		GameMusic.SoundOn = 1;
		Game.serverUpdates.Clear();
		Game.flushedUpdates.Clear();
		GooglePlayGames.PlayGamesPlatform.Forget();
		Social.Active = new UnityEngine.SocialPlatforms.Local();
	}

	// Loads a scene and lets it start.
	public static void Load(string scene)
	{
		EngineHost.LoadScene(scene);
		EngineHost.Run(0.1f);
	}

	public static T Find<T>() where T : Component { return EngineHost.FindFirst<T>(); }

	public static GameObject Get(string name, int index = 0)
	{
		GameObject go = EngineHost.Find(name, index);
		Assert.True(go != null, "no " + name + " " + index + " on screen");
		return go;
	}

	public static void Tap(string name, int index = 0, float dx = 0, float dy = 0)
	{
		Assert.True(EngineHost.Tap(Get(name, index), new Vector3(dx, dy)), name + " does not answer a tap");
	}

	public static void Run(float seconds) { EngineHost.Run(seconds); }

	// Runs frames, giving the network real time, until the condition holds.
	public static bool Until(Func<bool> condition, float seconds = 15)
	{
		var clock = Stopwatch.StartNew();
		while (!condition())
		{
			// On timeout this returns false instead of throwing, so the caller decides what to
			// assert.
			if (clock.Elapsed.TotalSeconds > seconds) return false;
			EngineHost.Step(EngineHost.FrameTime);
			// A short real sleep between frames gives network work outside the frame loop time to
			// finish.
			Thread.Sleep(3);
		}
		return true;
	}

	// A player's data packed as the game keeps it.
	public static string Packed(string id, string name, int points, int wins = 0)
	{
		var p = new PlayerRIO { Id = id, Name = name, Flag = "00", StatWins = wins };
		// Every history slot gets the same points value.
		for (int i = 0; i < PlayerRIO.HistoryLen; i++) p.History[i] = points;
		return p.Pack();
	}

	public static string Text(string name, int index = 0) { return Get(name, index).GetComponent<TextMesh>().text; }

	// Runs the action with Random.value at 1, the top of Unity's inclusive range.
	public static void RandomAtOne(Action action)
	{
		System.Random before = UnityEngine.Random.generator;
		UnityEngine.Random.generator = new Top();
		try { action(); }
		finally { UnityEngine.Random.generator = before; }
	}

	/// <summary>
	/// Sample returns just below 1, so every draw from this generator sits at the top of its range.
	/// </summary>
	class Top : System.Random { protected override double Sample() { return 1 - 1e-12; } }

	// The path of a project's built program, found from the test's own folder.
	public static string Built(string project, string dll)
	{
		string dir = AppContext.BaseDirectory;
		while (!File.Exists(Path.Combine(dir, "Games.csproj"))) dir = Path.GetDirectoryName(dir);
		return Directory.GetFiles(Path.Combine(dir, project, "bin"), dll, SearchOption.AllDirectories)
			.OrderByDescending(File.GetLastWriteTimeUtc).First();
	}

	public static string Output(Action action)
	{
		TextWriter before = Console.Out;
		var writer = new StringWriter();
		Console.SetOut(writer);
		// The console is restored in finally, so an exception in the action still leaves
		// Console.Out as it was.
		try { action(); }
		finally { Console.SetOut(before); }
		return writer.ToString();
	}
}

// The game server stand-in, started once on a free loopback port.
public static class Server
{
	static string address;
	/// <summary>
	/// UseProxy is false so the tests' own calls ignore the http_proxy variable that Fresh sets.
	/// </summary>
	static readonly HttpClient http = new HttpClient(new HttpClientHandler { UseProxy = false });

	public static string Address
	{
		get
		{
			if (address == null) Start();
			return address;
		}
	}

	static void Start()
	{
		string dll = World.Built(Path.Combine("stubs", "GameService"), "GameService.dll");
		// Port 0 asks the OS for a free port, which is released at once so the server can bind to
		// it.
		var listener = new TcpListener(System.Net.IPAddress.Loopback, 0);
		listener.Start();
		int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		var process = Process.Start(new ProcessStartInfo("dotnet", "\"" + dll + "\" --urls http://127.0.0.1:" + port)
			{ UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
		// its log is read away, so that a full pipe never stops it
		process.OutputDataReceived += (s, e) => { };
		process.ErrorDataReceived += (s, e) => { };
		process.BeginOutputReadLine();
		process.BeginErrorReadLine();
		// The server is killed when the test process exits.
		AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { process.Kill(); } catch (Exception) { } };
		// Polls up to 200 times at 100 ms, about 20 seconds, and sets the address whether or not a
		// connection ever succeeded.
		for (int i = 0; i < 200; i++)
		{
			try { new TcpClient("127.0.0.1", port).Dispose(); break; }
			catch (SocketException) { Thread.Sleep(100); }
		}
		address = "http://127.0.0.1:" + port;
	}

	public static string Call(string op, string query)
	{
		// Result blocks until the reply arrives and surfaces failures as an AggregateException.
		return http.GetStringAsync(Address + "/GameService.svc/rest/" + op + "?" + query).Result;
	}

	public static string Send(string toId, string content)
	{
		// Each message gets a new guid, and the id and content are URL-escaped.
		return Call("RioSendMessage", "toId=" + Uri.EscapeDataString(toId) + "&guid=" + Guid.NewGuid() + "&content=" + Uri.EscapeDataString(content));
	}
}
