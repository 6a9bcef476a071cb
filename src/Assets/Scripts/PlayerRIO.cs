/*
 * Holds one player's id, flag, name, point history and win, loss and escape counts, plus static
 * state for the local player, the current opponent and the cloud save. History[0] is the current
 * points. The static stake methods move my ante from History[0] into a private pot when a match
 * starts, and the method that settles the match then returns it, adds winnings or forfeits it.
 * Players travel to and from the lobby service as a tab-separated line written by Pack and read by
 * Unpack.
 */
using System;
using System.Globalization;
using UnityEngine;

public class PlayerRIO : IComparable {
	public const int HistoryLen = 6;
	public static Color[] UserColor = {
		new Color (0.4375f, 0.4375f, 0.4375f), // grey
		new Color (0, 0.5f, 0), // green
		new Color (0.0f, 0.5f, 1),  // blue
		new Color (0.5f, 0, 1),      // violet
		new Color (0.9375f, 0, 0) // red
	};
	public string Id;
	public string Flag;
	public string Name;
	public int[] History = new int[HistoryLen];
	public int StatWins;
	public int StatLoses;
	public int StatEscapes;
	public PlayerRow parentRow;

	/// <summary>
	/// Default local player with a fresh random id; LobbyList.Start replaces it with the per-game
	/// record from cloudSave.
	/// </summary>
	public static PlayerRIO me = new PlayerRIO () {
		Name="Rebel",
		Flag="00",
		Id = Guid.NewGuid().ToString()
	};
	public static PlayerRIO opponent = null;
	public static char recordSeparator = '\t';

	public static CloudSave cloudSave = new CloudSave();

	// Points are always History[0]
	public int Points {
		get {
			return History [0];
		}
	}

	public bool IsAI { get; set; }
	public AiDifficultyLevel AIDifficulty { get; set; }

	public int StatsTotal {
		get {
			return StatWins + StatLoses + StatEscapes;
		}
	}

	/// <summary>
	/// My ante for the running match. Stakes add it back to Points, so they do not shrink once the
	/// ante has left History[0].
	/// </summary>
	int pointsPot = 0;
	// is just Pow
    public int StakeMyLoss {
		// 1000 points gives 1000^0.6 = 63.09, truncated to 63.
		get { return (int) Math.Pow(Points + pointsPot, 0.6); }
	}

	public int StakeYourWin {
		// 95% of the same power, with a floor of 20: 1000 points gives 59.94, so 59, and totals up
		// to about 160 give 20.
		get { return (int)Math.Max(Math.Pow(Points + pointsPot, 0.6) * 0.95, 20); }
	}

	public static void PointsToPot() {
		// Takes my stake as the pot, shifts History back one slot (dropping the oldest) and stores
		// old points minus the pot in History[0]. For example, 1000 points gives History[1] =
		// 1000, pot 63 and History[0] = 937.
		me.pointsPot = me.StakeMyLoss;
		for (int i = 5; i>0; --i) {	// don't do the last one
			me.History[i] = me.History[i-1];
		}
		me.History[0] = me.History[1] - me.pointsPot;
	}
	// gets called when stake is popped
	public static int Chicken () {
		// The pot is forfeited rather than returned; the caller receives its amount.
		int potTmp = me.pointsPot;
		me.pointsPot = 0;
		// no touching History[0]
		me.StatEscapes++;
		return potTmp;
	}

	public static void Draw() {
		// add our ante to History[0], save rest as it is
		me.History [0] += me.pointsPot;
		me.pointsPot = 0;
	}

	public static void Win(int pointsWon) {
		// Returns the ante plus the winnings: 937 with pot 63 and 59 won becomes 1059.
		me.History [0] += me.pointsPot + pointsWon;
		me.pointsPot = 0;
		me.StatWins++;
	}

	public static int Lose () {
		// Like Chicken, but counts a loss instead of an escape.
		int potTmp = me.pointsPot;
		me.pointsPot = 0;
		me.StatLoses++;
		return potTmp;
	}

	public void UpdateScoreTmp (int points) {
		// Changes the points directly, bypassing the pot.
		History [0] += points;
	}

	public Color Color {
		get { return UserColor[ColorIndex(Points)]; }
	}
	/// <summary>
	/// Tiers by powers of ten: below 100 (negatives included) is 0, then 1000, 10000 and 100000
	/// mark tiers 2 to 4.
	/// </summary>
	public static int ColorIndex(int Points) {
		if (Points < 100) {
			return 0;
		} else if (Points < 1000) {
			return 1;
		} else if (Points < 10000) {
			return 2;
		} else if (Points < 100000) {
			return 3;
		}
		return 4;
	}

	/// <summary>
	/// Every History slot gets 10, 100 or 1000 points, and the id is the difficulty name, so two
	/// bots of one level share an id.
	/// </summary>
	public static PlayerRIO CreateAI (AiDifficultyLevel difficulty) {
		PlayerRIO p = new PlayerRIO ();
		int points = 0;
		string name = string.Empty;
		switch (difficulty) {
        case AiDifficultyLevel.Easy:
			points = 10;
            name += "Bender";
			break;
        case AiDifficultyLevel.Medium:
			points = 100;
			name += "T-850";
			break;
		case AiDifficultyLevel.Hard:
			points = 1000;
			name += "HAL 9000";
			break;
		}
		for (int i = 0; i < HistoryLen; ++i) {
			p.History [i] = points;
		}
		p.StatEscapes = 0;
		p.StatLoses = 0;
		p.StatWins = 0;
		p.Name = name;
		p.Id = difficulty.ToString();
		p.IsAI = true;
		p.AIDifficulty = difficulty;
		return p;
	}

	// fields are separated by recordSeparator
	public static PlayerRIO Unpack (string packed) {
		// Reads fields by position: 0 id, 1–6 History, 7 wins, 8 losses, 9 escapes, 10 flag, 11
		// name. Each group fails on its own. For example, an 8-field line keeps its History,
		// leaves all counts at 0 (escapes are read first), and gets flag "00" and an empty name.
		PlayerRIO p = new PlayerRIO ();
		string[] packSplit = packed.Split (recordSeparator);
		try {
			p.Id = packSplit [0];
			try {
				for (int i = 0; i < HistoryLen; i++) {
					p.History [i] = Int32.Parse (packSplit [1 + i], 
						CultureInfo.InvariantCulture.NumberFormat);
				}
			} catch (Exception) {
				// problem with History
			}
			try {
				p.StatEscapes = Int32.Parse (packSplit [9], 
					CultureInfo.InvariantCulture.NumberFormat);
				p.StatLoses = Int32.Parse (packSplit [8], 
					CultureInfo.InvariantCulture.NumberFormat);
				p.StatWins = Int32.Parse (packSplit [7], 
					CultureInfo.InvariantCulture.NumberFormat);
			} catch (Exception) {
				// problem with Stats
			}
			try {
				p.Flag = packSplit[10]; 
				p.Name = packSplit [11];
			} catch (Exception) {
				p.Flag = "00";
				p.Name = string.Empty;
			}
		} catch (Exception) {
		}
		return p;
	}
	public string Pack () {
		// Numbers use the invariant culture, so Unpack parses them the same way on any device
		// locale.
		string packed = Id + recordSeparator;
        for (int i = 0; i < HistoryLen; i++) {
            packed += History[i].ToString(CultureInfo.InvariantCulture.NumberFormat) + recordSeparator;
        }
        packed += StatWins.ToString(CultureInfo.InvariantCulture.NumberFormat) + recordSeparator;
        packed += StatLoses.ToString(CultureInfo.InvariantCulture.NumberFormat) + recordSeparator;
        packed += StatEscapes.ToString(CultureInfo.InvariantCulture.NumberFormat) + recordSeparator;
        packed += Flag + recordSeparator;
		packed += Name;
		return packed;
	}
	/// <summary>
	/// Compares Points only; obj must be a PlayerRIO or the cast throws.
	/// </summary>
	public int CompareTo (object obj) {
		// the most important criteria is Points
		return this.Points.CompareTo (((PlayerRIO)obj).Points);
	}
	public enum AiDifficultyLevel { Easy, Medium, Hard };
}
