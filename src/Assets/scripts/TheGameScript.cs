/*
 * Runs one level of the game from its main camera. It tracks the minerals and countdown for the
 * level read from the shared GameDataObject, moves the camera after the man, and ends the level by
 * zooming in, storing the level record and loading the "levelpassed" or "outoftime" scene.
 * Pickups, hazards and the timer open modal panels that stop the game with Time.timeScale = 0.
 * suggestType records which offer is on screen, so AcceptSuggestion and DontAcceptSuggestion know
 * what to do. Rewarded videos come from Unity Ads or Chartboost, and their completion and
 * dismissal callbacks use rewardOk to grant minerals or extra time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using ChartboostSDK;


public class TheGameScript : MonoBehaviour
{
	/// <summary>
	/// Number of this level. It selects the "level"+N entries in LEVELS_DATA, is saved as
	/// LAST_SELECTED_LEVEL and names the scene that ResetLevel reloads.
	/// </summary>
	public int CURRENT_LEVEL;
	/// <summary>
	/// Spawn point. Start and every reset in Update put the man back here.
	/// </summary>
	public Vector3 ORIG_MAN_POSITION;

	/// <summary>
	/// Minerals still required. FoundCoin counts it down and clamps it at 0, and SetLevelProps
	/// replaces the 100 with the level's requiredcoins. A time-out counts as a pass only when this
	/// is 0.
	/// </summary>
	private int CoinsToCollect = 100;

	private int CurrentLevel;
	/// <summary>
	/// CollectedCoins sums the value of every pickup. The level clears as soon as it reaches
	/// TotalCoins.
	/// </summary>
	private int TotalCoins;
	private int CollectedCoins;

	/// <summary>
	/// totalTime stays at the level's allowed time, and timeLeft is the live countdown in seconds
	/// that extensions raise. Their difference is the clearance time.
	/// </summary>
	private int totalTime;
	private int timeLeft;
	/// <summary>
	/// Seconds left on a timed invincibility item. Counts from 10 down to -1.
	/// </summary>
	private int invincibilityTimeLeft;

	/// <summary>
	/// Shared persistent data: item counts, the mineral balance ("totalcoins"), per-level records
	/// and audio settings. Changes are written into it directly and stored by SaveData.
	/// </summary>
	private GameDataObject PDO;

	private GameObject bigText;
	private GameObject tapToSkipText;
	private GameObject gameButtons;
	private GameObject specials;
	private GameObject foundSpecials;
	private GameObject specialsSuggest;
	private GameObject computerOffer;
	private GameObject store;
	private GameObject pauseMenu;
	private GameObject sfxButton;
	private GameObject sfxIsOffButton;
	private GameObject musicButton;
	private GameObject musicIsOffButton;

	private Camera cam;
	private Transform manTrans;
	private Transform camTrans;

	private Text coinsText;
	private Text totalMineralsText;
	private Text timeLeftText;

	/// <summary>
	/// startingUp makes the first Update place the camera and start the countdown. levelPassed and
	/// outOfTime end play, and LevelFailed also sets outOfTime. dontUpdate halts Update once the
	/// result scene has been requested, and doReset asks Update to return the man to the start.
	/// </summary>
	private bool startingUp = true;
	private bool levelPassed;
	private bool outOfTime;
	private bool dontUpdate;
	private bool doReset;
	/// <summary>
	/// Set only when a rewarded video finished. The dismiss handler reads it to choose between the
	/// reward and the "watch the whole video" message, then clears it.
	/// </summary>
	private bool rewardOk = false;

	private float startWhenCamAtX = 7.0f;

	/// <summary>
	/// True while gravity points down (negative y). Update sets it after a reset and uses it to put
	/// the camera above or below the man.
	/// </summary>
	public bool negativeGravity = true;

	/// <summary>
	/// The camera follows at z = -camTargetDistance. camTargetAngle is the current tilt, eased
	/// toward 22 or 338 degrees.
	/// </summary>
	private float camTargetDistance = 7.0f;
	private float camTargetAngle = 22.0f;

	private bool invincible = false;

	/// <summary>
	/// suggestType is "invincibility", "moretime", "moreapps", "rewardedvideo" or empty.
	/// currentAdOffer names the network chosen for the pending video, "unityAds" or "chartboost".
	/// </summary>
	private string suggestType = string.Empty;
	private string currentAdOffer = string.Empty;

	// Use this for initialization
	void Start ()
	{
		// Reuse the data object a previous scene left alive; otherwise create one and reset it to
		// defaults.
		if (GameObject.Find("PersistedData") == null)
		{
			PDO = new GameObject().AddComponent<GameDataObject>();
			PDO.reset();
		}
		else
			PDO = GameObject.Find("PersistedData").GetComponent<GameDataObject>();

		// save that string so if the app goes down - return back
		PDO.LAST_SELECTED_LEVEL = CURRENT_LEVEL;

		// When a menu background survives from an earlier scene, its menu music and movement are
		// stopped, and background music resumes if it is enabled.
		if (GameObject.Find("Background") != null)
		{
			GameObject.Find("Background").GetComponent<SoundManagerScript>().StopMenuMusic();
			GameObject.Find("Background").GetComponent<MenuBackgroundScript>().StopMovement();

			if (PDO.MUSIC_ON)
				GameObject.Find("Background").GetComponent<MenuBackgroundScript>().ResumeBackgrdoundMusic();

			if (GameObject.Find("Background").GetComponent<MenuBackgroundScript>().CanRecord)
			{
			}
		}

		manTrans = GameObject.Find("TheMan").transform;
		manTrans.position = ORIG_MAN_POSITION;

		camTrans = GetComponent<Camera>().transform;
	
		// Every UI object is looked up before any is deactivated, because GameObject.Find only
		// returns active objects. Hiding one earlier would make its lookup return null.
		coinsText = GameObject.Find("CoinsText").GetComponent<Text>();
		timeLeftText = GameObject.Find("TimeLeftText").GetComponent<Text>();
		bigText = GameObject.Find("BigText");
		bigText.SetActive(false);

		totalMineralsText = GameObject.Find("TotalMineralsText").GetComponent<Text>();
		sfxButton = GameObject.Find("SfxButton");
		sfxIsOffButton = GameObject.Find("SfxIsOffButton");
		musicButton = GameObject.Find("MusicButton");
		musicIsOffButton = GameObject.Find("MusicIsOffButton");

		cam = GetComponent<Camera>();

		gameButtons = GameObject.Find("GameButtons");
		specials = GameObject.Find("Specials");
		foundSpecials = GameObject.Find("FoundSpecials");
		specialsSuggest = GameObject.Find("SpecialsSuggest");
		computerOffer = GameObject.Find("ComputerOffer");
		tapToSkipText = GameObject.Find("TapToSkipText");
		tapToSkipText.SetActive(false);
		store = GameObject.Find("Store");
		pauseMenu = GameObject.Find("PauseMenu");

		// All overlays start hidden; the first Update shows the game buttons.
		gameButtons.SetActive(false);
		specials.SetActive(false);
		foundSpecials.SetActive(false);
		specialsSuggest.SetActive(false);
		computerOffer.SetActive(false);
		store.SetActive(false);
		pauseMenu.SetActive(false);

		startWhenCamAtX = Mathf.Abs(camTrans.position.x);

		// Time.timeScale is global and survives a scene load, so a pause left by the previous
		// scene would otherwise freeze this level.
		Time.timeScale = 1.0f;


		// Must come after manTrans is found, since SetLevelProps adjusts the light under the man.
		SetLevelProps();


		// Every level except 1 shows a "Level N" banner that RemoveLevelNumber clears.
		if (PDO.LAST_SELECTED_LEVEL == 1)
		{
			// dont show first level thing
		}
		else
		{
			bigText.SetActive(true);
			bigText.GetComponent<Text>().text = "Level " + PDO.LAST_SELECTED_LEVEL;
			StartCoroutine(RemoveLevelNumber());
		}
	}

	/// <summary>
	/// Waits 2.5 scaled seconds, so time spent paused does not count toward hiding the banner.
	/// </summary>
	private IEnumerator RemoveLevelNumber()
	{
		yield return new WaitForSeconds(2.5f);
		bigText.GetComponent<Text>().text = string.Empty;
		bigText.SetActive(false);
	}

	// accept chartboost clicks
	void OnEnable()
	{
		// Subscribing here and unsubscribing in OnDisable keeps each handler attached once, and
		// only while this script is enabled.
		Chartboost.didDismissRewardedVideo += didDismissRewardedVideo;
		Chartboost.didCompleteRewardedVideo += didCompleteRewardedVideo;
	}

	void OnDisable()
	{
		Chartboost.didDismissRewardedVideo -= didDismissRewardedVideo;
		Chartboost.didCompleteRewardedVideo -= didCompleteRewardedVideo;
	}

	/// <summary>
	/// Credits 100 minerals and saves at once, whatever suggestType is, then sets rewardOk so the
	/// dismiss handler that follows shows the reward.
	/// </summary>
	void didCompleteRewardedVideo(CBLocation location, int reward)
	{
		// give 100 always.
		PDO.ITEMS_DATA.SetField("totalcoins", (int)PDO.ITEMS_DATA["totalcoins"].n + 100);
		PDO.SaveData();
		rewardOk = true;
	}

	/// <summary>
	/// Called from the Unity Ads result callback before didDismissRewardedVideo. For a time offer,
	/// the reward is the 40 seconds added in the dismiss handler. For the computer offer, 100
	/// minerals are credited and saved.
	/// </summary>
	void didCompleteUnityAdsVideo()
	{
		rewardOk = true;

		if (suggestType == "moretime")
		{
			// no need to give money here
		}
		else
		{
			PDO.ITEMS_DATA.SetField("totalcoins", (int)PDO.ITEMS_DATA["totalcoins"].n + 100);
			PDO.SaveData();
		}
	}

	/// <summary>
	/// Runs when a video closes, either from Chartboost or with a null location from the Unity Ads
	/// callback. A finished time-offer video adds time and resumes play with no message. Every
	/// other case shows the result panel, paused, with either the reward text or the "watch the
	/// whole video" text.
	/// </summary>
	void didDismissRewardedVideo(CBLocation location)
	{
		if (PDO.MUSIC_ON)
			GameObject.Find("Background").GetComponent<MenuBackgroundScript>().ResumeBackgrdoundMusic();

		// AddMoreTime resumes time through HideSpecials. The countdown chain stopped when timeLeft
		// reached 0, so a new one must be started.
		if (suggestType == "moretime" && rewardOk)
		{
			// watched full video - got time. exit
			AddMoreTime();
			StartCoroutine(UpdateTimeLeft());
			suggestType = string.Empty;
			rewardOk = false;
			return;
		}

		foundSpecials.SetActive(true);

		if (!rewardOk)
		{
			foreach (Text aText in foundSpecials.GetComponentsInChildren<Text>())
			{
				if (aText.name == "MainText")
				{
					aText.text = "You have to watch the whole video\n" +
						"To collect the reward";
				}
			}

			Time.timeScale = 0.0f;
		}
		else
		{
			foreach (Text aText in foundSpecials.GetComponentsInChildren<Text>())
			{
				if (aText.name == "MainText")
				{
					aText.text = "100 minerals have been added to your balance\n\n\n" +
						"You can now use them to buy special items from vending machine and store or to unlock new worlds";
				}
			}

			Time.timeScale = 0.0f;
		}

		// cache again since i used last cache up
		if (currentAdOffer == "chartboost")
			Chartboost.cacheRewardedVideo(CBLocation.Default);

		// Cleared so the next offer starts without a leftover reward.
		rewardOk = false;
	}

	/// <summary>
	/// One-shot handler that AcceptSuggestion attaches before showing the more-apps page. It
	/// detaches itself, asks the data object to check for rewards again, caches more apps if none
	/// are ready, and resumes play.
	/// </summary>
	void didCloseMoreApps(CBLocation location)
	{
		Chartboost.didCloseMoreApps -= didCloseMoreApps;

		PDO.REWARD_CHECKED = false;
		PDO.CheckForRewards();

		if (!Chartboost.hasMoreApps(CBLocation.Default))
			Chartboost.cacheMoreApps(CBLocation.Default);

		Time.timeScale = 1.0f;
	}

	// write json info for current level
	private void CreateLevelJSON()
	{
		// Example: allowedtime 120 and timeLeft 45 give 75 seconds. A result of 0 skips the write
		// entirely.
		int timeTook = totalTime - timeLeft;

		// !!! iOS returned invalid null and did not work !!!
		if (timeTook == 0)
			return;

		PDO.CLEARANCE_TIME = timeTook;

		// The stored record only improves. completiontime is replaced only by a faster run that
		// collected every mineral, and collectedobjects only by a higher count.
		JSONObject levels = PDO.LEVELS_DATA["level"+CurrentLevel];

		// if faster - write new data
		// && all coins collected - will prevent abusing faster level complete by skipping all coins
		if ((int)levels["completiontime"].n > timeTook && CollectedCoins >= TotalCoins)
			levels.SetField("completiontime", timeTook);

		// write final coins collected. only allow more if...
		if ((int)levels["collectedobjects"].n < CollectedCoins)
			levels.SetField("collectedobjects", CollectedCoins);

		// always write new total coins information. this value will never change though
		levels.SetField("totalobjects", TotalCoins);

		// do all the editing
		PDO.LEVELS_DATA.SetField("level"+CurrentLevel, levels);

		// Stores everything. Called from Update when the closing zoom ends.
		PDO.SaveData();
	}

	// set basic level stuff
	public void SetLevelProps()
	{
		// amount of coins needed to pass the level
		PDO.COINS_NEEDED = (int)PDO.LEVELS_DATA["level"+CURRENT_LEVEL]["requiredcoins"].n;
		CoinsToCollect = PDO.COINS_NEEDED;

		// total amount of coins is always the same
		TotalCoins = (int)PDO.LEVELS_DATA["level"+CURRENT_LEVEL]["totalcoins"].n;

		CurrentLevel = CURRENT_LEVEL;

		// total time player has to complete the level
		totalTime = (int)PDO.LEVELS_DATA["level"+CURRENT_LEVEL]["allowedtime"].n;
		// The countdown starts equal to totalTime.
		timeLeft = (int)PDO.LEVELS_DATA["level"+CURRENT_LEVEL]["allowedtime"].n;

		// dark levels
		// or, to be able to see something...
		if (PDO.LAST_SELECTED_LEVEL >= 9 && PDO.LAST_SELECTED_LEVEL < 17)
		{
			// Levels 9 through 16 are lit only by the man's own light. The camera light is off,
			// and the man's light is brighter, moved to z -1.2 and given range 150 instead of 30.
			GameObject.Find("Main Camera").GetComponent<Light>().intensity = 0.0f;
			manTrans.GetComponentInChildren<Light>().intensity = 1.6f;
			manTrans.GetComponentInChildren<Light>().gameObject.transform.localPosition = new Vector3(0, 0, -1.2f);
			manTrans.GetComponentInChildren<Light>().range = 150.0f;
		}
		else
		{
			GameObject.Find("Main Camera").GetComponent<Light>().intensity = 0.4f;
			manTrans.GetComponentInChildren<Light>().intensity = 1.55f;
			manTrans.GetComponentInChildren<Light>().gameObject.transform.localPosition = new Vector3(0, 0, 0);
			manTrans.GetComponentInChildren<Light>().range = 30.0f;
		}
	}

	public void ToggleSpecials()
	{
		// The level-1 helper is told about every toggle, including one refused below because the
		// pause menu is open.
		if (CURRENT_LEVEL == 1 && GameObject.Find("HelperCanvas")!=null)
			GameObject.Find("HelperCanvas").GetComponent<Helper>().SpecialsMenuToggled();

		if (pauseMenu.activeSelf)
			return;

		if (specials.activeSelf)
		{
			HideSpecials();
		}
		else
		{
			manTrans.GetComponent<TheManScript>().StopLoopingSounds();
			Time.timeScale = 0.0f;
			specials.SetActive(true);
			foundSpecials.SetActive(false);

			// Item counts are shown from ITEMS_DATA while the game is paused behind the panel.
			foreach (Text aText in specials.GetComponentsInChildren<Text>())
			{
				if (aText.name == "TimeItemsLeft")
					aText.text = string.Empty + PDO.ITEMS_DATA["moretime"].n;

				if (aText.name == "InvincibilityItemsLeft")
					aText.text = string.Empty + PDO.ITEMS_DATA["invincibility"].n;

				if (aText.name == "ToggleItemsLeft")
					aText.text = string.Empty + PDO.ITEMS_DATA["toggleswitches"].n;
			}
		}
	}

	/// <summary>
	/// Resumes play, hides the item and suggestion panels, and saves. TimedInvincibility and
	/// ToggleAllSwitches end here, which stores their item decrements.
	/// </summary>
	public void HideSpecials()
	{
		Time.timeScale = 1.0f;

		if (CURRENT_LEVEL == 1 && GameObject.Find("HelperCanvas")!=null)
			GameObject.Find("HelperCanvas").GetComponent<Helper>().SpecialsMenuToggled();

		specials.SetActive(false);
		specialsSuggest.SetActive(false);

		PDO.SaveData();
	}

	/// <summary>
	/// Example: with 10 required and a pickup worth 15, CoinsToCollect goes to -5 and is clamped to
	/// 0. CollectedCoins and the balance both rise by 15, but the balance is not saved here.
	/// </summary>
	public void FoundCoin(int value)
	{
		// if level is cleared - ignore
		if (levelPassed || outOfTime)
			return;

		// if all coins are found then don't substract negative amount
		if (CoinsToCollect > 0)
			CoinsToCollect -= value;

		// if negative - force set to 0
		if (CoinsToCollect < 0)
			CoinsToCollect = 0;

		// collect the game coin
		CollectedCoins += value;

		// give the real coin
		PDO.ITEMS_DATA.SetField("totalcoins", (int)PDO.ITEMS_DATA["totalcoins"].n +value);

		coinsText.text = "Minerals required " + CoinsToCollect;

		// Only collecting every mineral clears the level; reaching 0 required does not. UpdatePDO
		// runs while outOfTime is still false, so NEXT_LEVEL becomes the following level.
		if (TotalCoins - CollectedCoins <= 0)
		{
			UpdatePDO();

			bigText.SetActive(true);
			bigText.GetComponent<Text>().text = "Level cleared!";
			LevelCompleted();
		}
	}

	// show offer screen
	private void ShowRewardedVideoOffer()
	{
		// The offer waits on a paused screen. AcceptSuggestion then plays the network stored in
		// currentAdOffer.
		suggestType = "rewardedvideo";

		computerOffer.SetActive(true);
		gameButtons.SetActive(false);
		manTrans.GetComponent<TheManScript>().StopLoopingSounds();
		Time.timeScale = 0.0f;
	}

	// show offer screen
	private void ShowMoreAppsOffer()
	{
		// Accepting this offer attaches didCloseMoreApps and opens the Chartboost more-apps page.
		suggestType = "moreapps";

		specialsSuggest.SetActive(true);

		foreach (Text aText in specialsSuggest.GetComponentsInChildren<Text>())
		{
			if (aText.name == "MainText")
			{
				aText.text = "The computer has an unbelievable offer available!\n\n" +
					"Install and play a game\n" +
					"and earn 800 minerals!\n\n" +
					"Accept the offer?";
			}
		}

		manTrans.GetComponent<TheManScript>().StopLoopingSounds();
		Time.timeScale = 0.0f;
	}

	public void FoundPouch()
	{
		// if level is cleared - ignore
		if (levelPassed || outOfTime)
			return;

		foundSpecials.SetActive(true);

		// 5 times a random float in [2, 5], rounded, gives 10 to 25 minerals; for example, 3.2
		// gives 16. The panel stays paused until HidePouch, but the reward is saved right away.
		int minerals = Mathf.RoundToInt(5f * Random.Range(2f, 5f));

		foreach (Text aText in foundSpecials.GetComponentsInChildren<Text>())
		{
			if (aText.name == "MainText")
				aText.text = "You found " + minerals + " minerals\nthe minerals are now added\nto your total balance\n\nUse minerals in the store";

			if (aText.name == "TimeItems")
				aText.text = string.Empty;

			if (aText.name == "InvincibilityItems")
				aText.text = string.Empty;

			if (aText.name == "ToggleItems")
				aText.text = string.Empty;
		}


		manTrans.GetComponent<TheManScript>().StopLoopingSounds();
		Time.timeScale = 0.0f;

		PDO.ITEMS_DATA.SetField("totalcoins", (int)PDO.ITEMS_DATA["totalcoins"].n + minerals);
		PDO.SaveData();
	}

	public void FoundComputer()
	{
		// Drops any reward left from an earlier video.
		rewardOk = false;

		manTrans.GetComponent<TheManScript>().StopLoopingSounds();
		manTrans.GetComponent<TheManScript>().Freeze();
		manTrans.GetComponent<TheManScript>().UnFreeze();

		// use whats possible. first unity, then chartboost
		if (Advertisement.isReady())
		{
			// Offer priority is a ready Unity Ads video, then a cached Chartboost rewarded video,
			// then the more-apps page. With none available, a paused message panel is shown
			// instead.
			currentAdOffer = "unityAds";
			ShowRewardedVideoOffer();
		}
		else if (Chartboost.hasRewardedVideo(CBLocation.Default))
		{
			currentAdOffer = "chartboost";
			ShowRewardedVideoOffer();
		}
		else if (Chartboost.hasMoreApps(CBLocation.Default))
		{
			ShowMoreAppsOffer();
		}
		else
		{
			foundSpecials.SetActive(true);

			foreach (Text aText in foundSpecials.GetComponentsInChildren<Text>())
			{
				if (aText.name == "MainText")
					aText.text = "The computer is running\na virus scan\nand cannot be used right now\nPlease, try again later";

				if (aText.name == "TimeItems")
					aText.text = string.Empty;

				if (aText.name == "InvincibilityItems")
					aText.text = string.Empty;

				if (aText.name == "ToggleItems")
					aText.text = string.Empty;
			}

			manTrans.GetComponent<TheManScript>().StopLoopingSounds();
			Time.timeScale = 0.0f;
		}
	}

	public void ShowMoreAppsIfAvailable()
	{
		// Opens the page only when Chartboost has one cached. No close handler is attached on this
		// path.
		if (Chartboost.hasMoreApps(CBLocation.Default))
			Chartboost.showMoreApps(CBLocation.Default);
	}

	public void FoundVendingMachine()
	{
		// if level is cleared - ignore
		if (levelPassed || outOfTime)
			return;

		// update by default. then if user buys - updates
		PDO.MoreAppsAvailable = Chartboost.hasMoreApps(CBLocation.Default);
		// Whether Chartboost has more apps cached is stored and saved before the store opens. The
		// man is then frozen and the game paused, and CloseStore undoes each step.
		PDO.SaveData();

		manTrans.GetComponent<TheManScript>().StopLoopingSounds();
		manTrans.GetComponent<TheManScript>().Freeze();
		store.SetActive(true);
		gameButtons.SetActive(false);
		Time.timeScale = 0.0f;
	}

	public void CloseStore()
	{
		manTrans.GetComponent<TheManScript>().UnFreeze();
		Time.timeScale = 1.0f;
		store.SetActive(false);
		gameButtons.SetActive(true);
	}

	public void HidePouch()
	{
		// Undoes the pause that the pouch, computer and video-result messages set when they show
		// this panel.
		Time.timeScale = 1.0f;
		foundSpecials.SetActive(false);
	}


	// level reset - from menu "restart"
	public void ResetMan()
	{
		// Only raises a flag. The next Update moves the man back, restores gravity and time scale,
		// and clears invincibility.
		doReset = true;
	}

	public void OpenPauseMenu()
	{
		// Works as a toggle. It will not open over the item panel or while time is already
		// stopped, so it never takes over another panel's pause.
		if (pauseMenu.activeSelf)
		{
			ClosePauseMenu();
			return;
		}

		if (specials.activeSelf || Time.timeScale == 0.0f)
			return;

		manTrans.GetComponent<TheManScript>().StopLoopingSounds();
		pauseMenu.SetActive(true);
		totalMineralsText.text = "You have " + PDO.ITEMS_DATA.GetField("totalcoins").n + " minerals";

		UpdateAudioButtons();

		Time.timeScale = 0.0f;
	}

	public void UpdateAudioButtons()
	{
		// Shows exactly one button of each sound pair according to SFX_ON and MUSIC_ON, then saves
		// the setting.
		foreach (Transform child in pauseMenu.GetComponentsInChildren<Transform>())
		{
			if (PDO.SFX_ON)
			{
				sfxButton.SetActive(true);
				sfxIsOffButton.SetActive(false);
			}

			if (!PDO.SFX_ON)
			{
				sfxButton.SetActive(false);
				sfxIsOffButton.SetActive(true);
			}

			if (PDO.MUSIC_ON)
			{
				musicButton.SetActive(true);
				musicIsOffButton.SetActive(false);
			}

			if (!PDO.MUSIC_ON)
			{
				musicButton.SetActive(false);
				musicIsOffButton.SetActive(true);
			}
		}

		PDO.SaveData();
	}

	public void ToggleSfx()
	{
		PDO.SFX_ON = !PDO.SFX_ON;
		UpdateAudioButtons();
	}

	public void ToggleMusic()
	{
		PDO.MUSIC_ON = !PDO.MUSIC_ON;

		// Uses the Background object kept from the menu scene to pause or resume the music.
		if (PDO.MUSIC_ON)
			GameObject.Find("Background").GetComponent<MenuBackgroundScript>().ResumeBackgrdoundMusic();
		else
			GameObject.Find("Background").GetComponent<MenuBackgroundScript>().PauseBackgrdoundMusic();

		UpdateAudioButtons();
	}

	public void ClosePauseMenu()
	{
		pauseMenu.SetActive(false);
		Time.timeScale = 1.0f;
	}

	public void BackToMainMenu()
	{
		if (Everyplay.IsRecording())
			Everyplay.StopRecording();

		Application.LoadLevel("thegame");
	}

	public void ResetLevel()
	{
		// Reloading the level scene restarts all of its state.
		Application.LoadLevel("level" + CURRENT_LEVEL);
	}

	// player hit spikes, a bullet or a laser
	public void StopReactingAndReset(string didHitStr = "spikes")
	{
		// can't reset in this state
		if (invincible || outOfTime || levelPassed)
			return;

		// give a chance to continue playing
		if ((int)PDO.ITEMS_DATA["invincibility"].n > 0)
		{
			// With invincibility items in stock, the hit becomes a paused offer, answered through
			// AcceptSuggestion or DontAcceptSuggestion. didHitStr picks the wording; any other
			// value leaves the text as it was.
			suggestType = "invincibility";
			specialsSuggest.SetActive(true);

			foreach (Text aText in specialsSuggest.GetComponentsInChildren<Text>())
			{
				if (aText.name == "MainText")
				{
					if (didHitStr == "spikes")
						aText.text = "You hit the spikes, but you have\n" + PDO.ITEMS_DATA["invincibility"].n + " timed invincibility item(s) in your pocket\n\n" +
							"Do you want to use a timed invincibility item\nand avoid being returned to the beginning?";
					else if (didHitStr == "bullet")
						aText.text = "Arrow hit you, but you have\n" + PDO.ITEMS_DATA["invincibility"].n + " timed invincibility item(s) in your pocket\n\n" +
							"Do you want to use a timed invincibility item\nand avoid being returned to the beginning?";
					else if (didHitStr == "laser")
						aText.text = "Laser hit you, but you have\n" + PDO.ITEMS_DATA["invincibility"].n + " timed invincibility item(s) in your pocket\n\n" +
							"Do you want to use a timed invincibility item\nand avoid being returned to the beginning?";
				}
			}

			manTrans.GetComponent<TheManScript>().StopLoopingSounds();
			Time.timeScale = 0.0f;
		}
		else
		{
			bigText.SetActive(true);

			if (didHitStr == "spikes")
				bigText.GetComponent<Text>().text = "You hit the spikes";
			else if (didHitStr == "bullet")
				bigText.GetComponent<Text>().text = "Arrow hit you";
			else if (didHitStr == "laser")
				bigText.GetComponent<Text>().text = "You got hit by laser";

			// Without items the hit plays in slow motion. At timeScale 0.4, the 0.5-second wait in
			// WaitAndReset lasts about 1.25 real seconds while the man falls, and then the reset
			// flag is raised.
			Time.timeScale = 0.4f;

			// will make player not react to ground and keep falling...
			manTrans.GetComponent<TheManScript>().StopReacting();
			StartCoroutine(WaitAndReset());
		}
	}

	IEnumerator WaitAndReset()
	{
		yield return new WaitForSeconds(0.5f);
		ResetMan();
	}

	private void LevelCompleted()
	{
		// Update sees levelPassed next frame and starts the closing zoom.
		levelPassed = true;

		specials.SetActive(false);
		specialsSuggest.SetActive(false);
		foundSpecials.SetActive(false);
		gameButtons.SetActive(false);
	}

	private void OutOfTime()
	{
		// Called by Update when timeLeft reaches 0 during play. The man is frozen. If a time item
		// exists, or either network has a video ready, a paused "moretime" offer is shown,
		// preferring the item, then Unity Ads, then Chartboost.
		gameButtons.SetActive(false);

		manTrans.GetComponent<TheManScript>().Freeze();

		// if has more time items OR has unity ads OR has chartboost rewardedvideo ready
		if (PDO.ITEMS_DATA["moretime"].n > 0.0f || Advertisement.isReady() || Chartboost.hasRewardedVideo(CBLocation.Default))
		{
			suggestType = "moretime";
			specialsSuggest.SetActive(true);

			foreach (Text aText in specialsSuggest.GetComponentsInChildren<Text>())
			{
				if (aText.name == "MainText")
				{
					if (PDO.ITEMS_DATA["moretime"].n > 0.0f)
					{
						aText.text = "Time is up, but you still have\n" + PDO.ITEMS_DATA["moretime"].n + " time extension item(s) in your pocket\n\n" +
							"Do you want to use a time extension item?";
					}
					else
					{
						if (Advertisement.isReady())
							currentAdOffer = "unityAds";
						else
							currentAdOffer = "chartboost";

						aText.text = "You ran out of time\n\n" +
							"Watch a short video and get more time\n" +
							"to complete the level?";
					}
				}
			}

			// The banner is blanked but left active behind the offer.
			bigText.GetComponent<Text>().text = string.Empty;
			bigText.SetActive(true);

			manTrans.GetComponent<TheManScript>().StopLoopingSounds();
			Time.timeScale = 0.0f;
		}
		else
		{
			// With no way to get more time the level ends: a pass if CoinsToCollect is 0,
			// otherwise a fail. Update then records it with UpdatePDO.
			bigText.SetActive(true);
			bigText.GetComponent<Text>().text = "Time is up";

			if (CoinsToCollect > 0)
				LevelFailed();
			else
				LevelCompleted();
		}
	}

	public void DontAcceptSuggestion()
	{
		// Declining gives the normal slow-motion reset but sets invincible, so hits during the
		// fall are ignored until Update's reset clears it. This branch returns before suggestType
		// is cleared.
		if (suggestType == "invincibility")
		{
			specialsSuggest.SetActive(false);

			bigText.SetActive(true);
			bigText.GetComponent<Text>().text = "You got hit!";

			Time.timeScale = 0.4f;

			// will make player not react to ground and keep falling...
			manTrans.GetComponent<TheManScript>().StopReacting();
			StartCoroutine(WaitAndReset());

			invincible = true;
			return;
		}
		else if (suggestType == "moretime")
		{
			// Ends the level as OutOfTime would with nothing offered. The result is recorded here
			// because Update's UpdatePDO call ran while the offer was open.
			Time.timeScale = 1.0f;

			bigText.SetActive(true);
			bigText.GetComponent<Text>().text = "Time is up";

			if (CoinsToCollect > 0)
				LevelFailed();
			else
				LevelCompleted();

			UpdatePDO();
		}
		else if (suggestType == "moreapps")
		{
			// Declining an ad or more-apps offer just resumes play.
			Time.timeScale = 1.0f;

			gameButtons.SetActive(true);
			specialsSuggest.SetActive(false);

		}
		else if (suggestType == "rewardedvideo")
		{
			Time.timeScale = 1.0f;

			gameButtons.SetActive(true);
			computerOffer.SetActive(false);
		}

		suggestType = string.Empty;
	}

	public void AcceptSuggestion()
	{
		gameButtons.SetActive(true);
		specialsSuggest.SetActive(false);

		if (suggestType == "invincibility")
		{
			manTrans.GetComponent<TheManScript>().UnFreeze();
			// TimedInvincibility takes an item and resumes time through HideSpecials.
			TimedInvincibility();
		}
		else if (suggestType == "moretime")
		{
			// if has more time items
			if (PDO.ITEMS_DATA["moretime"].n > 0.0f)
			{
				manTrans.GetComponent<TheManScript>().UnFreeze();
				// AddMoreTime resumes time and takes the item. The countdown chain had ended, so
				// it is restarted.
				AddMoreTime();
				StartCoroutine(UpdateTimeLeft());
			}
			// else, if inventory is empty...
			else
			{
				manTrans.GetComponent<TheManScript>().UnFreeze();
				// With no time item, the ad chosen in OutOfTime plays. Time stays at 0 until the
				// completion and dismiss handlers add time and resume.
				PDO.DID_WATCH_VIDEO = true;

				// backgroundmusic handled in didDismiss callback func
				GameObject.Find("Background").GetComponent<MenuBackgroundScript>().PauseBackgrdoundMusic();

				// use whats offered. 1st Chartboost. 2nd UnityAds
				if (currentAdOffer == "chartboost")
				{
					Chartboost.showRewardedVideo(CBLocation.Default);
				}
				else if (currentAdOffer == "unityAds")
				{
					ShowOptions options = new ShowOptions();
					options.pause = true;
					// Only a "Finished" result counts. Completion runs first so that
					// didDismissRewardedVideo sees rewardOk.
					options.resultCallback = result => {
						if (result.ToString() == "Finished")
						{
							rewardOk = true;
							didCompleteUnityAdsVideo();
							didDismissRewardedVideo(null);
						}
						else
							didDismissRewardedVideo(null);
					};

					Advertisement.Show(null, options);
				}
			}
		}
		else if (suggestType == "moreapps")
		{
			// Attaches the one-shot close handler before the page opens.
			Chartboost.didCloseMoreApps += didCloseMoreApps;
			Chartboost.showMoreApps(CBLocation.Default);
		}
		else if (suggestType == "rewardedvideo")
		{
			// The computer-offer video is worth 100 minerals, credited by the completion handler
			// and reported by the dismiss handler.
			PDO.DID_WATCH_VIDEO = true;

			computerOffer.SetActive(false);
			gameButtons.SetActive(true);

			// backgroundmusic handled in didDismiss callback func
			GameObject.Find("Background").GetComponent<MenuBackgroundScript>().PauseBackgrdoundMusic();

			// use whats offered. 1st Chartboost. 2nd UnityAds
			if (currentAdOffer == "chartboost")
			{
				Chartboost.showRewardedVideo(CBLocation.Default);
			}
			else if (currentAdOffer == "unityAds")
			{
				ShowOptions options = new ShowOptions();
				options.pause = true;
				options.resultCallback = result => {
					if (result.ToString() == "Finished")
					{
						rewardOk = true;
						didCompleteUnityAdsVideo();
						didDismissRewardedVideo(null);
					}
					else
						didDismissRewardedVideo(null);
				};

				Advertisement.Show(null, options);
			}
		}
	}

	public void LevelFailed()
	{
		// outOfTime marks a failed ending. Update uses it to load "outoftime", and UpdatePDO uses
		// it to repeat this level.
		outOfTime = true;

		specials.SetActive(false);
		specialsSuggest.SetActive(false);
		foundSpecials.SetActive(false);
		gameButtons.SetActive(false);
	}

	private void UpdatePDO()
	{
		// Passes the result to the next scene through the data object. On level 4, NEXT_LEVEL
		// becomes 4 after a fail and 5 otherwise, so a fail must set outOfTime before this runs.
		PDO.TIME_LEFT_ON_COMPLETE = timeLeft;
		PDO.MAXIMUM_COINS = TotalCoins;
		PDO.COINS_COLLECTED = CollectedCoins;
		PDO.CURRENT_ROUND++;

		if (outOfTime)
			PDO.NEXT_LEVEL = CurrentLevel;
		else
			PDO.NEXT_LEVEL = CurrentLevel + 1;
	}

	IEnumerator UpdateTimeLeft()
	{
		// One tick per scaled second, so pauses stop the clock. The chain ends itself when the
		// level is over or when timeLeft reaches 0, and Update then sees the time-out. Start a new
		// chain only after the old one has ended, or the time runs down twice as fast.
		yield return new WaitForSeconds(1.0f);

		// if level was passed while waiting - stop time countdown
		if (outOfTime || levelPassed)
			yield break;

		timeLeft--;

		SetTimeLeftText();

		if (timeLeft > 0)
			StartCoroutine(UpdateTimeLeft());
	}

	void SetTimeLeftText()
	{
		// ----------------------------
		// Set correct time on the panel
		// ----------------------
		int seconds = (timeLeft % 60);
		// Two-digit MM:SS: 125 gives 2 and 5, shown as "02:05". The required-minerals label is
		// refreshed too.
		int minutes = timeLeft/60;

		string sSeconds = seconds + string.Empty;
		string sMinutes = minutes + string.Empty;

		if (seconds < 10)
			sSeconds = "0" + sSeconds;

		if (minutes < 10)
			sMinutes = "0" + sMinutes;

		string finalString = sMinutes + ":" + sSeconds;
		timeLeftText.text = "Time left " + finalString;
		coinsText.text = "Minerals required " + CoinsToCollect;
	}

	void SetInvincibilityTimeLeftText()
	{
		// Same MM:SS format, written to the InvincibleText object found on each call.
		int seconds = (invincibilityTimeLeft % 60);
		int minutes = invincibilityTimeLeft/60;

		string sSeconds = seconds + string.Empty;
		string sMinutes = minutes + string.Empty;

		if (seconds < 10)
			sSeconds = "0" + sSeconds;

		if (minutes < 10)
			sMinutes = "0" + sMinutes;

		string finalString = sMinutes + ":" + sSeconds;
		GameObject.Find("InvincibleText").GetComponent<Text>().text = "Invincibility left " + finalString;
	}

	public void TimedInvincibility()
	{
		// Does nothing without an item. Otherwise it takes one, starts a 10-second countdown, and
		// closes the item panel, which resumes time and saves.
		if ((int)PDO.ITEMS_DATA["invincibility"].n == 0)
			return;

		// take away 1 invincibility item
		PDO.ITEMS_DATA.SetField("invincibility", PDO.ITEMS_DATA["invincibility"].n - 1.0f);

		invincibilityTimeLeft = 10;
		StartCoroutine(CountDownInvincibility());

		invincible = true;

		SetInvincibilityTimeLeftText();

		HideSpecials();
	}

	IEnumerator CountDownInvincibility()
	{
		// Trace from 10: each scaled second subtracts 1. At 0 invincibility ends but the label
		// still shows 00:00 for one more second. At -1 the label is cleared and the chain stops.
		yield return new WaitForSeconds(1.0f);

		invincibilityTimeLeft--;

		if (invincibilityTimeLeft == 0)
			invincible = false;

		if (invincibilityTimeLeft > -1)
		{
			StartCoroutine(CountDownInvincibility());
			SetInvincibilityTimeLeftText();
		}
		else
		{
			GameObject.Find("InvincibleText").GetComponent<Text>().text =string.Empty;
		}
	}

	public void ToggleAllSwitches()
	{
		if ((int)PDO.ITEMS_DATA["toggleswitches"].n == 0)
			return;

		// take away 1 toggle switches item
		PDO.ITEMS_DATA.SetField("toggleswitches", PDO.ITEMS_DATA["toggleswitches"].n - 1.0f);

		GameObject ground = GameObject.Find("Ground");

		// GetComponentsInChildren includes Ground itself. Every object whose name contains
		// "SwitchBox" and that has a SwitchScript is opened.
		foreach (Transform child in ground.GetComponentsInChildren<Transform>())
		{
			// if found child with "SwitchBox" AND has switch script
			if (child.name.IndexOf("SwitchBox") != -1 && child.GetComponent<SwitchScript>() != null)
				child.GetComponent<SwitchScript>().AutoOpen();
		}

		HideSpecials();
	}

	public void UseTimeItem()
	{
		// Does not start a countdown. The running chain goes on from the raised value.
		if ((int)PDO.ITEMS_DATA["moretime"].n == 0)
			return;

		AddMoreTime();
	}

	public void AddMoreTime()
	{
		// 40 seconds are added, so 0 becomes 40 and shows as 00:40. An item is taken only if one
		// exists, so time earned from a video leaves the count at 0.
		timeLeft += 40;
		SetTimeLeftText();

		HideSpecials();

		if ((int)PDO.ITEMS_DATA["moretime"].n == 0)
			return;

		// take away 1 time coin
		PDO.ITEMS_DATA.SetField("moretime", PDO.ITEMS_DATA["moretime"].n - 1.0f);
	}

	// update is called once per frame
	void Update()
	{
		// Nothing more runs once a result scene load has been requested.
		if (dontUpdate)
			return;

		if (levelPassed || outOfTime)
		{
			// Each frame the camera eases toward 5 units in front of the man and the field of view
			// toward 15. Once it is no longer above 17, the record is written and the result scene
			// loads. The lerps use scaled deltaTime, so the shot only moves while time runs.
			if (cam.fieldOfView > 17.0f)
			{
				// focus on the man :)
				Vector3 newPos = manTrans.position;
				newPos.z = -5.0f;

				Vector3 finalPos = Vector3.Lerp(camTrans.position, newPos, Time.deltaTime * 2.4f);
				camTrans.position = finalPos;

				camTrans.LookAt(manTrans);
				cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, 15.0f, Time.deltaTime * 0.8f);
			}
			else
			{
				CreateLevelJSON();

				if (levelPassed)
					Application.LoadLevelAsync("levelpassed");

				if (outOfTime)
					Application.LoadLevelAsync("outoftime");

				dontUpdate = true;
			}
		}
		else if (startingUp)
		{
			// First frame after Start: the camera is placed 1.2 above the man and the only
			// countdown chain is started.
			Vector3 newPos = manTrans.position;
			newPos.y += 1.2f;
			newPos.z = -10;
			camTrans.position = newPos;

			StartCoroutine(UpdateTimeLeft());

			gameButtons.SetActive(true);
			specials.SetActive(false);
			foundSpecials.SetActive(false);

			startingUp = false;
		}
		else
		{
			// back to victory map if pressing escape button and if time scale is not 0.0f
			if ((int)Time.timeScale == 1 && Input.GetKeyDown(KeyCode.Escape))
			{
				// The int cast turns the slow-motion 0.4 into 0, so Escape is ignored then as well
				// as while paused.
				Application.LoadLevel("thegame");
			}

			if (Input.GetKeyDown("1"))
			{
				PDO.ITEMS_DATA.SetField("moretime", 2);
				PDO.ITEMS_DATA.SetField("invincibility", 2);
				PDO.ITEMS_DATA.SetField("toggleswitches", 2);
			}
			if (Input.GetKeyDown("3"))
			{
				PDO.ITEMS_DATA.SetField("totalcoins", 10000);
			}

			if (Input.GetKeyDown("9"))
			{
				camTargetDistance -= 0.5f;
				Debug.Log(camTargetDistance);
			}

			if (Input.GetKeyDown("8"))
			{
				camTargetDistance += 0.5f;
				Debug.Log(camTargetDistance);
			}

			if (Input.GetKeyDown("q"))
				timeLeft = timeLeft - (timeLeft - 1);

			if (Input.GetKeyDown("w"))
			{

				bigText.SetActive(true);
				bigText.GetComponent<Text>().text = "You hit the spikes";

			}

			if (Input.GetKeyDown("2"))
			{
				Debug.Log("counting");
				int amount = 0;

				foreach (CoinScript aCoin in GameObject.Find("Coins").GetComponentsInChildren<CoinScript>())
				{
					amount += aCoin.COIN_VALUE;
				}

				Debug.Log("total amount = " + amount);
			}

			// while the offer of more time is on screen, time is not up again
			if (timeLeft <= 0 && Time.timeScale > 0.0f)
			{
				// Returning skips the reset and camera work for this frame.
				OutOfTime();

				// the level ends now, unless more time is offered
				if (outOfTime || levelPassed)
					UpdatePDO();

				return;
			}
			else if (manTrans.position.y < -40.0f || manTrans.position.y > 40.0f || doReset == true)
			{
				// Reset when the man leaves the -40 to 40 band in y or ResetMan asked for it.
				// Gravity is set back to downward and time, reactions and invincibility are
				// restored. The countdown and collected minerals are kept.
				bigText.SetActive(true);
				bigText.GetComponent<Text>().text = string.Empty;
				bigText.SetActive(false);

				// flip back vertically, if gravity is inverted
				if (Physics2D.gravity.y > 0.0f)
				{
					manTrans.GetComponent<TheManScript>().FlipVertical();
					Physics2D.gravity = -Physics2D.gravity;
				}

				if (Physics2D.gravity.y < 0.0f)
					negativeGravity = true;
				else
					negativeGravity = false;

				Time.timeScale = 1.0f;

				manTrans.GetComponent<TheManScript>().continueReacting();

				invincible = false;

				doReset = false;
				// Velocity is zeroed so the man does not carry his falling speed into the start
				// point.
				manTrans.GetComponent<Rigidbody2D>().velocity = new Vector2(0.0f, 0.0f);
				manTrans.position = ORIG_MAN_POSITION;
			}
			else
			{
				// The camera targets 3 units above the man (gravity down) or below him (gravity
				// up). A factor of 12 × deltaTime closes about a fifth of the gap per frame at 60
				// fps, and LerpAngle treats the 338-degree tilt as -22.
				if (negativeGravity)
				{
					if (camTrans.position.x != manTrans.position.x ||
						camTrans.position.y != manTrans.position.y + 3)
					{
						Vector3 newPos = manTrans.position;
						newPos.y += 3;
						newPos.z = -camTargetDistance;

						Vector3 finalPos = Vector3.Lerp(camTrans.position, newPos, Time.deltaTime * 12.0f);
						camTrans.position = finalPos;

						camTargetAngle = Mathf.LerpAngle(camTargetAngle, 22.0f, Time.deltaTime * 12.0f);

						camTrans.localEulerAngles = new Vector3(camTargetAngle, 0.0f, 0.0f);
					}
				}
				else
				{
					if (camTrans.position.x != manTrans.position.x ||
						camTrans.position.y != manTrans.position.y - 3)
					{
						Vector3 newPos = manTrans.position;
						newPos.y -= 3;
						newPos.z = -camTargetDistance;

						Vector3 finalPos = Vector3.Lerp(camTrans.position, newPos, Time.deltaTime * 12.0f);
						camTrans.position = finalPos;

						camTargetAngle = Mathf.LerpAngle(camTargetAngle, 338.0f, Time.deltaTime * 12.0f);

						camTrans.localEulerAngles = new Vector3(camTargetAngle, 0.0f, 0.0f);
					}
				}
			}
		}
	}

	public void InstructionsDone()
	{
		// Restores the game buttons, which otherwise stay as the last panel left them.
		gameButtons.SetActive(true);
	}
}
