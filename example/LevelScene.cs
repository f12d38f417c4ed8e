// The placeholder scene of levels 1-24 (one builder): the Main Camera with TheGameScript, the man, the
// level's minerals, one of each level object on the ground, the screens that TheGameScript shows, and in
// level 1 the helper with its steps.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	/// <summary>
	/// The same value places the man and becomes TheGameScript.ORIG_MAN_POSITION, so the two start
	/// equal.
	/// </summary>
	public static readonly Vector3 ManStart = new Vector3 (0, 1, 0);

	/// <summary>
	/// Registered once for each of level1 to level24 by RegisterAll. Every button below is bound at
	/// build time to a method of the one TheGameScript on the camera, or of the man, so those
	/// objects must exist before the canvas is made.
	/// </summary>
	static void Level (int level)
	{
		// The name matters: TheManScript.SwitchGravity finds "Main Camera" and looks on it for
		// TheGameScript to tell it which way gravity points.
		GameObject camera = MainCamera ("Main Camera", 0, 2.2f, -10);
		camera.AddComponent<Light> ();
		TheGameScript game = camera.AddComponent<TheGameScript> ();
		game.CURRENT_LEVEL = level;
		game.ORIG_MAN_POSITION = ManStart;
		TheManScript man = Man (ManStart.x, ManStart.y);

		// The ground sits at the root at the origin and is solid. Every level object is its child,
		// so the x values in LevelObjects are offsets from it.
		LevelObjects (Piece (null, "Ground", 0, 0, false));
		// With no PersistedData object in the scene the total is 0 and no minerals are made.
		Minerals (level);

		GameObject canvas = Make ("Canvas");
		Label (canvas, "CoinsText");
		Label (canvas, "TimeLeftText");
		Label (canvas, "BigText");
		Label (canvas, "InvincibleText");
		// Only this label gets fixed text here; the others start empty.
		Label (canvas, "TapToSkipText", "Tap to skip");

		GameObject buttons = Make ("GameButtons", canvas);
		ManButtons (buttons, man);
		Btn (buttons, "SpecialsButton", game.ToggleSpecials);
		Btn (buttons, "PauseButton", game.OpenPauseMenu);

		GameObject specials = Make ("Specials", canvas);
		Label (specials, "TimeItemsLeft");
		Label (specials, "InvincibilityItemsLeft");
		Label (specials, "ToggleItemsLeft");
		Btn (specials, "UseTimeItem", game.UseTimeItem);
		Btn (specials, "UseInvincibilityItem", game.TimedInvincibility);
		Btn (specials, "UseToggleItem", game.ToggleAllSwitches);
		Btn (specials, "CloseSpecials", game.HideSpecials);

		GameObject found = Make ("FoundSpecials", canvas);
		Label (found, "MainText");
		Label (found, "TimeItems");
		Label (found, "InvincibilityItems");
		Label (found, "ToggleItems");
		Btn (found, "OK", game.HidePouch);

		GameObject suggest = Make ("SpecialsSuggest", canvas);
		Label (suggest, "MainText");
		// The suggestion panel and the computer panel send Yes and No to the same two methods, so
		// this wiring does not tell the panels apart.
		Btn (suggest, "Yes", game.AcceptSuggestion);
		Btn (suggest, "No", game.DontAcceptSuggestion);

		GameObject computer = Make ("ComputerOffer", canvas);
		Label (computer, "MainText", "The computer offers you a short video\nWatch it and earn 100 minerals?");
		Btn (computer, "Yes", game.AcceptSuggestion);
		Btn (computer, "No", game.DontAcceptSuggestion);
		Btn (computer, "MoreApps", game.ShowMoreAppsIfAvailable);

		// StorePanel makes the buy buttons. Only Close differs: here it goes to
		// TheGameScript.CloseStore, while in the store scene it goes to StoreScript.CloseStore.
		Btn (StorePanel (canvas).gameObject, "Close", game.CloseStore);

		GameObject pause = Make ("PauseMenu", canvas);
		Label (pause, "TotalMineralsText");
		// Each sound has two buttons, one for on and one for off, and both call the same toggle.
		Btn (pause, "SfxButton", game.ToggleSfx);
		Btn (pause, "SfxIsOffButton", game.ToggleSfx);
		Btn (pause, "MusicButton", game.ToggleMusic);
		Btn (pause, "MusicIsOffButton", game.ToggleMusic);
		Btn (pause, "Resume", game.ClosePauseMenu);
		Btn (pause, "Restart", game.ResetLevel);
		Btn (pause, "MainMenu", game.BackToMainMenu);

		if (level == 1) {
			LevelOneHelper ();
		}
	}

	// minerals worth the level's totalcoins (as GameDataObject.CreateLevelData sets it), in five coins
	static void Minerals (int level)
	{
		GameDataObject data = PersistedData ();
		// The cast drops any fraction of the stored number.
		int total = data == null || data.LEVELS_DATA == null ? 0 : (int)data.LEVELS_DATA ["level" + level] ["totalcoins"].n;
		// At most five coins share the total. For 12, that gives five coins worth 12 / 5 = 2 each,
		// and the first 12 % 5 = 2 get one more, so 3, 3, 2, 2, 2. A total of 0 gives no coins, so
		// the loop never divides by zero.
		int count = System.Math.Min (total, 5);
		GameObject coins = Make ("Coins");
		for (int i = 1; i <= count; i++) {
			// Coins go to the left of the man, 3 units apart from x -3 to -15, at height 3, clear
			// of the level objects on the right.
			Mineral (coins, "Coin" + i, -3 * i, 3, total / count + (i <= total % count ? 1 : 0));
		}
	}

	// one of each level object, 4 units apart to the right of the man
	static void LevelObjects (GameObject ground)
	{
		// Each switch box stands 4 units to the left of the object it works, between that object
		// and the man.
		GameObject door = Piece (ground, "Door", 8, 1, false);
		Make ("laserfence", door).AddComponent<Renderer> ();
		door.AddComponent<DoorScript> ().OpenDoorSound = Clip ("OpenDoor");
		SwitchBox (ground, "SwitchBox1", 4, door);

		GameObject wall = Piece (ground, "TurningWall", 16, 1, false);
		Make ("TheBrick", wall).AddComponent<Renderer> ();
		wall.AddComponent<TurningWallScript> ().MovingSound = Clip ("Moving");
		SwitchBox (ground, "SwitchBox2", 12, wall);

		// the locking switch box, given the electricity box, electrifies the door that SwitchBox3 opens
		GameObject electricDoor = Piece (ground, "ElectricDoor", 24, 1, false);
		Make ("laserfence", electricDoor).AddComponent<Renderer> ();
		DoorScript doorScript = electricDoor.AddComponent<DoorScript> ();
		doorScript.OpenDoorSound = Clip ("OpenDoor");
		// The door starts unelectrified. The locking switch box below names it as
		// ELECTRIFY_ELEMENT_1.
		doorScript.IS_ELECTRIFIED = false;
		SwitchBox (ground, "SwitchBox3", 20, electricDoor);
		GameObject locking = Piece (ground, "LockingSwitchBox", 28, 1, true);
		locking.AddComponent<LockingSwitchBoxScript> ().ELECTRIFY_ELEMENT_1 = electricDoor;
		GameObject box = Body (ground, "ElectricityBox", 32, 1);
		Make ("Light", box).AddComponent<Light> ();
		box.AddComponent<ElectricityBoxScript> ();

		Body (ground, "Ball", 36, 1);
		GameObject fragile = Piece (ground, "FragileWall", 40, 1, false);
		Make ("Wall", fragile).AddComponent<Renderer> ();
		GameObject pieces = Make ("WallPieces", fragile);
		Make ("PieceBody1", pieces).AddComponent<Rigidbody2D> ();
		Make ("PieceBody2", pieces).AddComponent<Rigidbody2D> ();
		fragile.AddComponent<FragileWallScript> ();

		Piece (ground, "MovingGround", 44, 1, true).AddComponent<MovingGroundScript> ();
		Body (ground, "Crate", 48, 1).AddComponent<CrateScript> ().HitGroundSound = Clip ("CrateHit");
		Piece (ground, "Spikes", 52, 1, true).AddComponent<SpikeGroundScript> ();
		Piece (ground, "AutomaticSpikes", 56, 1, true).AddComponent<AutomaticSpikesScript> ();

		// The shooter is a bare holder with no renderer or collider, made with Make rather than
		// Piece; its cube and arrow sit at its origin.
		GameObject shooter = Make ("Shooter", ground, 60, 1);
		Piece (shooter, "Cube", 0, 0, true);
		GameObject arrow = Piece (shooter, "Arrow", 0, 0, true);
		// Being kinematic, the arrow is not pushed by gravity or collisions in Unity.
		arrow.AddComponent<Rigidbody2D> ().isKinematic = true;
		arrow.AddComponent<ShooterScript> ().ShooterSound = Clip ("Shoot");

		Laser (ground, 64, 1);
		Body (ground, "SpikeBall", 68, 1).AddComponent<SpikeBallScript> ().HitGroundSound = Clip ("SpikeBallHit");
		Body (ground, "SnowBall", 72, 1).AddComponent<SnowBallScript> ().HitGroundSound = Clip ("SnowBallHit");
		Body (ground, "Triangle", 76, 1).AddComponent<TriangleScript> ().SlidingSound = Clip ("Sliding");
		SpikeBug (ground, 80, 1);
		Piece (ground, "Pouch", 84, 1, true).AddComponent<PouchScript> ();
		GameObject computer = Piece (ground, "Computer", 88, 1, true);
		Make ("TheComputer", computer).AddComponent<Renderer> ();
		computer.AddComponent<ComputerScript> ();
		Piece (ground, "VendingMachine", 92, 1, true).AddComponent<VendingMachineScript> ();
		// The window has a renderer but no collider, so nothing touches it. AddComponent's result
		// leads back to the same object for InvisibleScript.
		Make ("Window", ground, 96, 2).AddComponent<Renderer> ().gameObject.AddComponent<InvisibleScript> ();
	}

	/// <summary>
	/// Switch boxes are solid and sit at height 0.5. The ElectricityLight child has no component,
	/// and TARGET_WALL is the object the switch works.
	/// </summary>
	static void SwitchBox (GameObject ground, string name, float x, GameObject target)
	{
		GameObject box = Piece (ground, name, x, 0.5f, false);
		Make ("ElectricityLight", box);
		SwitchScript script = box.AddComponent<SwitchScript> ();
		script.TARGET_WALL = target;
		script.ElectricityOnSound = Clip ("ElectricityOn");
	}

	// level 1: the hints, the dimmer behind them, and the steps that show them as the man comes by
	static void LevelOneHelper ()
	{
		// TheManScript looks up HelperCanvas by this name after each move, jump and gravity
		// switch. In other levels that lookup finds nothing, so the Helper calls are skipped. The
		// labels exist before Helper is added.
		GameObject helper = Make ("HelperCanvas");
		Label (helper, "Move", "Tap left or right to run");
		Label (helper, "ChangeGravity", "Tap gravity to turn gravity upside down");
		Label (helper, "JumpHelp", "Tap jump to jump");
		Label (helper, "SpecialItems", "Tap specials to open the special items");
		Label (helper, "SpecialItemsClose", "Close the special items");
		helper.AddComponent<Helper> ();
		Picture (null, "DimmerCanvas");
		GameObject steps = Make ("HelperSteps");
		for (int step = 1; step <= 8; step++) {
			// Step n goes at x 2 + 4n, so step 1 is at 6 and step 8 at 34. All steps are triggers
			// at height 4, numbered 1 to 8 in STEP.
			Piece (steps, "Step" + step, 2 + 4 * step, 4, true).AddComponent<HelperStep> ().STEP = step;
		}
	}
}
