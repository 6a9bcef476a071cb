/*
 * Opens the Leaderboard scene with and without a server and reads what its rows show. A row's text
 * children 3, 1 and 0 hold rank, name and score, and a row counts as marked when the sprite in
 * child 2 has a green channel below 0.6.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class LeaderboardTests
{
	static string[] Row(GameObject row)
	{
		return new[] { 3, 1, 0 }.Select(i => row.transform.GetChild(i).GetComponent<TextMesh>().text).ToArray();
	}

	static GameObject[] Rows() { return EngineHost.Objects().Where(g => g.name == "LeaderRow(Clone)").ToArray(); }

	static bool Marked(GameObject row) { return row.transform.GetChild(2).GetComponent<SpriteRenderer>().color.g < 0.6f; }

	[Fact]
	public void OpensOnMyPageWithMyRowMarkedAndPagesWithArrowsCrownAndCentre()
	{
		World.Fresh(3, true);
		string prefix = "lb-" + Guid.NewGuid().ToString("N").Substring(0, 6) + "-";
		// Sixty players score 100000 to 100590 in steps of 10; my history of 100255 sits between
		// P25 and P26, so the 34 players P26 to P59 are above me and my rank is 35.
		for (int i = 0; i < 60; i++)
			Server.Call("RioUpdateScore", "guid=" + prefix + i + "&name=P" + i + "&country=00&score=" + (100000 + 10 * i) + "&gameId=3&hash=0");
		for (int i = 0; i < PlayerRIO.HistoryLen; i++) PlayerRIO.cloudSave.myData[3].History[i] = 100255;
		PlayerRIO.me.Name = "Me";
		World.Load("Leaderboard");
		Assert.True(World.Until(() => Rows().Any(Marked)));
		GameObject mine = Rows().Single(Marked);
		Assert.Equal(new[] { "35.", "Me", "100255★" }, Row(mine));
		Assert.Equal(new[] { "1.", "P59", "100590★" }, Row(Rows()[0]));
		World.Tap("ArrowDown");
		// One page on, the first rank is 51: below me every rank shifts by one, so P10 has rank 61
		// - 10 = 51.
		Assert.True(World.Until(() => Row(Rows()[0])[0] == "51."));
		Assert.Equal("P10", Row(Rows()[0])[1]);
		World.Tap("Crown");
		Assert.True(World.Until(() => Row(Rows()[0])[0] == "1."));
		Assert.False(World.Find<LeaderboardMain>().IsInView(Rows().Single(Marked).transform.position));
		World.Tap("Center");
		// Center brings my row back into view.
		Assert.True(World.Until(() => World.Find<LeaderboardMain>().IsInView(Rows().Single(Marked).transform.position)));
	}

	[Fact]
	public void OfflineShowsTheOfflineSign()
	{
		World.Fresh(2);
		World.Load("Leaderboard");
		Assert.True(World.Until(() => World.Find<LeaderboardMain>().Offline.activeSelf));
		// Offline, no row shows a rank.
		Assert.DoesNotContain(Rows(), r => Row(r)[0] != "");
	}
}
