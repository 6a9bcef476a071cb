// The scenes that the scripts load, built as Unity would load them from the project's scene files:
// the project's components, prefabs carrying theirs, and the fields that no blank placeholder can stand for.
using System;
using UnityEngine;

public static class Scenes
{
	/// <summary>
	/// A name's place in this array is its game id: Program.Load checks ids against it, Screen
	/// prints names by id, and the menu tiles use ids 0 to 3.
	/// </summary>
	public static readonly string[] GameNames = { "TicTacToe", "Ships", "Reversi", "Hex" };

	/// <summary>
	/// Each scene name is tied to the method that builds it. Program checks names against
	/// EngineHost.SceneNames before loading.
	/// </summary>
	public static void Register()
	{
		EngineHost.RegisterScene("Lobby", Lobby);
		EngineHost.RegisterScene("GameSelect", GameSelect);
		EngineHost.RegisterScene("Leaderboard", Leaderboard);
		EngineHost.RegisterScene("TicTacToe", TicTacToe);
		EngineHost.RegisterScene("Ships", Ships);
		EngineHost.RegisterScene("Reversi", Reversi);
		EngineHost.RegisterScene("Hex", Hex);
	}

	/// <summary>
	/// The position is set as a world position after parenting, so children in this file are placed
	/// by scene coordinates and not by offsets from their parent.
	/// </summary>
	static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0, bool active = true)
	{
		var go = new GameObject(name);
		if (parent != null) go.transform.parent = parent.transform;
		go.transform.position = new Vector3(x, y, 0);
		go.SetActive(active);
		return go;
	}

	static T With<T>(GameObject go) where T : Component, new() { return go.AddComponent<T>(); }

	static TextMesh Text(string name, GameObject parent, float x, float y)
	{
		return With<TextMesh>(Obj(name, parent, x, y));
	}

	static BoxCollider2D Box(GameObject go, float w, float h)
	{
		BoxCollider2D box = With<BoxCollider2D>(go);
		box.size = new Vector2(w, h);
		return box;
	}

	/// <summary>
	/// The box collider is w by h, 1 by 1 by default; the component of type T is added after it.
	/// </summary>
	static T Tappable<T>(string name, GameObject parent, float x, float y, float w = 1, float h = 1, bool active = true) where T : Component, new()
	{
		GameObject go = Obj(name, parent, x, y, active);
		Box(go, w, h);
		return With<T>(go);
	}

	/// <summary>
	/// The target is a scene name; PlayOffline is given an empty target.
	/// </summary>
	static SceneButton SceneLink(string name, string target, float x, float y)
	{
		SceneButton button = Tappable<SceneButton>(name, null, x, y);
		button.target = target;
		return button;
	}

	/// <summary>
	/// Placed at z -10, in front of every object built here at z 0.
	/// </summary>
	static Camera MainCamera()
	{
		Camera cam = With<Camera>(Obj("Main Camera"));
		cam.transform.position = new Vector3(0, 0, -10);
		return cam;
	}

	/// <summary>
	/// The sprite carries only a name.
	/// </summary>
	static Sprite Art(string name) { return new Sprite { name = name }; }

	/// <summary>
	/// All copies share one name and start at the origin; Screen's Indexes numbers same-named
	/// objects to tell them apart.
	/// </summary>
	static GameObject[] Many(string name, int count, GameObject parent = null, bool active = true)
	{
		var list = new GameObject[count];
		for (int i = 0; i < count; i++) list[i] = Obj(name, parent, 0, 0, active);
		return list;
	}

	/// <summary>
	/// Adds one component of type T to each object and returns the components in the same order.
	/// </summary>
	static T[] Each<T>(GameObject[] objects) where T : Component, new() { return Array.ConvertAll(objects, With<T>); }

	static void GameSelect()
	{
		GameObject music = Obj("GameMusic");
		With<AudioSource>(music).clip = new AudioClip { name = "MenuMusic" };
		With<GameMusic>(music);

		MenuInit menu = With<MenuInit>(Obj("Menu"));
		With<AudioSource>(menu.gameObject);
		menu.cam = MainCamera();
		menu.SignIn = Tappable<Button>("SignIn", null, -7, -4);
		menu.SignOut = Tappable<Button>("SignOut", null, -7, -4);
		menu.SignInArrow = Obj("SignInArrow", null, -7, -3);
		// ExitButton starts inactive, so the Exit button built inside it starts hidden too.
		menu.ExitButton = Obj("ExitButton", null, 7, 4, false);
		menu.Exit = Tappable<Button>("Exit", menu.ExitButton, 7, 4);
		// Achievements sits two levels down: inside AchievementsPanel, which is inside
		// AchievementsGroup.
		GameObject achievements = Obj("AchievementsPanel", Obj("AchievementsGroup", null, -5, -4), -5, -4);
		menu.Achievments = Tappable<Button>("Achievements", achievements, -5, -4);
		menu.moreGamesButton = Tappable<Button>("MoreGames", null, 5, -4, 1, 1, false);
		menu.AudioButtonsContainer = Obj("AudioButtons", null, -7, 4);
		Tappable<AudioButton>("Music", menu.AudioButtonsContainer, -7, 4).type = GameMusic.AudioType.Music;
		Tappable<AudioButton>("Sound", menu.AudioButtonsContainer, -6, 4).type = GameMusic.AudioType.Sound;
		menu.nicknameBoxOverButton = Box(Obj("NicknameBox", null, 0, 3), 6, 1);
		menu.nicknameBoxBottom = Box(Obj("NicknameBoxBottom", null, 0, -3), 6, 1);
		// Both nickname boxes are 6 by 1 colliders, one above the middle and one below it.
		menu.nicknameFontSize = 40;
		menu.subVersionPos = Obj("TilePosition", null, 0, 0).transform;
		menu.tiles = new GameObject[4];
		menu.points = new TextMesh[4];
		// Four 3 by 3 tiles at x -6, -2, 2 and 6 all lead to Lobby, each with gameId i in
		// GameNames order; a points text sits 2 units under each tile.
		for (int i = 0; i < 4; i++)
		{
			SceneButton tile = Tappable<SceneButton>("Tile", null, 4 * i - 6, 0, 3, 3);
			tile.target = "Lobby";
			tile.isGameSelect = true;
			tile.gameId = i;
			menu.tiles[i] = tile.gameObject;
			menu.points[i] = Text("TilePoints", null, 4 * i - 6, -2);
		}
	}

	static GameObject Prefab(string name) { return EngineHost.Prefab(new GameObject(name)); }

	static void Lobby()
	{
		Camera cam = MainCamera();
		With<CameraLobby>(cam.gameObject);
		GameObject listObject = Obj("Lobby", null, 0, 0);
		Box(listObject, 8, 1);
		With<AudioSource>(listObject);
		LobbyList lobby = With<LobbyList>(listObject);
		lobby.mainCamera = cam;
		// A copy, so changes to the lobby's array leave GameNames as it is.
		lobby.gameName = (string[])GameNames.Clone();

		GameObject row = Prefab("Row");
		// The 8-wide collider, centred 4 to the right, spans x 0 to 8; the invite icon at x 7 lies
		// inside it, which is why Screen suggests "tap Row N 7 0".
		Box(row, 8, 1).center = new Vector2(4, 0);
		With<Animator>(row);
		With<AudioSource>(row);
		PlayerRow playerRow = With<PlayerRow>(row);
		playerRow.spInvite = Art("InviteIcon");
		playerRow.spV = Art("AcceptIcon");
		// Child order in the row is InviteIcon, Points, Name, Background.
		Box(Obj("InviteIcon", row, 7, 0), 1, 1);
		Text("Points", row, 5, 0);
		Text("Name", row, 1, 0);
		With<SpriteRenderer>(Obj("Background", row, 4, 0));
		lobby.RowPrefab = row;

		lobby.statsMine = Stats("StatsMine", null, 6, 4);
		// The opponent's stats sit in a container that starts inactive.
		lobby.statsOpponentContainer = Obj("StatsOpponentBox", null, 6, 1, false);
		With<Animator>(lobby.statsOpponentContainer);
		lobby.statsOpponent = Stats("StatsOpponent", lobby.statsOpponentContainer, 6, 1);

		// The lobby's bottle has no game board.
		SendInvite bottle = Bottle(null);
		bottle.lobby = lobby;
		lobby.bottle = bottle.gameObject;

		lobby.playOffline = SceneLink("PlayOffline", "", 6, -4);
		lobby.backButton = SceneLink("Back", "GameSelect", -8, 4);
		lobby.infoButton = SceneLink("Info", "Leaderboard", 8, 4);
		lobby.QuestionButton = Tappable<Button>("Question", null, 7, 4);
		lobby.SplashScreen = Obj("Splash", null, 0, 0, false);
		lobby.Tutorial1 = Obj("Tutorial1", null, 0, 0, false);
		With<SetAnimationState>(lobby.Tutorial1).State = "Float";
		lobby.Tutorial2 = Obj("Tutorial2", null, 0, 0, false);
		With<SetAnimationState>(lobby.Tutorial2).State = "Float";
		lobby.Offline = Obj("OfflineSign", null, 0, -4, false);

		// The invite list's collider is 6 wide and has no height.
		GameObject inviteListObject = Obj("Invites", null, 12, 3);
		Box(inviteListObject, 6, 0);
		InviteList invites = With<InviteList>(inviteListObject);
		invites.lobby = lobby;
		lobby.invites = invites;
		GameObject card = Prefab("InviteCard");
		// Card collider 5 by 2.4, so half-extents 2.5 and 1.2. Screen's accept offset (2, 0) and
		// delete offset (-2.2, -0.6) both fall inside it.
		Box(card, 5, 2.4f);
		With<Animator>(card);
		With<AudioSource>(card);
		With<Invite>(card);
		// The card face is the card's child 0, and its children are Frame, Colour, Points, Name;
		// Screen reads the sender's name as child 3.
		GameObject cardFace = Obj("Card", card);
		Obj("Frame", cardFace);
		With<SpriteRenderer>(Obj("Colour", cardFace));
		Text("Points", cardFace, 1, 0);
		Text("Name", cardFace, -1, 0);
		invites.Invite = card;

		lobby.themeParent = Obj("Themes");
		lobby.theme = new GameObject[4];
		// Four theme prefabs, one per game id, each with a background fitted vertically and a game
		// info text aligned to the top.
		for (int i = 0; i < 4; i++)
		{
			GameObject theme = Prefab("Theme" + i);
			With<Align>(Obj("Background", theme)).AlignMode = Align.AlignType.VerticalFit;
			GameObject info = Obj("GameInfo", theme);
			With<Animator>(info);
			With<Align>(Obj("GameInfoText", info)).AlignMode = Align.AlignType.Top;
			lobby.theme[i] = theme;
		}

		// Each tool's ButtonType is its index cast to FunctionalityId, so the names line up with
		// enum values 0, 1 and 2; the buttons stack at y -2, -3 and -4.
		string[] tools = { "DevAdd", "DevRemove", "DevInvite" };
		for (int i = 0; i < 3; i++)
		{
			DevToolbox tool = Tappable<DevToolbox>(tools[i], null, -8, -2 - i);
			tool.ButtonType = (DevToolbox.FunctionalityId)i;
			tool.lobby = lobby;
			tool.invites = invites;
		}
	}

	static Stats Stats(string name, GameObject parent, float x, float y)
	{
		GameObject go = Obj(name, parent, x, y);
		// The five texts are children in this order and all sit at the stats object's own
		// position.
		foreach (string part in new[] { "Name", "Points", "Wins", "Losses", "Escapes" }) Text(part, go, x, y);
		return With<Stats>(go);
	}

	// The bottle shows the stakes: its content holds the sprite (0) and the win (3) and loss (4) texts.
	static SendInvite Bottle(Game board)
	{
		// A 2 by 2 collider at (6, -2); the bottle starts inactive.
		SendInvite bottle = Tappable<SendInvite>("Bottle", null, 6, -2, 2, 2, false);
		bottle.board = board;
		bottle.SpriteInvite = Art("Invite");
		bottle.SpriteAccept = Art("Accept");
		With<Animator>(bottle.gameObject);
		GameObject content = Obj("BottleContent", bottle.gameObject, 6, -2);
		With<Animator>(content);
		With<SpriteRenderer>(Obj("BottleSprite", content));
		Obj("BottleGlass", content);
		Obj("BottleCork", content);
		Text("StakeWin", content, 6, -2);
		Text("StakeLoss", content, 6, -3);
		return bottle;
	}

	static void Leaderboard()
	{
		MainCamera();
		GameObject boardObject = Obj("Leaderboard");
		Box(boardObject, 8, 1);
		LeaderboardMain board = With<LeaderboardMain>(boardObject);
		// Row child order Points, Name, Background, Rank. Screen reads Rank as child 3, Name as 1,
		// Points as 0, and the Background colour as child 2.
		GameObject row = Prefab("LeaderRow");
		Text("Points", row, 3, 0);
		Text("Name", row, -1, 0);
		With<SpriteRenderer>(Obj("Background", row));
		Text("Rank", row, -3, 0);
		board.RowPrefab = row;
		GameObject buttons = Obj("GameButtons");
		board.gameButtons = new Button[4];
		board.Vignettes = new GameObject[4];
		for (int i = 0; i < 4; i++)
		{
			// Game buttons run along y 4 at x -6 to 6; the four vignettes all sit at the origin.
			board.gameButtons[i] = Tappable<Button>("GameButton", buttons, 4 * i - 6, 4);
			board.Vignettes[i] = Obj("Vignette", null, 0, 0);
		}
		board.RightContainer = Obj("RightButtons", null, 7, 0);
		board.Crown = Tappable<Button>("Crown", board.RightContainer, 7, 3);
		board.ArrowUp = Tappable<Button>("ArrowUp", board.RightContainer, 7, 1);
		board.Center = Tappable<Button>("Center", board.RightContainer, 7, -1);
		board.ArrowDown = Tappable<Button>("ArrowDown", board.RightContainer, 7, -3);
		board.Offline = Obj("OfflineSign", null, 0, -4, false);
		SceneLink("Back", "Lobby", -8, 4);
	}

	// What every game scene holds for the Game base class.
	static T GameScene<T>(string header) where T : Game, new()
	{
		MainCamera();
		// The board object is named after the game class, for example "TTTGame".
		GameObject boardObject = Obj(typeof(T).Name);
		With<Animator>(boardObject);
		T game = With<T>(boardObject);
		game.onlineHeader = header;
		game.infoMe = Info("Me", -7);
		game.infoOpponent = Info("Opponent", 7);
		game.timerColorLong = Color.white;
		game.timerColorShort = new Color(1, 0, 0);
		game.resultGood = new Color(0, 1, 0);
		game.resultBad = new Color(1, 0, 0);
		game.resultMe = Text("Result", null, 0, -4).gameObject;
		game.resultMe.SetActive(false);
		game.bottle = Bottle(game);
		game.ExitConfirmWindow = Obj("ExitConfirm", null, 0, 0, false);
		// Yes is added first, so it is child 0 of the window, and the next line marks it as the OK
		// button; No keeps the default IsOK.
		Tappable<GameExitYesNoButton>("Yes", game.ExitConfirmWindow, -1, 0).board = game;
		game.ExitConfirmWindow.transform.GetChild(0).GetComponent<GameExitYesNoButton>().IsOK = true;
		Tappable<GameExitYesNoButton>("No", game.ExitConfirmWindow, 1, 0).board = game;
		game.Kosmo = Character("Kosmo", -7);
		game.Picus = Character("Picus", 7);
		// Each trophy starts inactive inside its stand, on its player's side.
		game.trophyMe = Obj("TrophyMe", Obj("TrophyMeStand", null, -7, 0), -7, 0, false);
		game.trophyOpponent = Obj("TrophyOpponent", Obj("TrophyOpponentStand", null, 7, 0), 7, 0, false);
		game.backButton = Tappable<BackButtonGame>("Back", null, -8, 4);
		game.backButton.game = game;
		game.outroKosmo = With<AudioSource>(Obj("OutroKosmo"));
		game.outroPicus = With<AudioSource>(Obj("OutroPicus"));
		game.OfflineIcon = Obj("OfflineSign", null, 0, -4, false);
		return game;
	}

	// A player's info: name (0), points (1), the timer bar (3) and its seconds (4).
	static GameObject Info(string who, float x)
	{
		GameObject info = Obj("Info" + who, null, x, 4);
		Text(who + "Name", info, x, 4);
		Text(who + "Points", info, x, 3.5f);
		Obj("Frame", info);
		With<SpriteRenderer>(Obj(who + "TimerBar", info, x, 3));
		Text(who + "Seconds", info, x, 2.5f);
		return info;
	}

	static GameObject Character(string name, float x)
	{
		GameObject character = Obj(name, null, x, 0);
		// Characters left of the centre keep scale 1, and those on the right are mirrored with x
		// scale -1, so Picus at x 7 faces the other way from Kosmo.
		character.transform.localScale = new Vector3(x < 0 ? 1 : -1, 1, 1);
		SortingLayerFor3d body = With<SortingLayerFor3d>(Obj(name + "Body", character, x, 0));
		body.sortingLayerName = "Characters";
		body.sortingOrder = 1;
		return character;
	}

	static Button Again(float x = 7, float y = -4)
	{
		// Starts inactive at the bottom right by default.
		return Tappable<Button>("Again", null, x, y, 1, 1, false);
	}

	static AudioSource Sound(string name) { return With<AudioSource>(Obj(name)); }

	static void TicTacToe()
	{
		TTTGame game = GameScene<TTTGame>("PLAY_TTT");
		// Sixteen win lines under the board, each with an Animator.
		foreach (GameObject line in Many("WinLine", 16, game.gameObject)) With<Animator>(line);
		game.again11 = Again();
		GameObject piece = Prefab("TTTPiece");
		Box(piece, 0.9f, 0.9f);
		With<TTTPiece>(piece);
		With<Animator>(Obj("Mark", piece));
		GameObject sub = Prefab("SubBoard");
		With<Animator>(sub);
		// The sub-board prefab carries the piece prefab; the board builds its pieces from it.
		With<TTTSubBoard>(sub).TTTPiecePrefab = piece;
		With<SpriteRenderer>(Obj("SubBackground", sub));
		Obj("SubFrame", sub);
		// Sixteen inactive sub-board win lines inside each sub-board.
		Many("SubWinLine", 16, sub, false);
		game.TTTSubBoardPrefab = sub;
		// Twelve inactive particle systems, three vignettes and four inactive gradients.
		game.Particles = Each<ParticleSystem>(Many("Particles", 12, null, false));
		game.Vignettes = Each<SpriteRenderer>(Many("Vignette", 3));
		game.Gradients = Each<SpriteRenderer>(Many("Gradient", 4, null, false));
		game.SoundBlackSmall = Sound("SoundBlackSmall");
		game.SoundBlackBig = Sound("SoundBlackBig");
		game.SoundWhiteSmall = Sound("SoundWhiteSmall");
		game.SoundWhiteBig = Sound("SoundWhiteBig");
	}

	static void Reversi()
	{
		RevGame game = GameScene<RevGame>("PLAY_REV");
		GameObject piece = Prefab("RevPiece");
		Box(piece, 1, 1);
		With<RevPiece>(piece);
		// Disc is a child of the piece and Face is a child of Disc, each with its own Animator;
		// With returns the Disc's Animator, and .gameObject turns it back into Disc.
		With<Animator>(Obj("Face", With<Animator>(Obj("Disc", piece)).gameObject));
		// The piece carries two spark particle systems as children.
		Each<ParticleSystem>(Many("Sparks", 2, piece));
		game.RevPiecePrefab = piece;
		game.Vignete = With<SpriteRenderer>(Obj("Vignette")).gameObject;
		game.BackgroundDefault = With<SpriteRenderer>(Obj("BackgroundDefault")).gameObject;
		game.BackgroundSky = Obj("BackgroundSky", null, 0, 0, false);
		game.BackgroundFlames = Obj("BackgroundFlames", null, 0, 0, false);
		game.again11 = Again();
		GameObject window = Obj("NoMoveWindow", null, 0, 0, false);
		With<Animator>(window);
		// The OK button sits inside the inactive window, together with six sprites.
		game.NoMoveWindow = Tappable<RevNoMove>("NoMoveOK", window, 0, -1);
		game.NoMoveWindow.board = game;
		Each<SpriteRenderer>(Many("NoMoveSprite", 6, window));
		game.soundWhite = Sound("SoundWhite");
		game.soundBlack1 = Sound("SoundBlack1");
		game.soundBlack2 = Sound("SoundBlack2");
	}

	static void Hex()
	{
		HexGame game = GameScene<HexGame>("PLAY_HEX");
		GameObject piece = Prefab("HexPiece");
		// Hex pieces take a polygon collider instead of a box.
		With<PolygonCollider2D>(piece);
		With<HexPiece>(piece);
		With<Animator>(Obj("Hex", piece));
		// Child 0 of the piece is the "Hex" object made on the line before, so the sprite renderer
		// goes there.
		With<SpriteRenderer>(piece.transform.GetChild(0).gameObject);
		game.RevPiecePrefab = piece;
		game.Vignete = Obj("Vignette");
		game.again11 = Again();
		GameObject invertHolder = Obj("InvertHolder", null, 7, -2);
		With<Animator>(invertHolder);
		game.hexInvert = Tappable<Button>("Invert", invertHolder, 7, -2);
		// Four snow objects, all at the origin.
		game.Snow = Many("Snow", 4);
		game.GreenPastures = With<Animator>(Obj("GreenPastures"));
		Obj("Pasture", game.GreenPastures.gameObject);
		game.BurningGround = With<ParticleSystem>(Obj("BurningGround"));
		game.Snows = With<Animator>(Obj("Snows"));
		game.Lightning = With<LineRenderer>(Obj("Lightning", null, 0, 0, false));
		game.SoundWhite = Sound("SoundWhite");
		game.SoundBlack = Sound("SoundBlack");
	}

	// Ten ships a side (4, 3, 3, 2, 2, 2, 1, 1, 1, 1); a ship's collider is as long as its fields.
	static readonly int[] FleetSizes = { 4, 3, 3, 2, 2, 2, 1, 1, 1, 1 };

	static void Ships()
	{
		ShipGame game = GameScene<ShipGame>("PLAY_SHIPS");
		// Both boards are ten tiles square.
		Box(game.gameObject, 10 * ShipGame.TILE_SIZE, 10 * ShipGame.TILE_SIZE);
		game.BoardOpponent = Obj("BoardOpponent");
		Box(game.BoardOpponent, 10 * ShipGame.TILE_SIZE, 10 * ShipGame.TILE_SIZE);
		With<Animator>(game.BoardOpponent);
		// boardId 0 is the player's own fleet and 1 is the opponent's. MyShips is the first child
		// added to the game object, and Screen reads it back as child 0.
		Fleet("MyShips", game.gameObject, game, 0);
		Fleet("OpponentShips", game.BoardOpponent, game, 1);
		ShipBoardOp op = With<ShipBoardOp>(game.BoardOpponent);
		op.ships = game;
		// The crosshair starts inactive inside its holder.
		op.Crosshair = Obj("Crosshair", Obj("CrosshairHolder"), 0, 0, false);
		GameObject field = Prefab("ShipField");
		// One field is exactly one tile, while ships are 0.1 short of whole tiles.
		Box(field, ShipGame.TILE_SIZE, ShipGame.TILE_SIZE);
		With<Animator>(field);
		With<ShipField>(field);
		game.ShipFieldPrefab = field;
		game.Blinds = Obj("Blinds");
		Obj("BlindsReady", game.Blinds, 0, 0, false);
		game.Arrow = Obj("Arrow", null, 6, 0);
		game.RotateButton = Tappable<ShipRotate>("Rotate", null, 0, 0, 1, 1, false);
		With<SpriteRenderer>(game.RotateButton.gameObject);
		game.Shufle = Tappable<Button>("Shuffle", null, 6, -4);
		game.Confirm = Tappable<Button>("Confirm", null, 7, -4);
		game.Reset = Tappable<Button>("Reset", null, 8, -4, 1, 1, false);
		game.FX = Each<ParticleSystem>(Many("ShotFX", 4));
		game.BackgroundRed = With<Animator>(Obj("BackgroundRed"));
		game.SoundCannon = Sound("SoundCannon");
		game.SoundBoom = Sound("SoundBoom");
		game.SoundSplash = Sound("SoundSplash");
		game.SoundSink = Sound("SoundSink");
		game.SoundPlop = Sound("SoundPlop");
	}

	static void Fleet(string name, GameObject board, ShipGame game, int boardId)
	{
		GameObject fleet = Obj(name, board);
		for (int i = 0; i < 10; i++)
		{
			// Ships stack at x 7 from y 4 down by 0.9, so the tenth ship sits at y -4.1.
			GameObject ship = Obj("Ship", fleet, 7, 4 - 0.9f * i);
			// A 4-field ship gets a collider 4 tiles long less 0.1 and one tile high less 0.1.
			Box(ship, FleetSizes[i] * ShipGame.TILE_SIZE - 0.1f, ShipGame.TILE_SIZE - 0.1f);
			With<SpriteRenderer>(ship);
			With<Animator>(ship);
			With<AudioSource>(ship);
			ShipShip s = With<ShipShip>(ship);
			// Every ship starts horizontal.
			s.Horizontal = true;
			s.game = game;
			s.boardId = boardId;
			// Sprite names follow the ship's size, for example Ship4 and Wreck4.
			s.Normal = Art("Ship" + FleetSizes[i]);
			s.Sunk = Art("Wreck" + FleetSizes[i]);
		}
	}
}
