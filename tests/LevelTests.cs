// Playing a level: level 1 entered from the first start's game board, played as typed.
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test enters level 1 from a new game's main menu through Level. The properties below look
/// their objects up on every use, so they follow the scene after a Restart or reload.
/// </summary>
public class LevelTests : GameTest
{
	static Transform Man { get { return GameObject.Find("TheMan").transform; } }

	static Transform Cam { get { return GameObject.Find("Main Camera").transform; } }

	/// <summary>
	/// Takes the man's looping AudioSource as the run sound; First throws if none loops.
	/// </summary>
	static bool RunSound { get { return Man.GetComponentsInChildren<AudioSource>().First(a => a.loop).isPlaying; } }

	static AudioSource Music { get { return GameObject.Find("BackgroundMusicWorld1").GetComponent<AudioSource>(); } }

	// the object stops the man: its 2D collider is there and enabled
	static bool Solid(string name)
	{
		Collider2D collider = GameObject.Find(name).GetComponent<Collider2D>();
		return collider != null && collider.enabled;
	}

	static int Items(string item) { return (int)PDO.ITEMS_DATA[item].n; }

	// from the main menu into level 1, then the commands
	string Level(params string[] commands)
	{
		// Play on the main menu opens the board, the touch selects level 1, and the second Play
		// starts it.
		Play("tap Play", "touch SelectLevel1", "tap Play");
		return Play(commands);
	}

	static void Near(Vector3 expected, Vector3 actual) { Assert.True(Vector3.Distance(expected, actual) < 0.01f, expected + " != " + actual); }

	[Fact]
	public void AllMineralsClearTheLevelTheCameraZoomsTheRecordIsSavedAndLevelPassedOpens()
	{
		string screen = Level("wait 1");
		// Level 1 needs 15 minerals, and Coin1 gives 5.
		Assert.Contains("TimeLeftText: Time left 16:38", screen);
		Assert.Contains("CoinsText: Minerals required 15", screen);
		Assert.Contains("CoinsText: Minerals required 10", Play("hit Coin1"));
		Assert.Equal(5, Minerals);
		// The five coins give 23 in all and clear the level at once.
		screen = Play("hit Coin2", "hit Coin3", "hit Coin4", "hit Coin5");
		Assert.Contains("CoinsText: Minerals required 0", screen);
		Assert.Contains("BigText: Level cleared!", screen);
		Assert.Equal(23, Minerals);
		// For one second the game stays in level1 while the camera zooms, with field of view below
		// 40.
		Play("wait 1");
		Assert.Equal("level1", Host.CurrentScene);
		Assert.True(Cam.GetComponent<Camera>().fieldOfView < 40);
		Assert.Contains("== scene levelpassed", Play("wait 5"));
		// After the prefs are reloaded, the 1 s clearance time and the 23 minerals are still
		// stored.
		Restart();
		Assert.Equal(1, (int)PDO.LEVELS_DATA["level1"]["completiontime"].n);
		Assert.Equal(23, (int)PDO.LEVELS_DATA["level1"]["collectedobjects"].n);
		Assert.Equal(23, Minerals);
	}

	[Fact]
	public void TheControlsMoveJumpAndSwitchGravityAndTheCameraFollowsUpsideDownToo()
	{
		Level("tap Right");
		Rigidbody2D body = Man.GetComponent<Rigidbody2D>();
		// Right gives 5 units a second and starts the run sound. Left gives -5 and mirrors the man
		// through a negative x scale.
		Assert.Equal(5, body.velocity.x);
		Assert.True(RunSound);
		Play("tap Left");
		Assert.Equal(-5, body.velocity.x);
		Assert.True(Man.localScale.x < 0);
		Play("tap Stop", "tap Jump");
		// Stop, then Jump, gives a straight (0, 8) and silences the run sound.
		Assert.Equal(new Vector2(0, 8), body.velocity);
		Assert.False(RunSound);
		Play("put TheMan 10 5", "wait 1");
		// The camera sits 3 above the man at z -7, pitched 22 degrees: a man at (10, 5) gives (10,
		// 8, -7).
		Near(new Vector3(10, 8, -7), Cam.position);
		Assert.Equal(22, Cam.localEulerAngles.x, 1);

		// Gravity points world gravity up and flips the man on y. The camera moves 3 below him, to
		// (10, 2, -7), pitched 338, that is -22, and Jump now pushes down.
		Play("tap Gravity", "wait 1");
		Assert.True(Physics2D.gravity.y > 0);
		Assert.True(Man.localScale.y < 0);
		Near(new Vector3(10, 2, -7), Cam.position);
		Assert.Equal(338, Cam.localEulerAngles.x, 1);
		Play("tap Jump");
		Assert.Equal(-8, body.velocity.y);
	}

	[Fact]
	public void EachHazardSaysWhatHitTheManAndSendsHimBackToTheStart()
	{
		// Each row holds the expected message, then the commands that deliver the hit. The bug
		// needs 2 s first, and the arrow is fired by leaving the shooter's cube.
		string[][] hazards = {
			new[] { "You hit the spikes", "hit Spikes" },
			new[] { "You hit the spikes", "hit AutomaticSpikes" },
			new[] { "You hit the spikes", "hit SpikeBall 0 -5" },
			new[] { "You hit the spikes", "wait 2", "hit SpikeBug" },
			new[] { "Arrow hit you", "leave Shooter/Cube with Arrow", "hit Arrow" },
			new[] { "You got hit by laser", "hit LaserShooter" },
		};
		foreach (string[] hazard in hazards)
		{
			// A new game for each row keeps one hazard's state out of the next.
			Restart();
			// The man is moved off the start first, so his return to it can be seen.
			Level("put TheMan 20 1");
			Assert.Contains("BigText: " + hazard[0], Play(hazard.Skip(1).ToArray()));
			Play("wait 2");
			Assert.Equal(Scenes.ManStart, Man.position);
		}
	}

	[Fact]
	public void HoldingInvincibilityTheManMayUseOneForTenHarmlessSecondsOrRefuseAndGoBack()
	{
		Level();
		// Items written straight into the data are offered when the spikes hit, and the game
		// pauses.
		PDO.ITEMS_DATA.SetField("invincibility", 2);
		string screen = Play("put TheMan 20 1", "hit Spikes");
		Assert.Contains("You hit the spikes, but you have / 2 timed invincibility item(s)", screen);
		Assert.Equal(0, Time.timeScale);
		// Yes spends one item for 10 s, during which spikes and the laser leave no message and the
		// man keeps x 20.
		Assert.Contains("InvincibleText: Invincibility left 00:10", Play("tap Yes"));
		Assert.Equal(1, Items("invincibility"));
		screen = Play("hit Spikes", "hit LaserShooter", "wait 1");
		Assert.DoesNotContain("BigText", screen);
		Assert.DoesNotContain("MainText", screen);
		Assert.Equal(20, Man.position.x);
		Assert.DoesNotContain("Invincibility left", Play("wait 11"));

		// Refusing the last item gets the man hit and sent back, and he keeps the item.
		Assert.Contains("1 timed invincibility item(s)", Play("hit Spikes"));
		Assert.Contains("BigText: You got hit!", Play("tap No"));
		Play("wait 2");
		Assert.Equal(Scenes.ManStart, Man.position);
		Assert.Equal(1, Items("invincibility"));
	}

	[Fact]
	public void TheManOutOfTheLevelComesBackToTheStartWithGravityTurnedBack()
	{
		// Dropping below -41 with gravity reversed brings the man back to the start, with gravity,
		// his y scale and the camera's pitch all turned back. A y of 39 is inside the level, and
		// 41 is out.
		Level("tap Gravity", "put TheMan 5 -41", "wait 1");
		Assert.Equal(Scenes.ManStart, Man.position);
		Assert.True(Physics2D.gravity.y < 0);
		Assert.True(Man.localScale.y > 0);
		Assert.Equal(22, Cam.localEulerAngles.x, 1);
		Play("put TheMan 5 39", "wait 1");
		Assert.Equal(39, Man.position.y);
		Play("put TheMan 5 41", "wait 1");
		Assert.Equal(Scenes.ManStart, Man.position);
	}

	[Fact]
	public void OutOfTimeAWholeVideoGivesFortySecondsAndRefusingItEndsOnTheOutOfTimeScreen()
	{
		// key q followed by 1.5 s runs the clock to zero.
		string screen = Level("wait 1", "key q", "wait 1.5");
		Assert.Contains("Time left 00:00", screen);
		Assert.Contains("You ran out of time /  / Watch a short video and get more time", screen);
		// a video closed early gives no time, and the offer comes again
		screen = Play("skipad", "tap Yes");
		Assert.Contains("Time left 00:00", screen);
		Assert.Contains("You have to watch the whole video", screen);
		Assert.Contains("You ran out of time", Play("tap OK", "wait 1"));
		// A whole video adds 40 s and the clock runs on, with no minerals found.
		Assert.Contains("Time left 00:40", Play("tap Yes"));
		Assert.Contains("Time left 00:39", Play("wait 1"));
		Assert.Equal(0, Minerals);
		Assert.Contains("BigText: Time is up", Play("key q", "wait 1.5", "tap No"));
		Assert.Contains("== scene outoftime", Play("wait 5"));
		// the level ended once, and not passed
		Assert.Equal(1, PDO.CURRENT_ROUND);
		Assert.Equal(1, PDO.NEXT_LEVEL);
	}

	[Fact]
	public void OutOfTimeATimeItemIsOfferedFirstAndWithNoOfferTimeIsUpButFoundMineralsPass()
	{
		// With no video to offer and no item, no offer appears. The three coins reach the 15
		// needed, so the level passes anyway.
		Play("novideos");
		string screen = Level("hit Coin1", "hit Coin2", "hit Coin3", "key q", "wait 1.5");
		Assert.Contains("BigText: Time is up", screen);
		Assert.DoesNotContain("MainText", screen);
		Assert.Contains("== scene levelpassed", Play("wait 5"));

		Restart();
		Level();
		// A held time item is offered before any video, and Yes spends it for 40 s.
		PDO.ITEMS_DATA.SetField("moretime", 1);
		Assert.Contains("Time is up, but you still have / 1 time extension item(s)", Play("key q", "wait 1.5"));
		Assert.Contains("Time left 00:40", Play("tap Yes"));
		Assert.Equal(0, Items("moretime"));
	}

	[Fact]
	public void TheSpecialsMenuCountsTheItemsAndEachUseTakesOne()
	{
		Level("wait 1");
		foreach (string item in new[] { "moretime", "invincibility", "toggleswitches" })
			PDO.ITEMS_DATA.SetField(item, 1);
		// The specials menu lists each count and pauses the game.
		string screen = Play("tap SpecialsButton");
		Assert.Contains("TimeItemsLeft: 1\nInvincibilityItemsLeft: 1\nToggleItemsLeft: 1", screen);
		Assert.Equal(0, Time.timeScale);
		screen = Play("tap UseTimeItem");
		// The time item adds 40 s, taking 16:38 to 17:18, then closes the menu and resumes play.
		Assert.Contains("Time left 17:18", screen);
		Assert.DoesNotContain("UseTimeItem", screen);
		Assert.Equal(1, Time.timeScale);
		Assert.Contains("Invincibility left 00:10", Play("tap SpecialsButton", "tap UseInvincibilityItem"));
		Play("tap SpecialsButton", "tap UseToggleItem");
		// The toggle item removes the door, the turning wall and the electric door.
		Assert.Null(GameObject.Find("Door"));
		Assert.Null(GameObject.Find("TurningWall"));
		Assert.Null(GameObject.Find("ElectricDoor"));
		Assert.Contains("TimeItemsLeft: 0\nInvincibilityItemsLeft: 0\nToggleItemsLeft: 0", Play("tap SpecialsButton"));
	}

	[Fact]
	public void WithNoItemsLeftTheSpecialsDoNothing()
	{
		// With nothing held, each use is ignored: the menu stays open, the clock keeps 16:38 and
		// the count stays at 0.
		string screen = Level("wait 1", "tap SpecialsButton", "tap UseTimeItem", "tap UseInvincibilityItem", "tap UseToggleItem");
		Assert.Contains("Time left 16:38", screen);
		Assert.DoesNotContain("Invincibility left", screen);
		Assert.Contains("CloseSpecials", screen);
		Assert.NotNull(GameObject.Find("Door"));
		Assert.Equal(0, Items("moretime"));
	}

	[Fact]
	public void SwitchBoxesElectricityTheFragileWallAndMovingGroundAnswerWhatTouchesThem()
	{
		// Both boxes pressed let the man through the door and the turning wall, and leaving the
		// boxes makes both solid again.
		Level("hit SwitchBox1", "hit SwitchBox2", "wait 0.5");
		Assert.False(Solid("Door"));
		Assert.False(Solid("TurningWall"));
		Play("leave SwitchBox1", "leave SwitchBox2", "wait 0.5");
		Assert.True(Solid("Door"));
		Assert.True(Solid("TurningWall"));

		// SwitchBox3's door has no electricity until the electricity box reaches the locking switch box
		Play("hit SwitchBox3", "wait 0.5");
		Assert.True(Solid("ElectricDoor"));
		// Once the electricity box rests on the locking box its light comes on, and SwitchBox3
		// then opens the electric door.
		Play("leave SwitchBox3", "hit LockingSwitchBox with ElectricityBox", "wait 0.5", "hit SwitchBox3", "wait 0.5");
		Assert.False(Solid("ElectricDoor"));
		Assert.True(GameObject.Find("ElectricityBox").GetComponentInChildren<Light>().enabled);

		// A ball at speed 1 leaves the fragile wall standing. At 5 the wall breaks and Wall gives
		// way to WallPieces.
		Play("hit FragileWall with Ball 1 0");
		Assert.True(Solid("FragileWall"));
		Play("hit FragileWall with Ball 5 0");
		Assert.False(Solid("FragileWall"));
		Assert.Null(GameObject.Find("Wall"));
		Assert.NotNull(GameObject.Find("WallPieces"));

		// The ground carries the man and the crate more than 1 unit in 0.5 s. Once the man leaves
		// it, he stays where it took him.
		Play("hit MovingGround", "hit MovingGround with Crate");
		Transform ground = GameObject.Find("MovingGround").transform, crate = GameObject.Find("Crate").transform;
		Vector3 start = ground.position, man = Man.position, crateStart = crate.position;
		Play("wait 0.5");
		Vector3 moved = ground.position - start;
		Assert.True(moved.x > 1);
		Near(man + moved, Man.position);
		Near(crateStart + moved, crate.position);
		Play("leave MovingGround", "wait 0.5");
		Near(man + moved, Man.position);
	}

	[Fact]
	public void APouchGivesMineralsTheVendingMachineOpensTheStoreAndTheComputerOffersAVideo()
	{
		// A pouch gives between 10 and 25 minerals, and the message shows the amount.
		string screen = Level("hit Pouch");
		int found = Minerals;
		Assert.InRange(found, 10, 25);
		Assert.Contains("MainText: You found " + found + " minerals", screen);
		Play("tap OK");
		Assert.Equal(1, Time.timeScale);

		// The vending machine opens the store, pausing the game. Close resumes play, and Jump
		// works again.
		screen = Play("hit VendingMachine");
		Assert.Contains("BalanceText: Your balance is " + found, screen);
		Assert.Contains("buttons: BuyTime, BuyInvincibility, BuyToggle, MineralOffer, Close\n", screen);
		Assert.Equal(0, Time.timeScale);
		Play("tap Close", "tap Jump");
		Assert.Equal(1, Time.timeScale);
		Assert.Equal(8, Man.GetComponent<Rigidbody2D>().velocity.y);

		Assert.Contains("The computer offers you a short video", Play("hit Computer"));
		Assert.Contains("100 minerals have been added to your balance", Play("tap Yes"));
		Assert.Equal(found + 100, Minerals);
	}

	[Fact]
	public void WithoutAVideoTheComputerOffersMoreAppsAndWithoutEitherItIsBusy()
	{
		// With neither a video nor more apps, the computer is busy. After OK, 10.5 s and a second
		// nomoreapps it offers more apps, and Yes returns to play.
		Play("novideos", "nomoreapps");
		Assert.Contains("The computer is running / a virus scan", Level("hit Computer"));
		Play("tap OK", "wait 10.5", "nomoreapps");
		Assert.Contains("The computer has an unbelievable offer available!", Play("hit Computer"));
		Assert.Equal(0, Time.timeScale);
		string screen = Play("tap Yes");
		Assert.DoesNotContain("unbelievable", screen);
		Assert.Contains("Jump", screen);
		Assert.Equal(1, Time.timeScale);
	}

	[Fact]
	public void ThePauseMenuShowsTheMineralsTurnsSoundAndMusicOverKeepsThemAndRestartsOrLeaves()
	{
		// Pausing shows the total and stops time, while the music keeps playing. Turning both
		// settings off stops the music, and afterwards the running man is silent.
		string screen = Level("hit Coin1", "tap PauseButton");
		Assert.Contains("TotalMineralsText: You have 5 minerals", screen);
		Assert.Contains("SfxButton, MusicButton", screen);
		Assert.Equal(0, Time.timeScale);
		Assert.True(Music.isPlaying);
		Assert.Contains("SfxIsOffButton, MusicIsOffButton", Play("tap SfxButton", "tap MusicButton"));
		Assert.False(Music.isPlaying);
		Assert.DoesNotContain("TotalMineralsText", Play("tap Resume", "tap Right"));
		Assert.Equal(1, Time.timeScale);
		Assert.False(RunSound);

		// The off settings survive a Restart. Turning them back on restarts the music and saves
		// "True" under sfx.
		Restart();
		Assert.Contains("SfxIsOffButton, MusicIsOffButton", Level("hit Coin1", "tap PauseButton"));
		Assert.False(Music.isPlaying);
		Assert.Contains("SfxButton, MusicButton", Play("tap SfxIsOffButton", "tap MusicIsOffButton"));
		Assert.True(Music.isPlaying);
		Assert.True(PDO.SFX_ON && PDO.MUSIC_ON);
		Assert.Equal("True", PlayerPrefs.GetString("sfx"));

		// Restart reloads the level with Coin1 back and 15 needed.
		Assert.Contains("Minerals required 15", Play("tap Restart", "wait 1"));
		Assert.NotNull(GameObject.Find("Coin1"));
		Assert.Contains("== scene thegame", Play("tap PauseButton", "tap MainMenu"));
	}

	[Fact]
	public void LevelOnesHelperStepsShowHintsPausingAndTheMatchingControlHidesThem()
	{
		Level();
		// Shows expects the hint to appear with the dimmer and time stopped; Hides expects both
		// gone and time running.
		void Shows(string command, string hint)
		{
			string screen = Play(command);
			Assert.Contains(hint, screen);
			Assert.Contains("images: DimmerCanvas", screen);
			Assert.Equal(0, Time.timeScale);
		}
		void Hides(string command, string hint)
		{
			string screen = Play(command);
			Assert.DoesNotContain(hint, screen);
			Assert.DoesNotContain("DimmerCanvas", screen);
			Assert.Equal(1, Time.timeScale);
		}
		Shows("hit Step1", "Move: Tap left or right");
		// Jump leaves the move hint up, and only Right dismisses it.
		Shows("tap Jump", "Move: ");
		Hides("tap Right", "Move: ");
		Shows("hit Step2", "ChangeGravity: Tap gravity");
		Hides("tap Gravity", "ChangeGravity: ");
		Shows("hit Step3", "JumpHelp: Tap jump");
		Hides("tap Jump", "JumpHelp: ");
		Shows("hit Step4", "SpecialItems: Tap specials");
		// Tapping specials swaps the specials hint for the close hint.
		Shows("tap SpecialsButton", "SpecialItemsClose: Close the special items");
		Hides("tap CloseSpecials", "SpecialItemsClose: ");
		// Step6 brings the gravity hint back, while a second hit on Step1 shows nothing.
		Shows("hit Step6", "ChangeGravity: ");
		Hides("tap Gravity", "ChangeGravity: ");
		Hides("hit Step1", "Move: ");
	}
}
