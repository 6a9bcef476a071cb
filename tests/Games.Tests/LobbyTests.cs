/*
 * Drives the Lobby scene: who is listed and in what order, selecting a row, scrolling, invites
 * sent and received, players leaving, and the buttons and keys that leave the scene. Enter puts
 * another player into a server room the way the game's client would, and the lobby then learns of
 * that player from the server. Server.Send delivers a message as if from another player, and
 * Play.Received checks what reached one. Lobby() starts a fresh world with no server unless asked,
 * so only the computer players and the local player are listed.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class LobbyTests
{
	// Another player, entering the room as the game's own client would.
	public static string Enter(string room, string name, int points)
	{
		// A Guid after the name keeps ids unique across tests that share the server's rooms.
		string id = name + "-" + Guid.NewGuid();
		// The id and the packed data are URL-escaped because they go into the query string.
		Server.Call("RioEnterRoom", "room=" + room + "&myId=" + Uri.EscapeDataString(id) + "&myData=" + Uri.EscapeDataString(World.Packed(id, name, points)));
		return id;
	}

	static LobbyList Lobby(int gameId, bool online = false)
	{
		World.Fresh(gameId, online);
		World.Load("Lobby");
		return World.Find<LobbyList>();
	}

	/// <summary>
	/// Null while the player has no row, which the tests use to wait for arrival and departure.
	/// </summary>
	static PlayerRow Row(LobbyList lobby, string id) { return lobby.playerList.FirstOrDefault(r => r.User.Id == id); }
	static PlayerRow Named(LobbyList lobby, string name) { return lobby.playerList.First(r => r.User.Name == name); }
	/// <summary>
	/// Child 0 of a row is its invite icon; Tap reports whether anything was hit.
	/// </summary>
	static void TapInviteIcon(PlayerRow row) { Assert.True(EngineHost.Tap(row.transform.GetChild(0).gameObject, Vector3.zero)); }

	[Fact]
	public void EnteringListsMeAndTheComputerSortedByPointsThenThePlayersInTheRoom()
	{
		World.Fresh(0, true);
		string bob = Enter("RioTicTacToe", "Bob", 500);
		World.Load("Lobby");
		LobbyList lobby = World.Find<LobbyList>();
		Assert.True(World.Until(() => Row(lobby, bob) != null));
		string carol = Enter("RioTicTacToe", "Carol", 50);
		Assert.True(World.Until(() => Row(lobby, carol) != null));
		var points = lobby.playerList.Select(r => r.User.Points).ToList();
		// Bob's 500 and Carol's 50 points fall between the computer players, and the whole list
		// runs from most to fewest points.
		Assert.Equal(points.OrderByDescending(p => p), points);
		Assert.Equal(new[] { "HAL 9000", "Bob", "T-850", "Carol", "Bender", "Rebel" },
			lobby.playerList.Select(r => r.User.Name).Where(n => n == "HAL 9000" || n == "Bob" || n == "T-850" || n == "Carol" || n == "Bender" || n == "Rebel"));
		Assert.False(lobby.Offline.activeSelf);
	}

	[Theory]
	[InlineData(1, new[] { "T-850", "Bender" })]
	[InlineData(3, new[] { "Bender" })]
	public void EachGameOffersItsComputerPlayersAndShowsOfflineWithoutTheServer(int gameId, string[] computer)
	{
		LobbyList lobby = Lobby(gameId);
		Assert.Equal(computer, lobby.playerList.Where(r => r.User.IsAI).Select(r => r.User.Name));
		Assert.True(World.Until(() => lobby.Offline.activeSelf));
	}

	[Fact]
	public void SelectingARowShowsBothPlayersStatsAndTheStakesAndArrowKeysMoveTheSelection()
	{
		LobbyList lobby = Lobby(0);
		Assert.True(lobby.Tutorial1.activeSelf);
		Assert.True(EngineHost.Tap(Named(lobby, "Bender").gameObject, Vector3.zero));
		Assert.Equal("Bender", lobby.statsOpponent.transform.GetChild(0).GetComponent<TextMesh>().text);
		// Selecting Bender shows his 10★ beside my row, Rebel, with a stake of 20★ to win and none
		// to lose.
		Assert.Equal("10★", lobby.statsOpponent.transform.GetChild(1).GetComponent<TextMesh>().text);
		Assert.Equal("Rebel", lobby.statsMine.transform.GetChild(0).GetComponent<TextMesh>().text);
		Assert.True(lobby.bottle.activeSelf);
		Assert.Equal("+20★", World.Text("StakeWin"));
		Assert.Equal(" -0★", World.Text("StakeLoss"));
		Assert.True(lobby.Tutorial2.activeSelf);
		// Up moves from Bender to the row above, T-850, and the stats follow.
		EngineHost.Key(KeyCode.UpArrow);
		Assert.Equal("T-850", lobby.RowSelected.User.Name);
		Assert.Equal("100★", lobby.statsOpponent.transform.GetChild(1).GetComponent<TextMesh>().text);
		EngineHost.Key(KeyCode.DownArrow);
		// Two steps down pass Bender and stop on my own row, where the opponent's stats shrink
		// away.
		EngineHost.Key(KeyCode.DownArrow);
		Assert.Equal("Rebel", lobby.RowSelected.User.Name);
		Assert.Equal("Shrink", lobby.statsOpponentContainer.GetComponent<Animator>().state);
	}

	[Fact]
	public void DraggingALongListStaysWithinBoundsAndArrowsKeepTheSelectionInView()
	{
		LobbyList lobby = Lobby(3);
		// Twenty random players make the list long enough to scroll.
		for (int i = 0; i < 20; i++) lobby.PlayerAdd(DevToolbox.RandomPlayer());
		World.Run(1);
		Assert.True(EngineHost.Drag(lobby.playerList[5].gameObject, new Vector3(0, 100)));
		World.Run(1);
		// Dragging 100 up stops the list at y = 6, and dragging 100 down stops it at y = -6.
		Assert.Equal(6f, lobby.transform.position.y, 2);
		Assert.True(EngineHost.Drag(lobby.playerList[5].gameObject, new Vector3(0, -100)));
		World.Run(1);
		Assert.Equal(-6f, lobby.transform.position.y, 2);
		Assert.True(EngineHost.Tap(lobby.playerList[0].gameObject, Vector3.zero));
		// Game 3 lists Bender, me and 20 more, 22 rows in all, so 25 steps from the first go past
		// the end; the selection stays on the last row, in view.
		for (int i = 0; i < 25; i++) EngineHost.Key(KeyCode.DownArrow);
		World.Run(1);
		Assert.Same(lobby.playerList.Last(), lobby.RowSelected);
		Assert.True(lobby.IsInView(lobby.RowSelected.transform.position));
	}

	[Fact]
	public void TheInviteIconOfAComputerRowOrTheBottleStartsTheGameAgainstIt()
	{
		LobbyList lobby = Lobby(0);
		// A computer row's invite icon starts the game at once, with that computer as the
		// opponent.
		TapInviteIcon(Named(lobby, "Bender"));
		Assert.Equal("TicTacToe", Application.loadedLevelName);
		Assert.True(PlayerRIO.opponent.IsAI);
		Assert.Equal("Bender", PlayerRIO.opponent.Name);

		lobby = Lobby(2);
		Assert.True(EngineHost.Tap(Named(lobby, "HAL 9000").gameObject, Vector3.zero));
		// After HAL 9000 is selected, the bottle starts Reversi against the Hard computer.
		World.Tap("Bottle");
		Assert.Equal("Reversi", Application.loadedLevelName);
		Assert.Equal(PlayerRIO.AiDifficultyLevel.Hard, PlayerRIO.opponent.AIDifficulty);
	}

	[Fact]
	public void AnInviteAcceptedStartsTheGameForBoth()
	{
		World.Fresh(2, true);
		World.Load("Lobby");
		LobbyList lobby = World.Find<LobbyList>();
		string bob = Enter("RioReversi", "Bob", 300);
		Assert.True(World.Until(() => Row(lobby, bob) != null));
		// Bob's invite makes a card and sets his row to Inviting.
		Server.Send(PlayerRIO.me.Id, "INVITE:" + bob);
		Assert.True(World.Until(() => lobby.invites.inviteList.Count == 1));
		Assert.Equal(PlayerRow.PlayerStatus.Inviting, Row(lobby, bob).Status);
		// Tapping the card at (2, 0) accepts: the game loads, and Bob is sent ACTION with my id.
		World.Tap("InviteCard", 0, 2, 0);
		Assert.True(World.Until(() => Application.loadedLevelName == "Reversi"));
		Assert.Equal(bob, PlayerRIO.opponent.Id);
		Assert.True(Play.Received(bob, "ACTION:" + PlayerRIO.me.Id));
	}

	[Fact]
	public void InvitingSendsInviteDeletingACardRemovesItAndAPlayerLeavingLosesRowAndInvites()
	{
		World.Fresh(3, true);
		World.Load("Lobby");
		LobbyList lobby = World.Find<LobbyList>();
		string bob = Enter("RioHex", "Bob", 300), dan = Enter("RioHex", "Dan", 30);
		Assert.True(World.Until(() => Row(lobby, bob) != null && Row(lobby, dan) != null));
		Server.Send(PlayerRIO.me.Id, "INVITE:" + bob);
		Assert.True(World.Until(() => lobby.invites.inviteList.Count == 1));
		// Tapping the card at (-2.2, -0.6) deletes it, and Bob's row goes back to Default.
		World.Tap("InviteCard", 0, -2.2f, -0.6f);
		World.Run(0.5f);
		Assert.Empty(lobby.invites.inviteList);
		Assert.Equal(PlayerRow.PlayerStatus.Default, Row(lobby, bob).Status);

		// Inviting Bob marks his row Invited and sends him INVITE with my id.
		TapInviteIcon(Row(lobby, bob));
		Assert.Equal(PlayerRow.PlayerStatus.Invited, Row(lobby, bob).Status);
		Assert.True(Play.Received(bob, "INVITE:" + PlayerRIO.me.Id));

		Server.Send(PlayerRIO.me.Id, "INVITE:" + dan);
		Assert.True(World.Until(() => lobby.invites.inviteSet.Contains(dan)));
		// When Dan leaves the room, his row, his invite card and his entry in playerDictionary are
		// removed.
		Server.Call("RioExitRoom", "room=RioHex&myId=" + dan);
		Assert.True(World.Until(() => Row(lobby, dan) == null));
		Assert.Empty(lobby.invites.inviteList);
		Assert.False(lobby.playerDictionary.ContainsKey(dan));
		// an accept of Dan's invite that comes back refused after he left
		Coroutine accept = lobby.StartCoroutine(lobby.AcceptInvite(dan));
		Assert.True(World.Until(() => accept.done));
		// The refused accept must finish without logging errors.
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void PlayOfflineBackEscapeAndTheMenuKeyLeadOn()
	{
		Lobby(0);
		// PlayOffline loads TicTacToe with no opponent set.
		World.Tap("PlayOffline");
		Assert.Equal("TicTacToe", Application.loadedLevelName);
		Assert.Null(PlayerRIO.opponent);

		Lobby(1);
		// Game 1 has no PlayOffline button, and Menu opens the Leaderboard.
		Assert.Null(EngineHost.Find("PlayOffline", 0));
		EngineHost.Key(KeyCode.Menu);
		Assert.Equal("Leaderboard", Application.loadedLevelName);

		World.Fresh(3, true);
		string bob = Enter("RioHex", "Bob", 1);
		World.Load("Lobby");
		Assert.True(Play.Received(bob, "ENTER:" + PlayerRIO.me.Id));
		EngineHost.Key(KeyCode.Escape);
		Assert.Equal("GameSelect", Application.loadedLevelName);
		Assert.True(Play.Received(bob, "EXIT:" + PlayerRIO.me.Id));
		Lobby(2);
		World.Tap("Back");
		Assert.Equal("GameSelect", Application.loadedLevelName);
	}

	[Fact]
	public void DevToolboxAddsAndRemovesARandomPlayerAndMakesARandomInvite()
	{
		LobbyList lobby = Lobby(0);
		// DevAdd adds a fifth row to the four of game 0, named with the PlayerRIO prefix.
		World.Tap("DevAdd");
		Assert.Equal(5, lobby.playerList.Count);
		Assert.NotEqual("", lobby.playerList.First(r => r.User.Name.StartsWith("PlayerRIO")).User.Name);
		// DevRemove is tapped up to 50 times, until one tap removes a row.
		for (int i = 0; i < 50 && lobby.playerList.Count == 5; i++) World.Tap("DevRemove");
		Assert.Equal(4, lobby.playerList.Count);
		// DevInvite likewise repeats until an invite card appears.
		for (int i = 0; i < 50 && lobby.invites.inviteList.Count == 0; i++) World.Tap("DevInvite");
		Assert.Single(lobby.invites.inviteList);
		// Random.value may be 1: the last row, mine, is picked, not one past it
		World.RandomAtOne(() => { World.Tap("DevInvite"); World.Tap("DevRemove"); });
		// With Random.value at 1 the list keeps its 4 rows, and no error is logged.
		Assert.Equal(4, lobby.playerList.Count);
		Assert.Empty(EngineHost.Errors);
	}
}
