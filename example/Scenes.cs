// The placeholder scenes: in Unity each scene is a file of objects; here each is a builder that makes
// the blank objects that the game's scripts look up by name, with the components that they use, blank
// AudioClips for their sound fields, and the on-screen buttons wired to the script methods as in the scene.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes
{
	/// <summary>
	/// The name under which Boot is registered.
	/// </summary>
	public const string BootScene = "boot";

	// every scene that the scripts load, by name
	public static void RegisterAll ()
	{
		// Each name is paired with the builder that makes its scene, 38 in all, with the menu
		// under "thegame".
		Host.RegisterScene (BootScene, Boot);
		Host.RegisterScene ("thegame", Menu);
		for (int i = 1; i <= 3; i++) {
			// Each lambda needs its own copy. A C# for loop shares one variable across iterations,
			// so capturing i would make every board build world 4, every level build level 25 and
			// every bonus game build game 5.
			int world = i;
			Host.RegisterScene ("gameboardworld" + world, () => GameBoard (world));
		}
		for (int i = 1; i <= 24; i++) {
			int level = i;
			Host.RegisterScene ("level" + level, () => Level (level));
		}
		Host.RegisterScene ("levelpassed", LevelPassed);
		Host.RegisterScene ("outoftime", OutOfTime);
		Host.RegisterScene ("store", Store);
		Host.RegisterScene ("mineraloffers", MineralOffers);
		Host.RegisterScene ("bonusmenu", BonusMenu);
		for (int i = 1; i <= 4; i++) {
			int game = i;
			Host.RegisterScene ("bonusgame" + game, () => BonusGame (game));
		}
	}

	// ---- the pieces that every builder uses

	static GameObject Make (string name, GameObject parent = null, float x = 0, float y = 0, float z = 0)
	{
		// The position is set after parenting, so x, y and z are local to the parent, or world
		// values when there is none. Setting it first would let Unity keep the world position when
		// parenting and shift the local one.
		GameObject go = new GameObject (name);
		if (parent != null) {
			go.transform.parent = parent.transform;
		}
		go.transform.localPosition = new Vector3 (x, y, z);
		return go;
	}

	static Text Label (GameObject parent, string name, string text = "")
	{
		// Labels start with empty text unless given some.
		Text label = Make (name, parent).AddComponent<Text> ();
		label.text = text;
		return label;
	}

	static GameObject Picture (GameObject parent, string name)
	{
		GameObject go = Make (name, parent);
		go.AddComponent<Image> ();
		return go;
	}

	static GameObject Btn (GameObject parent, string name, UnityAction onClick)
	{
		GameObject go = Make (name, parent);
		// The listener is bound now to the instance behind the given method, so the button calls
		// that very component.
		go.AddComponent<Button> ().onClick.AddListener (onClick);
		return go;
	}

	// a visible object with a 2D collider: a trigger, or solid
	static GameObject Piece (GameObject parent, string name, float x, float y, bool trigger)
	{
		// With trigger true the piece is a sensor that things pass through (minerals, spikes,
		// helper steps); with false it is a solid block.
		GameObject go = Make (name, parent, x, y);
		go.AddComponent<Renderer> ();
		go.AddComponent<BoxCollider2D> ().isTrigger = trigger;
		return go;
	}

	static GameObject Body (GameObject parent, string name, float x, float y)
	{
		// A solid piece with a Rigidbody2D, so it is a moving body rather than fixed scenery.
		GameObject go = Piece (parent, name, x, y, false);
		go.AddComponent<Rigidbody2D> ();
		return go;
	}

	static AudioClip Clip (string name)
	{
		// Each call makes a new blank clip of 4410 samples, one channel at 44100 Hz, which is one
		// tenth of a second. The name is all that sets one clip apart from another.
		return AudioClip.Create (name, 4410, 1, 44100, false);
	}

	static GameObject MainCamera (string name, float x, float y, float z)
	{
		// The tag is what Camera.main looks for.
		GameObject go = Make (name, null, x, y, z);
		go.tag = "MainCamera";
		go.AddComponent<Camera> ();
		return go;
	}

	static GameDataObject PersistedData ()
	{
		// Menu makes this object. When it is not there, the caller gets null instead of a failed
		// GetComponent call.
		GameObject go = GameObject.Find ("PersistedData");
		return go == null ? null : go.GetComponent<GameDataObject> ();
	}

	static TheManScript Man (float x, float y)
	{
		// RunSound and JumpSound are set before TheManScript.Start runs, and Start copies them
		// into its AudioSources. The collider is solid, so the man stands on the ground.
		GameObject go = Make ("TheMan", null, x, y);
		go.AddComponent<Rigidbody2D> ();
		go.AddComponent<BoxCollider2D> ();
		Make ("Light", go).AddComponent<Light> ();
		TheManScript man = go.AddComponent<TheManScript> ();
		man.RunSound = Clip ("Run");
		man.JumpSound = Clip ("Jump");
		return man;
	}

	static void ManButtons (GameObject parent, TheManScript man)
	{
		// Each button is bound to this man.
		Btn (parent, "Left", man.MoveLeft);
		Btn (parent, "Right", man.MoveRight);
		Btn (parent, "Stop", man.StopMoving);
		Btn (parent, "Jump", man.Jump);
		Btn (parent, "Gravity", man.SwitchGravity);
	}

	// the store's panel: in the store scene and inside every level (the vending machine opens it)
	static StoreScript StorePanel (GameObject parent)
	{
		// The script is returned so each caller adds its own Close button: the level and the store
		// scene close the panel through different methods.
		GameObject store = Make ("Store", parent);
		StoreScript script = store.AddComponent<StoreScript> ();
		Label (store, "BalanceText");
		Label (store, "TimeItemText");
		Label (store, "InvincibilityItemText");
		Label (store, "ToggleItemText");
		Btn (store, "BuyTime", script.BuyTimeExtensionItem);
		Btn (store, "BuyInvincibility", script.BuyInvincibilityItem);
		Btn (store, "BuyToggle", script.BuyToggleItem);
		Btn (store, "MineralOffer", script.ShowMoreApps);
		return script;
	}

	// ---- the scenes

	// the first scene: the menu background and music, kept through every scene
	static void Boot ()
	{
		// The menu music source stays silent, with volume 0 and no play on awake. The only
		// AudioListener these builders make is on this object.
		GameObject background = Make ("Background");
		AudioSource menuMusic = background.AddComponent<AudioSource> ();
		menuMusic.clip = Clip ("MenuMusic");
		menuMusic.loop = true;
		menuMusic.playOnAwake = false;
		menuMusic.volume = 0;
		background.AddComponent<AudioListener> ();
		SoundManagerScript sounds = background.AddComponent<SoundManagerScript> ();
		sounds.overClip = Clip ("Over");
		sounds.hoverClip = Clip ("LevelSwitch");
		sounds.clickClip = Clip ("Click");
		background.AddComponent<MenuBackgroundScript> ();
		for (int world = 1; world <= 3; world++) {
			// Two backdrop layers for each of worlds 1 to 3, at depths 20 and 40, behind the
			// objects at z 0.
			Make ("world" + world + "_layer1", background, 0, 0, 20).AddComponent<Renderer> ();
			Make ("world" + world + "_layer2", background, 0, 0, 40).AddComponent<Renderer> ();
		}
		// Music objects exist only for worlds 1 and 2. Both loop and start playing at once, at
		// full volume.
		for (int world = 1; world <= 2; world++) {
			AudioSource music = Make ("BackgroundMusicWorld" + world, background).AddComponent<AudioSource> ();
			music.clip = Clip ("World" + world + "Music");
			music.loop = true;
			music.Play ();
		}
	}

	static void Menu ()
	{
		// PersistedData is made here. Levels read mineral totals from it, and TheManScript reads
		// the sound setting.
		Make ("PersistedData").AddComponent<GameDataObject> ();
		MainCamera ("Main Camera", 0, 0, -10);
		MenuScript menu = Make ("Menu").AddComponent<MenuScript> ();
		GameObject canvas = Make ("Canvas");
		Label (canvas, "Title", "Gravity Bender");
		GameObject play = Btn (canvas, "Play", menu.StartGame);
		// The highlight is a child of the Play button.
		Make ("Highlight", play).AddComponent<RectTransform> ().gameObject.AddComponent<ButtonHighlightScript> ();
		Btn (canvas, "BonusGames", menu.ShowBonusMenu);
		Btn (canvas, "Store", menu.ShowStore);
		Btn (canvas, "Everyplay", menu.OpenEveryplay);
		Btn (canvas, "Quit", menu.QuitGame);
	}

	// the game boards of worlds 1-3: a marker for each level, touched to select it
	static void GameBoard (int world)
	{
		// first is the board's lowest level: world 1 gives 1, world 2 gives 9 and world 3 gives
		// 17. The loop below covers first to first + 7.
		int first = world * 8 - 7;
		MainCamera ("Camera", 0, 3, -8.6f);
		Make ("EventSystem").AddComponent<EventSystem> ();
		GameObject board = Make ("GameBoard");
		GameObject canvas = Make ("Canvas");
		// unlockWorld and hideUnlockScreen start null because only worlds 2 and 3 set them, and
		// world 1 never reaches the buttons that use them. The other four are set in every branch,
		// as C# requires before use.
		UnityAction play, menu, video, moreMinerals, unlockWorld = null, hideUnlockScreen = null;
		if (world == 1) {
			GameBoardWorld1Script script = board.AddComponent<GameBoardWorld1Script> ();
			play = script.StartNextLevel; menu = script.OpenMenu; video = script.ShowVideo; moreMinerals = script.GetMoreMinerals;
			Btn (canvas, "World2", script.GoToWorld2);
		} else if (world == 2) {
			GameBoardWorld2Script script = board.AddComponent<GameBoardWorld2Script> ();
			play = script.StartNextLevel; menu = script.OpenMenu; video = script.ShowVideo; moreMinerals = script.GetMoreMinerals;
			unlockWorld = script.UnlockWorld; hideUnlockScreen = script.HideUnlockScreen;
			Btn (canvas, "World1", script.GoToWorld1);
			Btn (canvas, "World3", script.GoToWorld3);
		} else {
			GameBoardWorld3Script script = board.AddComponent<GameBoardWorld3Script> ();
			play = script.StartNextLevel; menu = script.OpenMenu; video = script.ShowVideo; moreMinerals = script.GetMoreMinerals;
			unlockWorld = script.UnlockWorld; hideUnlockScreen = script.HideUnlockScreen;
			Btn (canvas, "World2", script.GoToWorld2);
			// The space station exists only on world 3's board, at the root.
			Make ("SpaceStation", null, 10, 8, 5).AddComponent<SpaceStationScript> ();
		}
		Btn (canvas, "Menu", menu);

		GameObject levels = Make ("Levels");
		for (int level = first; level < first + 8; level++) {
			// Markers stand 3 units apart, so world 2 puts level 9 at x 0 and level 16 at x 21.
			// They get a 3D BoxCollider, which Physics.Raycast can hit, rather than the 2D kind
			// that Piece adds.
			GameObject marker = Make ("SelectLevel" + level, levels, 3 * (level - first), 0);
			marker.AddComponent<Renderer> ();
			marker.AddComponent<BoxCollider> ();
		}

		Label (canvas, "CompletionText");
		GameObject generic = Make ("Generic", canvas);
		Label (generic, "LevelDataTexts");
		Label (generic, "LevelNumber");
		Label (generic, "CollectedItems");
		Label (generic, "CompletionTime");
		for (int star = 1; star <= 3; star++) {
			// Each star has a lit picture and an unlit picture.
			Picture (generic, "Star" + star + "Lit");
			Picture (generic, "Star" + star + "Unlit");
		}
		Btn (generic, "Play", play);
		// The unlock button is bound to the video method.
		Btn (generic, "UnlockLevelButton", video);

		// World 1 shows the select hint with its arrow; worlds 2 and 3 show the unlock screen
		// instead.
		if (world == 1) {
			Btn (canvas, "GetMoreMineralsButton", moreMinerals);
			GameObject instruction = Label (canvas, "SelectInstruction", "Touch a level to select it").gameObject;
			Make ("Arrow", instruction).AddComponent<RectTransform> ().gameObject.AddComponent<ArrowScript> ();
		} else {
			GameObject unlockScreen = Make ("UnlockScreen", canvas);
			Picture (unlockScreen, "WoodsImage");
			unlockScreen.AddComponent<WorldLockedScript> ();
			Label (unlockScreen, "UnlockText");
			Btn (unlockScreen, "Yes", unlockWorld);
			Btn (unlockScreen, "No", hideUnlockScreen);
			Btn (unlockScreen, "GetMoreMineralsButton", moreMinerals);
		}
	}

	static void LevelPassed ()
	{
		// This scene has only lit stars, three of them, unlike the boards' lit and unlit pairs.
		MainCamera ("Main Camera", 0, 0, -10);
		LevelPassedScript script = Make ("LevelPassed").AddComponent<LevelPassedScript> ();
		GameObject canvas = Make ("Canvas");
		Label (canvas, "Title", "Level passed");
		for (int star = 1; star <= 3; star++) {
			Picture (canvas, "Star" + star + "Lit");
		}
		Label (canvas, "SummaryText");
		Btn (canvas, "NextLevelButton", script.NextLevel);
		Btn (canvas, "Retry", script.RetryLevel);
		Btn (canvas, "GameBoard", script.ShowGameBoard);
		Btn (canvas, "Store", script.OpenStore);
		Btn (canvas, "Menu", script.GoToMenu);
		Btn (canvas, "EarnMineralsButton", script.ShowVideo);
		// Besides the title, this is the only label here with fixed text.
		Label (canvas, "GotMinerals", "100 minerals have been added to your balance");
		GameObject unlocked = Make ("UnlockedBonusGame", canvas);
		Label (unlocked, "InfoText");
		Btn (unlocked, "Yes", script.ShowBonusGamesMenu);
		Btn (unlocked, "No", script.CloseBonusGameUnlockedScreen);
	}

	static void OutOfTime ()
	{
		MainCamera ("Main Camera", 0, 0, -10);
		OutOfTimeScript script = Make ("OutOfTime").AddComponent<OutOfTimeScript> ();
		GameObject canvas = Make ("Canvas");
		Label (canvas, "Title", "Out of time");
		Label (canvas, "SummaryText");
		Btn (canvas, "Retry", script.RetryLevel);
		Btn (canvas, "GameBoard", script.ShowGameBoard);
		Btn (canvas, "Store", script.OpenStore);
		Btn (canvas, "Menu", script.ShowStartMenu);
		Btn (canvas, "EarnMineralsButton", script.ShowVideo);
		Label (canvas, "GotMinerals", "100 minerals have been added to your balance");
	}

	static void Store ()
	{
		MainCamera ("Main Camera", 0, 0, -10);
		// The store scene is the shared panel under a root Canvas, with Close bound to
		// StoreScript.CloseStore.
		StoreScript store = StorePanel (Make ("Canvas"));
		Btn (store.gameObject, "Close", store.CloseStore);
	}

	static void MineralOffers ()
	{
		MainCamera ("Main Camera", 0, 0, -10);
		MineralOffersScript script = Make ("MineralOffers").AddComponent<MineralOffersScript> ();
		GameObject canvas = Make ("Canvas");
		Label (canvas, "CurrentBalance");
		GameObject video = Make ("WatchVideoOffer", canvas);
		Label (video, "Reward1Text", "Watch a short video");
		// The reward amounts are fixed label text here.
		Label (video, "Reward1Amount", "100");
		Btn (video, "Button", script.ShowVideo);
		GameObject install = Make ("InstallGameOffer", canvas);
		Label (install, "Reward2Text", "Install and play a game");
		Label (install, "Reward2Amount", "800");
		Btn (install, "Button", script.ShowMoreApps);
		Label (Make ("InfoPopup", canvas), "InfoText");
		Btn (canvas, "Reload", script.ReloadOffers);
		Btn (canvas, "Back", script.GoBack);
		Btn (canvas, "Menu", script.OpenMenu);
	}

	static void BonusMenu ()
	{
		MainCamera ("Main Camera", 0, 0, -10);
		BonusMenuScript script = Make ("BonusMenu").AddComponent<BonusMenuScript> ();
		GameObject canvas = Make ("Canvas");
		// Index game - 1 pairs Bonus1Button with OpenBonusGame1, and so on up to 4.
		UnityAction[] open = { script.OpenBonusGame1, script.OpenBonusGame2, script.OpenBonusGame3, script.OpenBonusGame4 };
		for (int game = 1; game <= 4; game++) {
			GameObject button = Btn (canvas, "Bonus" + game + "Button", open [game - 1]);
			Label (button, "BonusGame" + game + "DescriptionText", "Bonus game " + game);
		}
		Btn (canvas, "Back", script.MainMenu);
	}

	// bonus games 1 and 3 climb (the ground goes down), 2 and 4 run sideways (the ground goes left);
	// the Multiply... parts are the originals that the scripts copy as the ground moves
	static void BonusGame (int game)
	{
		// Each game's script goes on the camera. The four script types are separate, so each
		// branch takes Retry and Back from its own instance.
		GameObject camera = MainCamera ("Main Camera", 0, 2, -20);
		UnityAction retry, back;
		if (game == 1) {
			BonusGame1Script script = camera.AddComponent<BonusGame1Script> ();
			retry = script.RetryLevel; back = script.ShowGameboard;
		} else if (game == 2) {
			BonusGame2Script script = camera.AddComponent<BonusGame2Script> ();
			retry = script.RetryLevel; back = script.ShowGameboard;
		} else if (game == 3) {
			BonusGame3Script script = camera.AddComponent<BonusGame3Script> ();
			retry = script.RetryLevel; back = script.ShowGameboard;
		} else {
			BonusGame4Script script = camera.AddComponent<BonusGame4Script> ();
			retry = script.RetryLevel; back = script.ShowGameboard;
		}
		TheManScript man = Man (0, 0);

		GameObject ground = Make ("Ground");
		// Games 1 and 3 get two side walls, 14 units apart at x -5 and 9. Games 2 and 4 get five
		// border sections 20 units apart in y, from 0 to 80, each with a top and a bottom 12 units
		// apart.
		if (game == 1 || game == 3) {
			GameObject borders = Make ("Borders", ground);
			Piece (borders, "LeftBorder", -5, 0, false);
			Piece (borders, "RightBorder", 9, 0, false);
		} else {
			string[] names = { "MultiplyBorders", "MultiplyBordersWithSpikes1", "MultiplyBordersWithSpikes2", "MultiplyBordersWithLaser1", "MultiplyBordersWithLaser2" };
			for (int i = 0; i < names.Length; i++) {
				GameObject borders = Make (names [i], ground, 0, 20 * i);
				Piece (borders, "Top", 0, 6, false);
				Piece (borders, "Bottom", 0, -6, false);
				// The names decide the extras: the two Spikes sections get a spike strip near the
				// bottom, the two Laser sections get a laser shooter, and plain MultiplyBorders
				// gets neither.
				if (names [i].IndexOf ("Spikes") != -1) {
					Piece (borders, "Spikes", 0, -5, true).AddComponent<SpikeGroundScript> ();
				}
				if (names [i].IndexOf ("Laser") != -1) {
					Laser (borders, 0, 0);
				}
			}
		}
		Piece (ground, "MultiplyBrick", 2, -2, false);
		// The spikes are a trigger child half a unit above the spike brick.
		Piece (Piece (ground, "MultiplySpikeBrick", 30, -2, false), "Spikes", 0, 0.5f, true).AddComponent<SpikeGroundScript> ();
		// The coin brick carries one mineral of value 1, one unit above it.
		Mineral (Piece (ground, "MultiplyCoinBrick", 34, -2, false), "Mineral", 0, 1, 1);
		// Only bonus game 3 has a spike bug brick.
		if (game == 3) {
			SpikeBug (Piece (ground, "MultiplySpikeBugBrick", 38, -2, false), 0, 1);
		}

		GameObject canvas = Make ("Canvas");
		Label (canvas, "HeightText");
		Label (canvas, "MineralsText");
		ManButtons (Make ("GameButtons", canvas), man);
		GameObject results = Make ("Results", canvas);
		Label (results, "ResultText");
		Btn (results, "Retry", retry);
		Btn (results, "Back", back);
	}

	// ---- level objects that the bonus games share with the levels

	static CoinScript Mineral (GameObject parent, string name, float x, float y, int value)
	{
		// The mineral is a trigger, so the man passes through it. COIN_VALUE is what it is worth.
		GameObject coin = Piece (parent, name, x, y, true);
		Make ("Coin", coin).AddComponent<Renderer> ();
		CoinScript script = coin.AddComponent<CoinScript> ();
		script.COIN_VALUE = value;
		script.CollectSound = Clip ("Collect");
		return script;
	}

	static void Laser (GameObject parent, float x, float y)
	{
		// The laser shooter is a trigger with a Cube child for its look.
		GameObject laser = Piece (parent, "LaserShooter", x, y, true);
		Make ("Cube", laser).AddComponent<Renderer> ();
		laser.AddComponent<LaserShooterScript> ().LaserSound = Clip ("Laser");
	}

	static void SpikeBug (GameObject parent, float x, float y)
	{
		GameObject bug = Body (parent, "SpikeBug", x, y);
		Make ("BugSpikes", bug).AddComponent<Renderer> ();
		Make ("vihulainen", bug).AddComponent<Renderer> ();
		SpikeBugScript script = bug.AddComponent<SpikeBugScript> ();
		// The bug's bounds are 2 units on either side of the x it is given; at x 80 in a level,
		// that is 78 to 82.
		script.MIN_X = x - 2;
		script.MAX_X = x + 2;
	}
}
