// The menu, the game boards, the store and the mineral offers, played from the start.
using ChartboostSDK;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

public class MenuTests : GameTest
{
	/// <summary>
	/// Reads the stored count of a named item as an int, so the store test can compare it after a
	/// restart; it has no fallback for an unknown name.
	/// </summary>
	static int Items(string name) { return (int)PDO.ITEMS_DATA[name].n; }

	/// <summary>
	/// Builds the key from the number, so Unlocked(17) reads the unlocked flag of "level17" in the
	/// saved level data.
	/// </summary>
	static bool Unlocked(int level) { return PDO.LEVELS_DATA["level" + level]["unlocked"].b; }

	[Fact]
	public void StartCachesTheAdsSetsUpUnityAdsAndPlaysTheMenuMusic()
	{
		// Checks that the menu's start has already cached an interstitial, a rewarded video and
		// More Apps at the default location, and has initialized Unity Ads, before any frame is
		// played.
		Assert.True(Chartboost.hasInterstitial(CBLocation.Default));
		Assert.True(Chartboost.hasRewardedVideo(CBLocation.Default));
		Assert.True(Chartboost.hasMoreApps(CBLocation.Default));
		Assert.True(Advertisement.isInitialized);
		// The music is checked after one second of play, not at the first frame.
		Play("wait 1");
		AudioSource music = GameObject.Find("Background").GetComponent<AudioSource>();
		Assert.True(music.isPlaying);
		Assert.True(music.volume > 0.4f);
	}

	// each menu button clicks and opens its scene; Play opens the board of the last selected level's world
	[Fact]
	public void EveryMenuButtonClicksAndOpensItsScene()
	{
		// Each row holds the button to tap, text expected in its output, and the step that returns
		// to the menu. The Everyplay row goes back with a plain "show" because it opens a device
		// page, so the menu scene never leaves.
		string[][] taps = {
			new[] { "Everyplay", "device: the Everyplay page opens", "show" },
			new[] { "Play", "scene gameboardworld1", "tap Menu" },
			new[] { "BonusGames", "scene bonusmenu", "tap Back" },
			new[] { "Store", "scene store", "tap Close" },
		};
		foreach (string[] tap in taps)
		{
			// Clears the clip list before each tap, so the Click check below belongs to that
			// button alone.
			Host.ClipsPlayed.Clear();
			Assert.Contains(tap[1], Play("tap " + tap[0]));
			Assert.Contains("Click", Host.ClipsPlayed);
			Assert.Contains("scene thegame", Play(tap[2]));
		}
		Host.ClipsPlayed.Clear();
		// Quit ends the run, so it goes through player.Run and the host's quit flag instead of a
		// scene check.
		Assert.Contains("the game quit", player.Run("tap Quit"));
		Assert.True(Host.QuitRequested);
		Assert.Contains("Click", Host.ClipsPlayed);
	}

	[Fact]
	public void PlayOpensTheBoardOfTheWorldOfTheLastSelectedLevel()
	{
		// Each pair is a last selected level and its expected world, eight levels to a world: 8
		// and 9, then 16 and 17, sit on each side of a boundary, and 24 is the last level.
		int[][] worlds = { new[] { 8, 1 }, new[] { 9, 2 }, new[] { 16, 2 }, new[] { 17, 3 }, new[] { 24, 3 } };
		foreach (int[] w in worlds)
		{
			PDO.LAST_SELECTED_LEVEL = w[0];
			Assert.Contains("scene gameboardworld" + w[1], Play("tap Play"));
			Play("tap Menu");
		}
		// Selects and starts level 2. After the restart, the board opens on level 2, so the last
		// selection is kept across starts.
		Play("tap Play", "touch SelectLevel2", "tap Play");
		Restart();
		// The trailing newline makes the match exact, so levels 20 to 24 cannot satisfy it.
		Assert.Contains("LevelNumber: 2\n", Play("tap Play"));
	}

	[Fact]
	public void GameBoardSelectsTouchedLevelsStartsOnlyUnlockedOnesAndLeadsToTheOtherWorldsAndTheMenu()
	{
		// On a fresh save, the board opens on the tutorial level 1 with an empty record: no
		// completion, items or time, and every star unlit.
		string board = Play("tap Play");
		Assert.Contains("CompletionText: 0% Completed", board);
		Assert.Contains("LevelNumber: 1 (tutorial)", board);
		Assert.Contains("CollectedItems: 0%", board);
		Assert.Contains("CompletionTime: --:--", board);
		Assert.Contains("images: Star1Unlit, Star2Unlit, Star3Unlit", board);
		// Level 3 is locked, so Play stays on the board and shows the unlock hint in place of the
		// level number and stars.
		board = Play("touch SelectLevel3", "tap Play");
		Assert.Contains("scene gameboardworld1", board);
		Assert.Contains("LevelDataTexts: Complete previous level or / watch a short video to unlock the level.", board);
		Assert.DoesNotContain("LevelNumber", board);
		Assert.DoesNotContain("images", board);
		// Locked worlds still open their boards. These taps only walk between boards and do not
		// unlock anything.
		Assert.Contains("scene gameboardworld2", Play("tap World2"));
		Assert.Contains("scene gameboardworld3", Play("tap World3"));
		Assert.Contains("scene gameboardworld2", Play("tap World2"));
		Assert.Contains("scene gameboardworld1", Play("tap World1"));
		Assert.Contains("scene thegame", Play("tap Menu"));
		// The escape key leaves the board for the menu, just like the Menu button.
		Assert.Contains("scene thegame", Play("tap Play", "key escape"));
		board = Play("tap Play", "touch SelectLevel2");
		Assert.Contains("LevelNumber: 2\n", board);
		Assert.Contains("scene level2", Play("tap Play"));
	}

	// a finger rests on the screen for some frames: the board of each world switches the level once
	[Fact]
	public void ATouchSwitchesTheLevelOnceOnTheBoardOfEachWorld()
	{
		// 1400 minerals pay exactly for world 3 (1000) and then world 2 (400), so both Yes taps in
		// the rows below succeed.
		SetMinerals(1400);
		string[][] boards = { new[] { "tap Play" }, new[] { "tap World2", "tap Yes" }, new[] { "tap World3", "tap Yes" } };
		for (int world = 0; world < 3; world++)
		{
			Play(boards[world]);
			Host.ClipsPlayed.Clear();
			// Touches levels 2, 10 and 18, the second level of each world. A touch held over
			// several frames must play LevelSwitch once, not once per frame.
			Play("touch SelectLevel" + (world * 8 + 2));
			Assert.Equal(new[] { "LevelSwitch" }, Host.ClipsPlayed);
		}
	}

	[Fact]
	public void GameBoardShowsTheLevelRecordAndTheWorldCompletion()
	{
		// The record traces to the board: 20 of 25 objects shows 80%, 75 seconds shows 01:15, and
		// a star rating of 2 lights the first two stars.
		JSONObject level2 = PDO.LEVELS_DATA["level2"];
		level2.SetField("collectedobjects", 20);
		level2.SetField("totalobjects", 25);
		level2.SetField("completiontime", 75);
		level2.SetField("starrating", 2);
		string board = Play("tap Play", "touch SelectLevel2");
		Assert.Contains("CompletionText: 7% Completed", board);
		Assert.Contains("CollectedItems: 80%", board);
		Assert.Contains("CompletionTime: 01:15", board);
		Assert.Contains("images: Star1Lit, Star2Lit, Star3Unlit", board);
	}

	[Fact]
	public void World1ShowsTheLevelSelectionHintOnceLevel3IsUnlocked()
	{
		// With only levels 1 and 2 unlocked, world 1 shows no selection hint.
		Assert.DoesNotContain("SelectInstruction", Play("tap Play", "tap Menu"));
		PDO.LEVELS_DATA["level3"].SetField("unlocked", true);
		PDO.SaveData();
		Assert.Contains("SelectInstruction: Touch a level to select it", Play("tap Play"));
		// The hint goes away once a level is touched. It also stays away after the board is
		// reopened.
		Assert.DoesNotContain("SelectInstruction", Play("touch SelectLevel2"));
		Assert.DoesNotContain("SelectInstruction", Play("tap Menu", "tap Play"));
	}

	[Fact]
	public void YesUnlocksAWorldAndItsFirstLevelForItsPrice()
	{
		// Buying world 3 first leaves 400. The world 2 prompt then shows 400 as both the cost and
		// the balance, and buying it leaves 0. Each purchase sets the world's value to 1, unlocks
		// its first level (17, then 9) and selects it.
		SetMinerals(1400);
		Play("tap Play", "tap World2");
		string unlock = Play("tap World3");
		Assert.Contains("UnlockText: World 3 is locked /  / Unlocking the world cost 1000 minerals /  / Your balance is 1400 minerals /  / Would you like to unlock the world?", unlock);
		Assert.Contains("buttons: World2, Menu, Yes, No\n", unlock);
		Assert.Contains("LevelNumber: 17\n", Play("tap Yes"));
		Assert.Equal(400, Minerals);
		Assert.Equal(1, (int)PDO.WORLDS_DATA["world3"].n);
		Assert.True(Unlocked(17));
		unlock = Play("tap World2");
		Assert.Contains("Unlocking the world cost 400 minerals /  / Your balance is 400 minerals", unlock);
		Assert.Contains("LevelNumber: 9\n", Play("tap Yes"));
		Assert.Equal(0, Minerals);
		Assert.Equal(1, (int)PDO.WORLDS_DATA["world2"].n);
		Assert.True(Unlocked(9));
		// After the restart, world 2 is still unlocked, so the purchase was saved.
		Restart();
		Assert.Equal(1, (int)PDO.WORLDS_DATA["world2"].n);
	}

	[Fact]
	public void TooFewMineralsHideYesAndLeadToTheMineralOffersAndBack()
	{
		// 399 is one below the cheapest world price of 400, so neither prompt offers Yes. Back
		// returns to the board of the world whose prompt led to the offers.
		SetMinerals(399);
		Play("tap Play");
		foreach (string world in new[] { "World2", "World3" })
		{
			string unlock = Play("tap " + world);
			Assert.Contains("Your balance is 399 minerals /  / You don't have enough minerals to unlock / the world", unlock);
			Assert.DoesNotContain("Yes", unlock);
			Assert.Contains("scene mineraloffers", Play("tap GetMoreMineralsButton"));
			Assert.Contains("scene gameboard" + world.ToLower(), Play("tap Back"));
		}
		Assert.Equal(399, Minerals);
		Assert.Equal(0, (int)PDO.WORLDS_DATA["world2"].n);
	}

	[Fact]
	public void AVideoWatchedToTheEndUnlocksALockedLevel()
	{
		// "skipad" cuts the next video short, so the first unlock tap is refused and the level
		// stays locked. The second tap plays a whole video and unlocks it.
		Play("tap Play", "touch SelectLevel3", "skipad");
		Assert.Contains("LevelDataTexts: You have to watch the whole video to unlock the level.", Play("tap UnlockLevelButton"));
		Assert.False(Unlocked(3));
		string board = Play("tap UnlockLevelButton");
		Assert.True(Unlocked(3));
		Assert.Contains("LevelNumber: 3\n", board);
		Assert.Contains("CompletionTime: --:--", board);
		Assert.DoesNotContain("UnlockLevelButton", board);
		Assert.Contains("scene level3", Play("tap Play"));
	}

	// the same on the boards of worlds 2 and 3, each with its own script
	[Fact]
	public void AVideoUnlocksALockedLevelInWorlds2And3()
	{
		// Both worlds are bought first, so the boards of worlds 2 and 3 can be reached and their
		// locked levels 10 and 18 selected.
		SetMinerals(1400);
		Play("tap Play", "tap World2", "tap Yes", "touch SelectLevel10");
		Assert.Contains("LevelNumber: 10\n", Play("tap UnlockLevelButton"));
		Play("tap World3", "tap Yes", "touch SelectLevel18");
		Assert.Contains("LevelNumber: 18\n", Play("tap UnlockLevelButton"));
		Assert.True(Unlocked(10) && Unlocked(18));
	}

	[Fact]
	public void MineralOffersGiveMineralsForAWholeVideoOfferInstallsReloadAndGoBack()
	{
		Assert.Contains("CurrentBalance: 0", Play("tap Play", "tap GetMoreMineralsButton"));
		// A whole video adds 100 minerals and shows the thank-you text in place of the reward
		// list. Reload brings the list back, with 100 for a video and 800 for an install.
		string offers = Play("tap WatchVideoOffer/Button");
		Assert.Equal(100, Minerals);
		Assert.Contains("CurrentBalance: 100", offers);
		Assert.Contains("InfoText: Thank You! / The minerals have now been added to your balance", offers);
		Assert.DoesNotContain("Reward1Text", offers);
		offers = Play("tap Reload");
		Assert.Contains("Reward1Amount: 100", offers);
		Assert.Contains("Reward2Amount: 800", offers);
		// A skipped video adds nothing, so the balance stays at 100.
		offers = Play("skipad", "tap WatchVideoOffer/Button");
		Assert.Equal(100, Minerals);
		Assert.Contains("InfoText: You have to watch the whole video to receive minerals", offers);
		offers = Play("tap Reload", "tap InstallGameOffer/Button");
		Assert.Contains("InfoText: If You installed and played a game", offers);
		// Back returns to the world 1 board the offers were opened from.
		Assert.Contains("scene gameboardworld1", Play("tap Back"));
	}

	[Fact]
	public void StoreSellsEachItemForItsPriceRefusesWhenTooLowAndClosesToTheMenu()
	{
		// 850 is exactly 150 + 300 + 400, so buying one of each item leaves a balance of 0.
		SetMinerals(850);
		Assert.Contains("BalanceText: Your balance is 850", Play("tap Store"));
		Assert.Contains("TimeItemText: Time extension item / Cost 150 per item / You have 1 of these", Play("tap BuyTime"));
		Assert.Contains("InvincibilityItemText: Timed invincibility item / Cost 300 per item / You have 1 of these", Play("tap BuyInvincibility"));
		string store = Play("tap BuyToggle");
		Assert.Contains("ToggleItemText: Open all gates item / Cost 400 per item / You have 1 of these", store);
		Assert.Contains("BalanceText: Your balance is 0", store);
		// At 0, every purchase is refused and the screen is unchanged.
		Assert.Equal(store, Play("tap BuyTime", "tap BuyInvincibility", "tap BuyToggle"));
		Assert.Contains("scene thegame", Play("tap Close"));
		// After the restart, the balance and the three item counts read back as they were saved.
		Restart();
		Assert.Equal(0, Minerals);
		Assert.Equal(1, Items("moretime"));
		Assert.Equal(1, Items("invincibility"));
		Assert.Equal(1, Items("toggleswitches"));
	}

	[Fact]
	public void StoreFromTheLevelPassedScreenClosesToTheBoardOfTheLastLevel()
	{
		// Plays level 1, hits its five coins and waits, so the Store button is tapped from the
		// level passed screen.
		Play("tap Play", "touch SelectLevel1", "tap Play", "wait 1", "hit Coin1", "hit Coin2", "hit Coin3", "hit Coin4", "hit Coin5", "wait 5");
		Assert.Contains("scene store", Play("tap Store"));
		Assert.Contains("scene gameboardworld1", Play("tap Close"));
	}
}
