// What the screen holds, as text: each board as a grid, the lists' rows, the texts on screen and what can be tapped.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public static class Screen
{
	/// <summary>
	/// Clones of list rows: their texts are printed by the section writers, so the general text
	/// list skips them, and the tap list leaves them out along with board cells.
	/// </summary>
	static readonly string[] Listed = { "Row(Clone)", "InviteCard(Clone)", "LeaderRow(Clone)" };
	static readonly string[] Cells = { "TTTPiece(Clone)", "RevPiece(Clone)", "HexPiece(Clone)" };

	public static string Show()
	{
		var s = new StringBuilder();
		// The header adds the game number and name only when a game id is set.
		s.AppendLine("== " + Application.loadedLevelName + (LobbyList.gameId >= 0 ? " (game " + LobbyList.gameId + ": " + Scenes.GameNames[LobbyList.gameId] + ")" : "") + " ==");
		// Each section writer returns at once when its scene's main component is not found, so
		// only the loaded scene prints.
		Menu(s);
		Lobby(s);
		Leaderboard(s);
		TicTacToe(s);
		Reversi(s);
		Hex(s);
		Ships(s);
		// Copied to a list because it is walked three times.
		List<GameObject> all = EngineHost.Objects().ToList();
		foreach (GameObject go in all)
		{
			TextMesh text = go.GetComponent<TextMesh>();
			if (text != null && !string.IsNullOrEmpty(text.text) && !Under(go, Listed))
				s.AppendLine("  " + go.name + ": " + text.text);
		}
		foreach (string sign in new[] { "Splash", "OfflineSign", "ExitConfirm", "NoMoveWindow", "TrophyMe", "TrophyOpponent" })
			if (all.Any(go => go.name == sign && !Shrunk(go))) s.AppendLine("  [" + sign + " shown]");
		// An object counts as tappable when MouseTarget returns the object itself. Same-named
		// objects are grouped, so four Tile objects print as "Tile 0-3", and "(shrunk)" is decided
		// by the first of them.
		var taps = all.Where(go => EngineHost.MouseTarget(go) == go && !Listed.Contains(go.name) && !Cells.Contains(go.name)).GroupBy(go => go.name);
		s.AppendLine("Tap: " + string.Join(", ", taps.Select(g => g.Key + (g.Count() > 1 ? " 0-" + (g.Count() - 1) : "") + (Shrunk(g.First()) ? " (shrunk)" : ""))));
		return s.ToString();
	}

	static bool Under(GameObject go, string[] names)
	{
		// Walks the object itself and then each parent up to the root.
		for (Transform t = go.transform; t != null; t = t.parent) if (names.Contains(t.gameObject.name)) return true;
		return false;
	}

	static bool Shrunk(GameObject go)
	{
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			// Only the first Animator on each level is read. No Animator, or a null state, counts
			// as an empty state.
			string state = t.gameObject.components.OfType<Animator>().Select(a => a.state).FirstOrDefault() ?? "";
			if (state.Contains("Shrink") || state == "Scale0") return true;
		}
		return false;
	}

	// The tap index of an object: its place among the active objects of its name.
	static Dictionary<GameObject, int> Indexes(string name)
	{
		var map = new Dictionary<GameObject, int>();
		// Numbers follow the order of EngineHost.Objects: the first match gets 0 and each next one
		// gets the count so far.
		foreach (GameObject go in EngineHost.Objects().Where(g => g.name == name)) map[go] = map.Count;
		return map;
	}

	/// <summary>
	/// Reads the TextMesh on the given child of the row.
	/// </summary>
	static string Text(GameObject row, int child) { return row.transform.GetChild(child).GetComponent<TextMesh>().text; }

	static void Menu(StringBuilder s)
	{
		if (EngineHost.FindFirst<MenuInit>() == null) return;
		s.AppendLine("Name: " + PlayerRIO.me.Name + "   (type NAME to change it)");
		s.AppendLine("Signed in: " + (Social.localUser.authenticated ? "yes, as " + Social.localUser.userName : "no"));
		// A value of 1 means on; any other value prints as off.
		s.AppendLine("Music: " + (GameMusic.MusicOn == 1 ? "on" : "off (grey)") + "   Sound: " + (GameMusic.SoundOn == 1 ? "on" : "off (grey)"));
	}

	static void Lobby(StringBuilder s)
	{
		LobbyList lobby = EngineHost.FindFirst<LobbyList>();
		if (lobby == null) return;
		Dictionary<GameObject, int> rows = Indexes("Row(Clone)");
		s.AppendLine("Players (tap Row N; its invite icon: tap Row N 7 0):");
		// Skips null rows and rows without a tap number; ">" marks the selected row.
		foreach (PlayerRow row in lobby.playerList.Where(r => r != null && rows.ContainsKey(r.gameObject)))
			s.AppendLine(string.Format("  {0} Row {1,-2} {2,-24} {3,8}  {4}", row == lobby.RowSelected ? ">" : " ", rows[row.gameObject],
				row.User.Name, row.User.Points + "★", row.Status));
		Dictionary<GameObject, int> cards = Indexes("InviteCard(Clone)");
		// The sender's name is child 3 of the card face, which is the card's child 0.
		foreach (Invite invite in lobby.invites.inviteList.Where(i => cards.ContainsKey(i.gameObject)))
			s.AppendLine("  Invite from " + Text(invite.transform.GetChild(0).gameObject, 3) + ": InviteCard " + cards[invite.gameObject]
				+ " (accept: tap InviteCard " + cards[invite.gameObject] + " 2 0, delete: tap InviteCard " + cards[invite.gameObject] + " -2.2 -0.6)");
	}

	static void Leaderboard(StringBuilder s)
	{
		if (EngineHost.FindFirst<LeaderboardMain>() == null) return;
		s.AppendLine("Ranking:");
		// Rows with an empty rank text are skipped.
		foreach (GameObject row in EngineHost.Objects().Where(g => g.name == "LeaderRow(Clone)" && Text(g, 3) != ""))
		{
			// The player's own row is told apart by a background whose green channel is under 0.6.
			bool me = row.transform.GetChild(2).GetComponent<SpriteRenderer>().color.g < 0.6f;
			s.AppendLine(string.Format("  {0,5} {1,-24} {2,10}{3}", Text(row, 3), Text(row, 1), Text(row, 0), me ? "   <- me" : ""));
		}
	}

	static string Turn(Game game, string colour, bool mine)
	{
		// With no opponent the game is hot-seat, and "(you)" or "(opponent)" is printed only when
		// there is an opponent.
		string who = PlayerRIO.opponent == null ? "hot-seat" : "against " + PlayerRIO.opponent.Name;
		return (game.GameOn ? colour + " to move" + (PlayerRIO.opponent != null ? (mine ? " (you)" : " (opponent)") : "") : "game over") + ", " + who;
	}

	static string Cell(GameObject go, Dictionary<GameObject, int> index, int width)
	{
		// Right-aligns the tap number, or "?" when the object has none.
		return index.TryGetValue(go, out int i) ? i.ToString().PadLeft(width) : "?".PadLeft(width);
	}

	static void TicTacToe(StringBuilder s)
	{
		TTTGame game = EngineHost.FindFirst<TTTGame>();
		// Waits until the last sub-board and its last piece exist, so every cell below can be
		// read.
		if (game == null || game.board[2, 2] == null || game.board[2, 2].subBoard[2, 2] == null) return;
		Dictionary<GameObject, int> index = Indexes("TTTPiece(Clone)");
		s.AppendLine("Ultimate tic-tac-toe (X = black, O = white; numbers: tap TTTPiece N): " + Turn(game, game.CurrentColor == TTTPiece.PieceColor.Black ? "X" : "O", game.CurrentColor == game.MyColor));
		// Three bands of sub-boards, three piece rows each. A row is nine three-character cells
		// plus two "  |" separators, 33 characters, which matches the dashed line.
		for (int br = 0; br < 3; br++)
		{
			for (int r = 0; r < 3; r++)
			{
				var line = new StringBuilder("  ");
				for (int bc = 0; bc < 3; bc++)
				{
					TTTSubBoard sub = game.board[br, bc];
					for (int c = 0; c < 3; c++)
					{
						TTTPiece p = sub.subBoard[r, c];
						// Tap numbers appear only for empty cells in undecided sub-boards while
						// the game is on; otherwise an empty cell prints ".".
						line.Append(p.Color == TTTPiece.PieceColor.Black ? "  X" : p.Color == TTTPiece.PieceColor.White ? "  O"
							: sub.Color == TTTPiece.PieceColor.None && game.GameOn ? " " + Cell(p.gameObject, index, 2) : "  .");
					}
					line.Append(bc < 2 ? "  |" : "");
				}
				s.AppendLine(line.ToString());
			}
			if (br < 2) s.AppendLine("  " + new string('-', 33));
		}
		var won = new List<string>();
		foreach (TTTSubBoard sub in game.board)
			if (sub.Color == TTTPiece.PieceColor.Black || sub.Color == TTTPiece.PieceColor.White || sub.Color == TTTPiece.PieceColor.Grey)
				won.Add("(" + sub.Row + "," + sub.Col + ") " + (sub.Color == TTTPiece.PieceColor.Grey ? "full" : sub.Color == TTTPiece.PieceColor.Black ? "X" : "O"));
		if (won.Count > 0) s.AppendLine("  sub-boards: " + string.Join(", ", won));
	}

	static void Reversi(StringBuilder s)
	{
		RevGame game = EngineHost.FindFirst<RevGame>();
		if (game == null) return;
		RevPiece[] pieces = game.GetComponentsInChildren<RevPiece>();
		// Prints nothing until all 64 pieces of the 8 by 8 board exist.
		if (pieces.Length < 64) return;
		Dictionary<GameObject, int> index = Indexes("RevPiece(Clone)");
		int white = pieces.Count(p => p.Color == RevPiece.PieceColor.White), black = pieces.Count(p => p.Color == RevPiece.PieceColor.Black);
		s.AppendLine("Reversi (W white, B black, numbers: legal moves, tap RevPiece N): " + Turn(game, game.CurrentColor.ToString(), game.CurrentColor == game.MyColor)
			+ "; white " + white + ", black " + black);
		// Sorted by row and then column and grouped by row, so each group prints as one line.
		// Pieces that are neither white, black nor None print their tap number.
		foreach (var row in pieces.OrderBy(p => p.Row).ThenBy(p => p.Col).GroupBy(p => p.Row))
			s.AppendLine("  " + string.Concat(row.Select(p => p.Color == RevPiece.PieceColor.White ? "  W" : p.Color == RevPiece.PieceColor.Black ? "  B"
				: p.Color == RevPiece.PieceColor.None ? "  ." : " " + Cell(p.gameObject, index, 2))));
	}

	static void Hex(StringBuilder s)
	{
		HexGame game = EngineHost.FindFirst<HexGame>();
		// Waits until the piece at [10, 10] exists.
		if (game == null || game._board[10, 10] == null) return;
		Dictionary<GameObject, int> index = Indexes("HexPiece(Clone)");
		s.AppendLine("Hex (W white, B black, numbers: tap HexPiece N; " + (game.IAmPicusWhite ? "white joins left-right, black top-bottom" : "black joins left-right, white top-bottom")
			+ "): " + Turn(game, game.CurrentColor.ToString(), game.CurrentColor == game.MyColor));
		for (int i = 0; i < HexGame.BOARD_SIZE; i++)
		{
			// Each row is indented two more spaces than the last, which slants the grid.
			var line = new StringBuilder("  " + new string(' ', 2 * i));
			for (int j = 0; j < HexGame.BOARD_SIZE; j++)
			{
				HexPiece p = game._board[i, j];
				line.Append(p.Color == HexPiece.PieceColor.White ? "   W" : p.Color == HexPiece.PieceColor.Black ? "   B" : " " + Cell(p.gameObject, index, 3));
			}
			s.AppendLine(line.ToString());
		}
		LineRenderer lightning = game.Lightning;
		if (lightning.gameObject.activeInHierarchy) s.AppendLine("  lightning along " + lightning.positions.Length + " pieces");
	}

	static void Ships(StringBuilder s)
	{
		ShipGame game = EngineHost.FindFirst<ShipGame>();
		// Waits until the opponent board's last field, [1, 9, 9], exists.
		if (game == null || game._board[1, 9, 9] == null) return;
		Dictionary<GameObject, int> index = Indexes("ShipField(Clone)");
		string phase = !game.GameOn ? "game over" : !game.readyMe ? "place your ships (drag Ship N onto ShipField N), then tap Confirm"
			: !game.readyOpponent ? "waiting for the opponent's ships" : game.isMyTurn ? "your shot: tap ShipField N on the opponent's board" : "opponent's shot";
		s.AppendLine("Battleships: " + phase + (PlayerRIO.opponent != null ? ", against " + PlayerRIO.opponent.Name : ""));
		s.AppendLine("  my board" + new string(' ', 25) + "opponent's board");
		for (int i = 0; i < ShipGame.BOARD_SIZE; i++)
		{
			var line = new StringBuilder("  ");
			for (int j = 0; j < ShipGame.BOARD_SIZE; j++) line.Append(" " + Field(game._board[0, i, j], null, index));
			line.Append("   ");
			// Tap numbers on the opponent board are passed only while both sides are ready and the
			// game is on.
			for (int j = 0; j < ShipGame.BOARD_SIZE; j++) line.Append(Field(game._board[1, i, j], game.readyMe && game.readyOpponent && game.GameOn ? index : null, index).PadLeft(4));
			s.AppendLine(line.ToString());
		}
		s.AppendLine("  (# ship, , next to a ship, o miss, X hit, S sunk)");
		Dictionary<GameObject, int> ships = Indexes("Ship");
		// Child 0 is the player's own fleet; ships with no fields yet are listed as not placed.
		foreach (ShipShip ship in game.transform.GetChild(0).GetComponentsInChildren<ShipShip>().Where(sh => sh.Fields.Count == 0))
			s.AppendLine("  Ship " + ships[ship.gameObject] + " (" + ship.Size + " long, " + (ship.Horizontal ? "horizontal" : "vertical") + ") is not on the board");
	}

	static string Field(ShipField f, Dictionary<GameObject, int> target, Dictionary<GameObject, int> index)
	{
		// Misses, hits and sunk fields print the same on both boards.
		switch (f.Color)
		{
			case ShipField.PieceColor.Missed: return "o";
			case ShipField.PieceColor.Burning: return "X";
			case ShipField.PieceColor.Sunk: return "S";
		}
		if (target != null) return index.TryGetValue(f.gameObject, out int i) ? i.ToString() : "?";
		// Ship and next-to-ship marks show only on board 0, so the opponent's ships stay hidden as
		// ".".
		return f.Color == ShipField.PieceColor.Occupied && f.BoardId == 0 ? "#" : f.Color == ShipField.PieceColor.Red && f.BoardId == 0 ? "," : ".";
	}
}
