// After a level: the level passed and out of time screens, the bonus menu and games, the menu
// background and its sounds, and the animated pieces, played from the start.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test starts a new game on its own PlayerPrefs file, so progress written here through PDO
/// lasts for that test only, and Restart reloads whatever PDO.SaveData stored.
/// </summary>
public class AfterLevelTests : GameTest
{
	// from the menu, the level's board and the level, its world open and the level unlocked
	string StartLevel(int level, float before = 1)
	{
		// Writes the unlocks and the selection straight into the persisted data, so any level can
		// be started from a new game without playing the earlier ones.
		PDO.LEVELS_DATA["level" + level].SetField("unlocked", true);
		PDO.WORLDS_DATA.SetField("world2", 1);
		PDO.WORLDS_DATA.SetField("world3", 1);
		PDO.LAST_SELECTED_LEVEL = level;
		// The first Play leaves the main menu for the game board, and the second starts the
		// selected level. before is how long the level runs before EndLevel, and it becomes the
		// clearance time: 3 gives 00:03.
		return Play("wait 1", "tap Play", "tap Play", "wait " + before);
	}

	// the man finds the first minerals, with fewer than five the time runs out; the next scene's first frames
	string EndLevel(int coins)
	{
		// Keeps the level's scene name so the frame loop below can tell when the game has moved
		// on.
		string level = Host.CurrentScene;
		// Coins are hit in order, so a count of 3 means Coin1 to Coin3.
		for (int i = 1; i <= coins; i++) Play("hit Coin" + i);
		// Fewer than five coins don't clear the level, so the clock is run out and the offer of
		// more time is refused. Whether the level then passes depends on the minerals found, as
		// level 4 with three coins shows.
		if (coins < 5) Play("key q", "wait 1.5", "tap No");
		// The next scene arrives some time after the level ends, so frames run one at a time until
		// the scene name changes. The 900-frame cap keeps a level that never ends from hanging the
		// test.
		for (int f = 0; f < 900 && Host.CurrentScene == level; f++) Host.RunFrame();
		// One short wait lets the new scene draw before its screen is returned.
		return Play("wait 0.1");
	}

	string PlayLevel(int level, int coins, float before = 1) { StartLevel(level, before); return EndLevel(coins); }

	/// <summary>
	/// Saves after writing, so a following Restart, which builds a new Player on the same prefs
	/// file, loads these ratings.
	/// </summary>
	static void Stars(int stars, params int[] levels)
	{
		foreach (int level in levels) PDO.LEVELS_DATA["level" + level].SetField("starrating", stars);
		PDO.SaveData();
	}

	/// <summary>
	/// Looks the name up in Host.Objects and is used where an object's activeSelf is checked. First
	/// throws if no object matches.
	/// </summary>
	static GameObject Any(string name) { return Host.Objects.First(go => go.name == name); }

	/// <summary>
	/// A frame runs before each reading, so element 0 is the value after one frame. Three distinct
	/// values in three samples mean the value changed every frame, and one distinct value means it
	/// stood still.
	/// </summary>
	static float[] Sample(int frames, Func<float> value)
	{
		return Enumerable.Range(0, frames).Select(i => { Host.RunFrame(); return value(); }).ToArray();
	}

	[Fact]
	public void LevelPassedLightsTheStarsSavesTheRatingAndOffersTheBonusGame()
	{
		StartLevel(2);
		string screen = EndLevel(5);
		Assert.Equal("levelpassed", Host.CurrentScene);
		// Five coins on level 2 give 25 minerals. The time is a record because this is the level's
		// first clearance.
		Assert.Contains("Collected minerals 25", screen);
		Assert.Contains("(RECORD TIME)", screen);
		// The stars light one at a time: none when the screen opens, the first after 0.2 s and the
		// third only after 0.6 s.
		Assert.DoesNotContain("Star1Lit", screen);
		screen = Play("wait 0.2");
		Assert.Contains("Star1Lit", screen);
		Assert.DoesNotContain("Star2Lit", screen);
		Assert.DoesNotContain("Star3Lit", Play("wait 0.2"));
		Assert.Contains("Star3Lit", Play("wait 0.2"));
		Assert.Equal(3, (int)PDO.LEVELS_DATA["level2"]["starrating"].n);
		Assert.True(PDO.LEVELS_DATA["level3"]["unlocked"].b);
		Assert.Contains("You just unlocked the 1st bonus game", screen);

		int minerals = Minerals;
		// The button credits 100 at once, and its message is gone within 3 s.
		Assert.Contains("GotMinerals: 100 minerals", Play("tap EarnMineralsButton"));
		Assert.Equal(minerals + 100, Minerals);
		Assert.DoesNotContain("GotMinerals", Play("wait 3"));
		Assert.Contains("Bonus1Button", Play("tap Yes"));
	}

	[Fact]
	public void StarsFollowTheMineralsMissedAndAreNeverLowered()
	{
		// level 4: 31 minerals in coins of 7 and 6, 17 needed, half of the 14 spare is 7
		string screen = PlayLevel(4, 3);
		// Three coins give 18 or 19 of the 31, missing 12 or 13, which is more than 7, so the
		// level gets one star. Not everything was found, so no clearance time is shown, but the 17
		// needed are reached and level 5 unlocks.
		Assert.Contains("Collect everything to get level clearance time", screen);
		Assert.True(PDO.LEVELS_DATA["level5"]["unlocked"].b);
		Assert.DoesNotContain("Star2Lit", Play("wait 1"));
		Assert.Equal(1, (int)PDO.LEVELS_DATA["level4"]["starrating"].n);
		Assert.DoesNotContain("UnlockedBonusGame", screen);
		Play("tap Retry");
		// Four coins give 24 or 25, missing 6 or 7, which is within 7, so two stars. Five coins
		// miss nothing and give three.
		EndLevel(4);
		screen = Play("wait 1");
		Assert.Contains("Star2Lit", screen);
		Assert.DoesNotContain("Star3Lit", screen);
		// With every coin found, the clearance time is the wait beforehand: 3 s sets a record, 1 s
		// beats it, and 2 s is no record.
		Play("tap Retry", "wait 3");
		Assert.Contains("Clearance time 00:03 (RECORD TIME)", EndLevel(5));
		Play("tap Retry", "wait 1");
		Assert.Contains("Clearance time 00:01 (RECORD TIME)", EndLevel(5));
		Play("tap Retry", "wait 2");
		screen = EndLevel(5);
		Assert.Contains("Clearance time 00:02", screen);
		Assert.DoesNotContain("RECORD", screen);
		Play("tap Retry");
		// A one-star run lights one star on screen, but the saved rating stays at 3.
		EndLevel(3);
		Assert.DoesNotContain("Star2Lit", Play("wait 1"));
		Assert.Equal(3, (int)PDO.LEVELS_DATA["level4"]["starrating"].n);
	}

	[Fact]
	public void NextLevelGoesOnAndToTheNextWorldsBoardAfterEachWorld()
	{
		PlayLevel(7, 5);
		Play("tap NextLevelButton");
		Assert.Equal("level8", Host.CurrentScene);
		// Level 8 ends world 1, so Next level opens world 2's board with level 9 selected; level
		// 16 does the same for world 3 and level 17.
		Assert.Contains("You have completed World 1, tap next level / to go to World 2", EndLevel(5));
		Assert.Contains("LevelNumber: 9", Play("tap NextLevelButton"));
		Assert.Equal("gameboardworld2", Host.CurrentScene);
		Play("tap Menu");
		Assert.Contains("You have completed World 2, tap next level / to go to World 3", PlayLevel(16, 5));
		Assert.Contains("LevelNumber: 17", Play("tap NextLevelButton"));
		Assert.Equal("gameboardworld3", Host.CurrentScene);
		Play("tap Menu");
		// Level 24 gets neither a next button nor a world message.
		string screen = PlayLevel(24, 5);
		Assert.DoesNotContain("NextLevelButton", screen);
		Assert.DoesNotContain("World", screen);
		Play("tap GameBoard");
		Assert.Equal("gameboardworld3", Host.CurrentScene);
		Play("tap Menu");
		PlayLevel(3, 5);
		// GameBoard opens the level's own world board with the next level selected. The store,
		// opened and then closed, returns to that board.
		Assert.Contains("LevelNumber: 4", Play("tap GameBoard"));
		Assert.Equal("gameboardworld1", Host.CurrentScene);
		Play("tap Play", "wait 1");
		EndLevel(5);
		Play("tap Store");
		Assert.Equal("store", Host.CurrentScene);
		Assert.Contains("LevelNumber: 4", Play("tap Close"));
		Play("tap Play", "wait 1");
		EndLevel(5);
		Play("tap Menu");
		Assert.Equal("thegame", Host.CurrentScene);
	}

	[Fact]
	public void OutOfTimeShowsTheSummaryAndHintAndLeadsOn()
	{
		// Two coins on level 2 give 10 of the 15 needed, so the level ends on the out of time
		// screen with rating 0 and level 3 still locked.
		string screen = PlayLevel(2, 2);
		Assert.Equal("outoftime", Host.CurrentScene);
		Assert.Contains("SummaryText: Collected minerals 10 / Minerals needed 15 /  / Hint: use minerals you have collected to buy items from the store", screen);
		int minerals = Minerals;
		Assert.Contains("GotMinerals: 100 minerals", Play("tap EarnMineralsButton"));
		Assert.Equal(minerals + 100, Minerals);
		Assert.Equal(0, (int)PDO.LEVELS_DATA["level2"]["starrating"].n);
		Assert.False(PDO.LEVELS_DATA["level3"]["unlocked"].b);
		Play("tap Retry", "wait 1");
		Assert.Equal("level2", Host.CurrentScene);
		EndLevel(0);
		// The board opened from here is the level's world: world 1 for level 2, world 2 for level
		// 9.
		Play("tap GameBoard");
		Assert.Equal("gameboardworld1", Host.CurrentScene);
		Play("tap Menu");
		Assert.Contains("Collected minerals 0", PlayLevel(9, 0));
		Play("tap GameBoard");
		Assert.Equal("gameboardworld2", Host.CurrentScene);
		Play("tap Play", "wait 1");
		EndLevel(0);
		Play("tap Store", "tap Close");
		Assert.Equal("gameboardworld2", Host.CurrentScene);
		Play("tap Play", "wait 1");
		EndLevel(0);
		// skipad closes the next video early, so the earn button credits nothing and the total
		// stays at minerals + 100.
		Play("skipad", "tap EarnMineralsButton");
		Assert.Equal(minerals + 100, Minerals);
		// Menu, then Play, returns to the board of the world played last.
		Play("tap Menu", "tap Play");
		Assert.Equal("gameboardworld2", Host.CurrentScene);
	}

	[Fact]
	public void BonusMenuShowsEachUnlockedGameWithItsHighscore()
	{
		Assert.Equal("== scene bonusmenu\nbuttons: Back\n", Play("tap BonusGames"));
		// Calling the menu script directly for a locked game leaves the game on the menu.
		GameObject.Find("BonusMenu").GetComponent<BonusMenuScript>().OpenBonusGame1();
		Play("wait 0.1");
		Assert.Equal("bonusmenu", Host.CurrentScene);
		Play("tap Back");
		// A stored highscore plus one star on level 2 unlock the first game when the game loads
		// again, and the menu shows the score in metres.
		PlayerPrefs.SetFloat("bonusgame1highscore", 4.25f);
		Stars(1, 2);
		Restart();
		string screen = Play("tap BonusGames");
		Assert.Contains("BonusGame1DescriptionText: highscore 4.25m", screen);
		Assert.Contains("buttons: Bonus1Button, Back", screen);
		Assert.True(PDO.BONUS_GAMES_DATA["bonusgame1"]["unlocked"].b);
		Play("tap Back");
		Assert.Equal("thegame", Host.CurrentScene);
		Play("tap BonusGames", "tap Bonus1Button");
		Assert.Equal("bonusgame1", Host.CurrentScene);
	}

	[Fact]
	public void BonusGamesUnlockAtTheirStarsAndAreAnnouncedOnce()
	{
		// These ratings alone add no button, and a direct open does nothing. The unlock comes when
		// a level passes, here level 1, and the passed screen announces it.
		Stars(3, 3, 4, 5);
		Stars(2, 6);
		Assert.DoesNotContain("Bonus2Button", Play("tap BonusGames"));
		GameObject.Find("BonusMenu").GetComponent<BonusMenuScript>().OpenBonusGame2();
		Play("wait 0.1");
		Assert.Equal("bonusmenu", Host.CurrentScene);
		Play("tap Back");
		string screen = PlayLevel(1, 5);
		Assert.Contains("You just unlocked the 2nd bonus game", screen);
		Assert.DoesNotContain("No", Play("tap No"));
		Play("tap Menu");
		// More ratings still show nothing new until level 10 passes. That pass announces the 4th
		// game and unlocks the 3rd as well.
		Stars(2, 9, 11, 12, 13, 14, 15, 16, 17);
		Stars(1, 18);
		Assert.Contains("buttons: Bonus2Button, Back", Play("tap BonusGames"));
		Play("tap Back");
		screen = PlayLevel(10, 4);
		Assert.Contains("You just unlocked the 4th bonus game", screen);
		Assert.True(PDO.BONUS_GAMES_DATA["bonusgame3"]["unlocked"].b);
		screen = Play("tap Yes");
		Assert.Contains("buttons: Bonus2Button, Bonus3Button, Bonus4Button, Back", screen);
		Play("tap Back");
		// A second pass unlocks nothing new, so nothing is announced.
		Assert.DoesNotContain("UnlockedBonusGame", PlayLevel(10, 5));
	}

	[Fact]
	public void BonusGameScrollsCountsMineralsAndEndsOnSpikes()
	{
		Stars(1, 2);
		Restart();
		int minerals = Minerals;
		Play("tap BonusGames", "tap Bonus1Button");
		Transform ground = GameObject.Find("Ground").transform;
		Assert.Contains("Height 0.", Play("wait 1"));
		Assert.True(ground.position.y < 0);
		// After 11 s the spawned borders hang under Ground and move with it.
		Play("wait 11");
		Assert.Equal(ground, GameObject.Find("Borders(Clone)").transform.parent);
		Assert.Contains("MineralsText: Minerals 1", Play("hit MultiplyCoinBrick/Mineral"));
		// Spikes end the run. With no stored highscore the old one reads 0 m, and the mineral is
		// added to the total.
		string screen = Play("hit MultiplySpikeBrick/Spikes");
		Assert.Contains("ResultText: Bonus game over /  / Height: ", screen);
		Assert.Contains(" m / Minerals: 1 / Old highscore was / 0 m / You set a new highscore!", screen);
		Assert.Contains("buttons: Retry, Back", screen);
		Assert.Equal(minerals + 1, Minerals);
		float best = PlayerPrefs.GetFloat("bonusgame1highscore");
		Assert.True(best > 1);
		// Retry resets the height. Falling out below gives a lower score, so the stored highscore
		// is kept, and the menu shows it.
		Assert.Contains("Height 0.00m", Play("tap Retry"));
		Assert.Contains("Minerals: 0 / Highscore is / " + best + " m", Play("wait 1", "put TheMan 0 -10"));
		Assert.Equal(best, PlayerPrefs.GetFloat("bonusgame1highscore"));
		Assert.Contains("highscore " + best + "m", Play("tap Back"));
	}

	[Fact]
	public void EachBonusGameRunsItsWayAndEndsOnItsHazards()
	{
		Stars(3, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11);
		Restart();
		Play("tap BonusGames", "tap Bonus2Button");
		Assert.Contains("You set a new highscore!", Play("hit MultiplyBordersWithLaser1/LaserShooter"));
		Play("tap Back", "tap Bonus4Button");
		Assert.Contains("You set a new highscore!", Play("hit MultiplyBordersWithSpikes2/Spikes"));
		foreach (int game in new[] { 2, 4 })
		{
			// After 30 s the ground of games 2 and 4 has moved over 60 units left while keeping 10
			// to 17 spawned pieces, so pieces are removed as well as added. Ending the run then
			// stores more than 60.
			Play("tap Back", "tap Bonus" + game + "Button", "wait 30");
			Transform ground = GameObject.Find("Ground").transform;
			Assert.True(ground.position.x < -60);
			Assert.InRange(ground.GetComponentsInChildren<Transform>().Count(t => t.parent == ground && t.name.EndsWith("(Clone)")), 10, 17);
			Assert.Contains("Distance: ", Play("put TheMan -9 0"));
			Assert.True(PlayerPrefs.GetFloat("bonusgame" + game + "highscore") > 60);
		}
		// In game 3, a SpikeBug hit one second in doesn't end the game and world 2's background
		// shows. A second hit after leaving the bug does end it.
		Play("tap Back", "tap Bonus3Button", "wait 1", "hit SpikeBug");
		Assert.True(Any("world2_layer1").activeSelf);
		Assert.Equal("bonusgame3", Host.CurrentScene);
		Assert.Contains("Bonus game over", Play("leave SpikeBug", "wait 1", "hit SpikeBug"));
	}

	[Fact]
	public void BackgroundMovesOnMenusAndRestsInLevelsWhileTheMusicFadesPausesAndResumes()
	{
		AudioSource menuMusic = GameObject.Find("Background").GetComponent<AudioSource>();
		AudioSource world1 = GameObject.Find("BackgroundMusicWorld1").GetComponent<AudioSource>();
		Transform layer = GameObject.Find("world1_layer1").transform;
		Assert.True(menuMusic.isPlaying && menuMusic.volume < 0.05f);
		// Everyplay only clicks, and the background layer moves on every menu frame.
		Play("tap Everyplay");
		Assert.False(world1.isPlaying);
		Assert.Equal(new[] { "Click" }, Host.ClipsPlayed);
		Assert.Equal(3, Sample(3, () => layer.position.y).Distinct().Count());
		Play("tap Play");
		Assert.Equal(new[] { "Click", "Click", "LevelSwitch" }, Host.ClipsPlayed);
		Play("touch SelectLevel2");
		Assert.Equal("LevelSwitch", Host.ClipsPlayed.Last());
		Assert.False(Any("world2_layer1").activeSelf);
		// the level comes while the menu music still fades in
		Play("tap Play");
		// Over 30 frames the menu music fades from above 0.1 to 0 and stops, world 1's music
		// starts, and the background rests.
		float[] volume = Sample(30, () => menuMusic.volume);
		Assert.True(volume[0] > 0.1f && volume[29] <= 0 && !menuMusic.isPlaying);
		Assert.True(world1.isPlaying);
		Assert.Single(Sample(3, () => layer.position.y).Distinct());
		EndLevel(5);
		Assert.False(world1.isPlaying);
		// Once the level ends, the menu music fades back in from below 0.2 to at least 0.5 within
		// 60 frames.
		volume = Sample(60, () => menuMusic.volume);
		Assert.True(volume[0] < 0.2f && volume[59] >= 0.5f && menuMusic.isPlaying);
		Assert.Equal(3, Sample(3, () => layer.position.y).Distinct().Count());
		Play("tap Retry");
		Assert.True(world1.isPlaying);
		Play("key escape", "wait 1");
		AudioSource world2 = GameObject.Find("BackgroundMusicWorld2").GetComponent<AudioSource>();
		Host.ClipsPlayed.Clear();
		// Level 9 swaps in world 2's layers and music, and escape brings the menu music back.
		StartLevel(9);
		Assert.Contains("LevelSwitch", Host.ClipsPlayed);
		Assert.True(Any("world2_layer1").activeSelf);
		Assert.False(Any("world1_layer1").activeSelf);
		Assert.True(world2.isPlaying);
		Assert.False(world1.isPlaying);
		Play("key escape");
		Assert.False(world2.isPlaying);
		Assert.True(menuMusic.isPlaying);
	}

	[Fact]
	public void MenuAndBoardPiecesMoveAsFramesRun()
	{
		RectTransform highlight = (RectTransform)GameObject.Find("Highlight").transform;
		float[] size = Sample(120, () => highlight.sizeDelta.x);
		// The highlight pulses, growing past 110 wide and shrinking below 100 after the first 30
		// frames.
		Assert.True(size.Max() > 110 && size.Skip(30).Min() < 100);
		PDO.LEVELS_DATA["level3"].SetField("unlocked", true);
		Play("tap Play");
		Transform arrow = GameObject.Find("Arrow").transform;
		float[] y = Sample(120, () => arrow.localPosition.y);
		// The arrow bobs: after its lowest point below -19 it rises back above -1.
		Assert.True(y.Min() < -19 && y.Skip(y.ToList().IndexOf(y.Min())).Max() > -1);
		Play("tap World2");
		Transform woods = GameObject.Find("WoodsImage").transform;
		Assert.Equal(3, Sample(3, () => woods.position.x).Distinct().Count());
		Play("tap World3");
		Transform station = GameObject.Find("SpaceStation").transform;
		float[] turn = Sample(10, () => station.localEulerAngles.y);
		// The 9 frames between the first and last samples turn the station 0.9 degrees, 0.1 a
		// frame.
		Assert.Equal(0.9f, turn[9] - turn[0], 3);
		Assert.Equal(20, station.localEulerAngles.z, 3);
	}

	[Fact]
	public void LevelPiecesSpinBlinkAndSoundAsFramesRun()
	{
		StartLevel(2, 0.1f);
		Transform coin = GameObject.Find("Coin").transform;
		Assert.Equal(3, Sample(3, () => coin.localEulerAngles.y).Distinct().Count());
		Material screen = GameObject.Find("TheComputer").GetComponent<Renderer>().material;
		// The computer screen's texture offset reaches exactly 0.5 within 320 frames. The window
		// is drawn in queue 3000, Unity's transparent queue.
		Assert.Contains(0.5f, Sample(320, () => screen.mainTextureOffset.x));
		Assert.Equal(3000, GameObject.Find("Window").GetComponent<Renderer>().material.renderQueue);

		Func<string, bool> sounding = name => GameObject.Find(name).GetComponent<AudioSource>().isPlaying;
		// Soft hits are silent: crate at 4, snowball at (1, -1), spike ball at 2. At 6, (3, 0) and
		// 3 they sound, unless SFX_ON is false.
		Play("hit Crate with Ground 0 4", "hit SnowBall with Ground 1 -1", "hit SpikeBall with Ground 0 2");
		Assert.False(sounding("Crate") || sounding("SnowBall") || sounding("SpikeBall"));
		PDO.SFX_ON = false;
		Play("hit SpikeBall with Ground 0 3");
		Assert.False(sounding("SpikeBall"));
		PDO.SFX_ON = true;
		Play("hit Crate with Ground 0 6", "hit SnowBall with TurningWall 3 0", "hit SpikeBall with Ground 0 -3");
		Assert.True(sounding("Crate") && sounding("SnowBall") && sounding("SpikeBall"));

		Rigidbody2D triangle = GameObject.Find("Triangle").GetComponent<Rigidbody2D>();
		// The triangle is silent at (3, 2), sounds at (3, 0.5) and is silent again at (0.4, 0).
		triangle.velocity = new Vector2(3, 2);
		Play("wait 0.1");
		Assert.False(sounding("Triangle"));
		triangle.velocity = new Vector2(3, 0.5f);
		Play("wait 0.1");
		Assert.True(sounding("Triangle"));
		triangle.velocity = new Vector2(0.4f, 0);
		Play("wait 0.1");
		Assert.False(sounding("Triangle"));
	}
}
