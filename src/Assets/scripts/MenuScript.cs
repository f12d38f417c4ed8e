/*
 * Prepares the main menu. Start loads the saved level, world, bonus game and item data from
 * PlayerPrefs into the shared persisted data object, or builds and saves default tables when a key
 * is empty. It restores the level choice and sound settings, builds level data, and asks the ad
 * services to cache content. The public methods are button targets that load scenes. StartGame
 * picks the world scene from the last selected level.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using ChartboostSDK;
using UnityEngine.Advertisements;

public class MenuScript : MonoBehaviour
{
	private GameDataObject PDO;
	void Start ()
	{
		if (GameObject.Find ("GameControlCanvas") != null) {
			Destroy (GameObject.Find ("GameControlCanvas"));
		}
		// The persisted data object must exist in this scene; it is kept alive across scene loads
		// so later scenes can find it by name.
		DontDestroyOnLoad (GameObject.Find ("PersistedData"));
		PDO = GameObject.Find ("PersistedData").GetComponent<GameDataObject> ();
		PDO.CheckForRewards();

		GameObject.Find ("Background").GetComponent<MenuBackgroundScript> ().StartMovement ();

		String bgJson = PlayerPrefs.GetString ("bonusgamesjson", null);
		if (string.IsNullOrEmpty (bgJson)) {
			CreateBonusGamesJSON ();
		} else {
			// Each saved table replaces its default only when its PlayerPrefs string is non-empty.
			PDO.BONUS_GAMES_DATA = new JSONObject (bgJson, -2, false, false);
		}

		String levelsJson = PlayerPrefs.GetString ("levelsjson", null);
		if (string.IsNullOrEmpty (levelsJson)) {
			CreateLevelsJSON ();
		} else {
			PDO.LEVELS_DATA = new JSONObject (levelsJson, -2, false, false);
		}
		
		String worldsJson = PlayerPrefs.GetString ("worldsjson", null);
		if (string.IsNullOrEmpty (worldsJson)) {
			CreateWorldsJSON ();
		} else {
			PDO.WORLDS_DATA = new JSONObject (worldsJson, -2, false, false);
		}
	
		String itemsJson = PlayerPrefs.GetString ("itemsjson", null);
		if (string.IsNullOrEmpty (itemsJson)) {
			CreateItemsJSON();
		} else {
			PDO.ITEMS_DATA = new JSONObject (itemsJson, -2, false, false);
		}
		String lastSelectedLevel = PlayerPrefs.GetString ("lastselectedlevel", "1");

		// A missing key yields "1". A stored value that is not an integer makes int.Parse throw.
		PDO.LAST_SELECTED_LEVEL = int.Parse (lastSelectedLevel);
		PDO.NEXT_LEVEL = 1;
		// Settings are stored as the strings True and False. Any other value reads as off.
		PDO.MUSIC_ON = PlayerPrefs.GetString ("music", "True") == "True";
		PDO.SFX_ON = PlayerPrefs.GetString ("sfx", "True") == "True";
		
		PDO.CreateLevelData ();
		if (!Chartboost.hasInterstitial (CBLocation.Default)) {
			Chartboost.cacheInterstitial (CBLocation.Default);
				
		}
		if (!Chartboost.hasRewardedVideo (CBLocation.Default)) {
			Chartboost.cacheRewardedVideo (CBLocation.Default);
		}
		if (!Chartboost.hasMoreApps (CBLocation.Default)) {
			Chartboost.cacheMoreApps (CBLocation.Default);
		}
		// The ad is shown only when the service was already set up by an earlier visit. It is
		// skipped after a rewarded video or more-apps view, and when returning from the bonus
		// menu. NEXT_TARGET still holds the previous scene's value here, because it is reset to
		// mainmenu only at the end of Start.
		if (!Advertisement.isInitialized) {
			Advertisement.allowPrecache = true;
			Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID", false);
		}else if (!PDO.DID_WATCH_VIDEO && PDO.NEXT_TARGET != "bonusmenu" && Advertisement.isReady ()) {
		
			ShowOptions options = new ShowOptions();
			options.pause = true;
			options.resultCallback = result =>{
				// The ad pauses the game, so time scale is restored whatever the result.
				Time.timeScale = 1;
			};	
			Advertisement.Show(null, options);
		}


		if (PDO.MUSIC_ON) {
			GameObject.Find ("Background").GetComponent<SoundManagerScript>().CheckButtons();
			GameObject.Find ("Background").GetComponent<SoundManagerScript>().PlayMenuMusic();
		}

		Time.timeScale = 1;
		PDO.NEXT_TARGET = "mainmenu";
	}

	private void CreateLevelsJSON ()
	{
		JSONObject levelsDataJSON = new JSONObject (JSONObject.Type.OBJECT);
		// Builds 100 level entries named level1 to level100. Only levels 1 and 2 start unlocked,
		// and completion time starts at 10000 so that any real time is lower.
		for (int i = 1; i <= 100; i++) {
			JSONObject level = new JSONObject (JSONObject.Type.OBJECT);
			level.AddField ("totalcoins", 0);
			level.AddField ("requiredcoins", 0);
			level.AddField ("allowedtime", 0);
			level.AddField ("starrating", 0);
			level.AddField ("completiontime", 10000);
			if (i == 1 || i == 2) {
				level.AddField ("unlocked", true);
			} else {
				level.AddField ("unlocked", false);
			}
			level.AddField ("collectedobjects", 0);
			level.AddField ("totalobjects", 0);
			levelsDataJSON.AddField ("level" + i, level);
		}
		PDO.LEVELS_DATA = levelsDataJSON;
		PDO.SaveData ();
	}

	private void CreateBonusGamesJSON ()
	{
		JSONObject bonusGamesDataJSON = new JSONObject (JSONObject.Type.OBJECT);
		// Ten bonus games, bonusgame1 to bonusgame10, all locked.
		for (int i = 1; i <= 10; i++) {
			JSONObject bonusGame = new JSONObject (JSONObject.Type.OBJECT);
			bonusGame.AddField ("unlocked", false);
			bonusGamesDataJSON.AddField ("bonusgame" + i, bonusGame);
		}
		PDO.BONUS_GAMES_DATA = bonusGamesDataJSON;
		PDO.SaveData ();
	}

	private void CreateItemsJSON ()
	{
		JSONObject itemsDataJSON = new JSONObject (JSONObject.Type.OBJECT);
		itemsDataJSON.AddField ("moretime", 0);
		itemsDataJSON.AddField ("invincibility", 0);
		itemsDataJSON.AddField ("toggleswitches", 0);
		itemsDataJSON.AddField ("totalcoins", 0);
		
		PDO.ITEMS_DATA = itemsDataJSON;
		
		PDO.SaveData ();
	}

	private void CreateWorldsJSON ()
	{
		JSONObject worldsDataJSON = new JSONObject (JSONObject.Type.OBJECT);
		// World 1 starts at 1 and worlds 2 to 10 at 0.
		worldsDataJSON.AddField ("world1", 1);
		worldsDataJSON.AddField ("world2", 0);
		worldsDataJSON.AddField ("world3", 0);
		worldsDataJSON.AddField ("world4", 0);
		worldsDataJSON.AddField ("world5", 0);
		worldsDataJSON.AddField ("world6", 0);
		worldsDataJSON.AddField ("world7", 0);
		worldsDataJSON.AddField ("world8", 0);
		worldsDataJSON.AddField ("world9", 0);
		worldsDataJSON.AddField ("world10", 0);
		PDO.WORLDS_DATA = worldsDataJSON;
		PDO.SaveData ();
	}

	public void StartGame ()
	{
		
		// Levels 17 and up load world 3, levels 9 to 16 load world 2, and levels 1 to 8 load world
		// 1. For example, level 9 loads world 2.
		if (PDO.LAST_SELECTED_LEVEL > 16) {
			Application.LoadLevel ("gameboardworld3");
		} else if (PDO.LAST_SELECTED_LEVEL > 8) {
			Application.LoadLevel ("gameboardworld2");
		} else {
			Application.LoadLevel ("gameboardworld1");
		}
	}

	public void ShowBonusMenu ()
	{
		Application.LoadLevel ("bonusmenu");
	}

	public void ShowStore ()
	{
		Application.LoadLevel ("store");
	}

	public void OpenEveryplay() {
		Everyplay.Show ();
	}

	public void ShowHighscores ()
	{
		
	}

	public void QuitGame ()
	{
		Application.Quit ();
	}
}
