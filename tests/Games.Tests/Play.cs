using System;
using System.Linq;
using UnityEngine;
using Xunit;

// Starting a game scene as the lobby does: the opponent chosen, then the game's scene loaded.
public static class Play
{
	public static T Start<T>(string scene, int gameId, PlayerRIO opponent = null, bool online = false, string account = null) where T : Game
	{
		World.Fresh(gameId, online, account);
		PlayerRIO.opponent = opponent;
		World.Load(scene);
		return World.Find<T>();
	}

	// An online opponent; with me as "z…" and even points in all, I am Picus, the white side.
	public static PlayerRIO Bob(bool meWhite = true)
	{
		return PlayerRIO.Unpack(World.Packed("b-" + Guid.NewGuid(), "Bob", meWhite ? 300 : 301));
	}

	public static T Online<T>(string scene, int gameId, PlayerRIO bob) where T : Game
	{
		World.Fresh(gameId, true);
		PlayerRIO.me.Id = "z-" + Guid.NewGuid();
		PlayerRIO.opponent = bob;
		World.Load(scene);
		return World.Find<T>();
	}

	public static bool Received(string id, string content, float seconds = 5)
	{
		string all = "";
		return World.Until(() => (all += Server.Call("RioGetUpdates", "myId=" + id)).Contains(content), seconds);
	}

	public static void Tap(Component c) { Assert.True(EngineHost.Tap(c.gameObject, Vector3.zero)); }
}
