// Stand-in for the game's web server (GameService.svc/rest): rooms, message queues, scores and profiles, kept in memory.
// It answers by path whatever the host name, so the game reaches it through the http_proxy setting.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

var app = WebApplication.Create(args);
var rooms = new Dictionary<string, Dictionary<string, string>>();
var queues = new Dictionary<string, List<(string guid, string content)>>();
var scores = new Dictionary<int, Dictionary<string, (int score, string country, string name)>>();
var profiles = new Dictionary<string, Dictionary<int, (string content, string hash)>>();
var gate = new object();

string Array(string type, IEnumerable<string> items) =>
	"<ArrayOf" + type + ">" + string.Concat(items) + "</ArrayOf" + type + ">";
string Item(string tag, string text) => "<" + tag + ">" + SecurityElement.Escape(text) + "</" + tag + ">";
string Strings(IEnumerable<string> items) => Array("string", items.Select(s => Item("string", s)));
string Bool(bool value) => "<boolean>" + (value ? "true" : "false") + "</boolean>";
int Int(string s) => int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : 0;

void Queue(string to, string guid, string content)
{
	if (!queues.TryGetValue(to, out var queue)) queues[to] = queue = new List<(string, string)>();
	queue.Add((guid, content));
}

void Leave(string room, string id)
{
	if (rooms.TryGetValue(room, out var players) && players.Remove(id))
		foreach (string other in players.Keys) Queue(other, "EXIT" + id, "EXIT:" + id);
}

Dictionary<string, (int score, string country, string name)> Board(int gameId) =>
	scores.TryGetValue(gameId, out var board) ? board : scores[gameId] = new Dictionary<string, (int, string, string)>();

void KeepScore(IQueryCollection q) =>
	Board(Int(q["gameId"])) [q["guid"]] = (Int(q["score"]), q["country"], q["name"]);

// isMe, guid, score, country and name, highest score first
List<string> Ranking(IQueryCollection q) => Board(Int(q["gameId"]))
	.OrderByDescending(p => p.Value.score).ThenBy(p => p.Key, StringComparer.Ordinal)
	.Select(p => (p.Key == q["guid"] ? "1" : "0") + "\t" + p.Key + "\t" + p.Value.score.ToString(CultureInfo.InvariantCulture)
		+ "\t" + p.Value.country + "\t" + p.Value.name)
	.ToList();

string Answer(string op, IQueryCollection q)
{
	switch (op)
	{
		case "RioEnterRoom":
		{
			string room = q["room"], id = q["myId"], data = q["myData"];
			if (!rooms.TryGetValue(room, out var players)) rooms[room] = players = new Dictionary<string, string>();
			var others = players.Where(p => p.Key != id).ToList();
			foreach (var other in others) Queue(other.Key, "ENTER" + id, "ENTER:" + data);
			players[id] = data;
			return Array("Player", others.Select(p => "<Player>" + Item("Id", p.Key) + Item("Data", p.Value) + "</Player>"));
		}
		case "RioExitRoom":
			Leave(q["room"], q["myId"]);
			return Bool(true);
		case "RioGetUpdates":
		{
			queues.TryGetValue(q["myId"], out var queue);
			queues.Remove(q["myId"]);
			return Array("Message", (queue ?? new List<(string, string)>())
				.Select(m => "<Message>" + Item("Guid", m.guid) + Item("Content", m.content) + "</Message>"));
		}
		case "RioSendMessage":
			Queue(q["toId"], q["guid"], q["content"]);
			return Bool(true);
		case "RioAcceptInvite":
		{
			string room = q["room"];
			bool present = rooms.TryGetValue(room, out var players) && players.ContainsKey(q["inviter"]);
			if (present)
			{
				Leave(room, q["inviter"]);
				Leave(room, q["acceptor"]);
			}
			return Bool(present);
		}
		case "RioUpdateScore":
			KeepScore(q);
			return Bool(true);
		case "RioGetLeaderboardDefault":
		{
			KeepScore(q);
			List<string> ranking = Ranking(q);
			int pageSize = Math.Max(1, Int(q["pageSize"]));
			int first = ranking.FindIndex(row => row.StartsWith("1\t", StringComparison.Ordinal)) / pageSize * pageSize;
			return Strings(ranking.Skip(first).Take(pageSize).Append("page;" + first.ToString(CultureInfo.InvariantCulture)));
		}
		case "RioGetLeaderboard":
			return Strings(Ranking(q).Skip(Math.Max(0, Int(q["offset"]))).Take(Int(q["count"])));
		case "RioProfileSave":
		{
			string account = q["googleId"];
			if (!profiles.TryGetValue(account, out var profile)) profiles[account] = profile = new Dictionary<int, (string, string)>();
			profile[Int(q["gameId"])] = (q["content"], q["hash"]);
			return Bool(true);
		}
		case "RioProfileLoad":
		{
			if (!profiles.TryGetValue(q["googleId"], out var profile)) return Strings(new string[0]);
			var games = Enumerable.Range(0, 4).Select(i => profile.TryGetValue(i, out var item) ? item : ("", ""));
			return Strings(games.Select(g => g.Item1).Append(string.Concat(games.Select(g => ";" + g.Item2))));
		}
		default:
			return null;
	}
}

app.MapGet("/GameService.svc/rest/{op}", (string op, HttpRequest request) =>
{
	string xml;
	lock (gate) xml = Answer(op, request.Query);
	return xml == null ? Results.NotFound() : Results.Content(xml, "application/xml");
});
app.Run();
