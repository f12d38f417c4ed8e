/*
 * Builds the level-complete screen from the shared game data object: it scores the run with stars,
 * stores the rating and unlocks the following level, fills in a summary, and may show an ad or
 * replay a recording. Start must look up the lit-star objects before UpdateJSON runs, because the
 * star coroutine uses them. UpdateJSON saves the new rating before CheckForBonusUnlocks sums
 * ratings, so this run counts toward bonus unlocks. The public methods are button handlers that
 * load other scenes, and all but ShowBonusGamesMenu and CloseBonusGameUnlockedScreen ignore taps
 * while a recording is running.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using ChartboostSDK;

public class LevelPassedScript : MonoBehaviour {

	private GameDataObject PDO;
	private Text summaryText;
	private GameObject s1l;
	private GameObject s2l;
	private GameObject s3l;
	private GameObject bonusGameUnlockedScreen;
	/// <summary>
	/// Number of stars lit so far; ShowStars raises it by one on each pass.
	/// </summary>
	private int showing;
	private GameObject gotMinerals;
	/// <summary>
	/// Stays at 1 unless UpdateJSON finds the run good enough for 2 or 3 stars.
	/// </summary>
	private int gotStars = 1;

	void Start () {

		PDO = GameObject.Find ("PersistedData").GetComponent<GameDataObject>();

		//deactivate stars
		s1l = GameObject.Find("Star1Lit");
		s2l = GameObject.Find("Star2Lit");
		s3l = GameObject.Find("Star3Lit");
		s1l.SetActive(false);
		s2l.SetActive(false);
		s3l.SetActive(false);
		UpdateJSON();

		bonusGameUnlockedScreen = GameObject.Find ("UnlockedBonusGame");
		bonusGameUnlockedScreen.SetActive (false);

		GameObject.Find ("Background").GetComponent<MenuBackgroundScript> ().StartMovement ();
		if (PDO.MUSIC_ON) {
			GameObject.Find ("Background").GetComponent<SoundManagerScript> ().PlayMenuMusic ();
		}

		summaryText = GameObject.Find ("SummaryText").GetComponent<Text> ();
		int clearanceTime = PDO.CLEARANCE_TIME;

		// Splits the seconds into mm:ss with zero padding; 125 seconds gives "02:05", and 100
		// minutes or more prints three minute digits.
		int clearanceSeconds = clearanceTime % 60;
		int clearanceMinutes = clearanceTime / 60;

		string clearanceSecondsString = clearanceSeconds.ToString ();
		string clearanceMinutesString = clearanceMinutes.ToString ();

		if (clearanceSeconds < 10) {
			clearanceSecondsString = "0" + clearanceSecondsString;
		} 
		if (clearanceMinutes < 10) {
			clearanceMinutesString = "0" + clearanceMinutesString;
		} 

		string timeString = clearanceMinutesString + ":" + clearanceSecondsString;

		// The record label appears only when the stored completion time for the level just played
		// equals this run's time exactly.
		if ((int)PDO.LEVELS_DATA ["level" + (PDO.NEXT_LEVEL - 1)] ["completiontime"].n == PDO.CLEARANCE_TIME) {
			timeString += " (RECORD TIME)";
		}

		if (PDO.MAXIMUM_COINS == PDO.COINS_COLLECTED) {
			summaryText.text = "Total minerals in level " + PDO.MAXIMUM_COINS 
				+ "\nCollected minerals " + PDO.COINS_COLLECTED
				+ "\nMinerals needed to pass the level " +  PDO.COINS_NEEDED
				+ "\nClearance time " + timeString
				+ "\n";
		} else {
			summaryText.text = "Total minerals in level " + PDO.MAXIMUM_COINS 
				+ "\nCollected minerals " + PDO.COINS_COLLECTED
				+ "\nMinerals needed to pass the level " +  PDO.COINS_NEEDED
				+ "\nCollect everything to get level clearance time\n";
		}

		if (PDO.NEXT_LEVEL == 9) {
			summaryText.text += "You have completed World 1, tap next level\nto go to World 2";
		}
		if (PDO.NEXT_LEVEL == 17) {
			summaryText.text += "You have completed World 2, tap next level\nto go to World 3";
		}
		// Past level 24 there is no next level to offer.
		if (PDO.NEXT_LEVEL > 24) {
			GameObject.Find ("NextLevelButton").SetActive (false);
		}

		PDO.SendEndData ();

		if (Advertisement.isReady ()) {
			GameObject.Find ("EarnMineralsButton").SetActive (true);
		} else {
			GameObject.Find ("EarnMineralsButton").SetActive (false);
		}

		gotMinerals = GameObject.Find ("GotMinerals");
		gotMinerals.SetActive (false);

		if (Everyplay.IsRecording ()) {
			StartCoroutine (StopRecording ());
		} else if (!PDO.DID_WATCH_VIDEO && PDO.LAST_SELECTED_LEVEL > 1 && Random.Range (0f, 1f) > 0.3f) {
			if(Chartboost.hasInterstitial(CBLocation.Default))
			{
				Chartboost.showInterstitial(CBLocation.Default);
			} else
			{
				Chartboost.cacheInterstitial (CBLocation.Default);
			}
		}

		CheckForBonusUnlocks ();}

	/// <summary>
	/// Star totals come from the starrating field of level1 to level100, so all hundred entries
	/// must exist in the levels data. Each unlocked game is flagged again on every visit, but the
	/// popup and its text appear only when the flag was false; if several unlock at once the last
	/// one checked names the text.
	/// </summary>
	private void CheckForBonusUnlocks() {
		int totalstars = 0;
		string bonusinfotext = "You just unlocked a new bonus game\n\nWould you like to try the bonus game?";

		//check for star total
		for (int i = 1; i <= 100; i++) {
			totalstars += Mathf.RoundToInt (PDO.LEVELS_DATA ["level" + i].GetField ("starrating").n);
		}

		//check for bonusgame1
		JSONObject levelData = PDO.LEVELS_DATA ["level2"];
		if((int)levelData["starrating"].n >= 1) {
			JSONObject bonusGame = PDO.BONUS_GAMES_DATA["bonusgame1"];
			if (!bonusGame.GetField ("unlocked").b) {
				bonusGameUnlockedScreen.SetActive (true);
				bonusinfotext = "You just unlocked the 1st bonus game\n\nWould you like to try the bonus game?";
			}
			bonusGame.SetField("unlocked", true);
			PDO.BONUS_GAMES_DATA.SetField ("bonusgame1", bonusGame);
		}
		//check for bonusgame2
		if (totalstars >= 12) {
			JSONObject bonusGame = PDO.BONUS_GAMES_DATA["bonusgame2"];
			if (!bonusGame.GetField ("unlocked").b) {
				bonusGameUnlockedScreen.SetActive (true);
				bonusinfotext = "You just unlocked the 2nd bonus game\n\nWould you like to try the bonus game?";
			}
			bonusGame.SetField("unlocked", true);
		}
		//check for bonusgame3
		levelData = PDO.LEVELS_DATA ["level10"];
		if((int)levelData["starrating"].n >= 1) {
			JSONObject bonusGame = PDO.BONUS_GAMES_DATA["bonusgame3"];
			if (!bonusGame.GetField ("unlocked").b) {
				bonusGameUnlockedScreen.SetActive (true);
				bonusinfotext = "You just unlocked the 3rd bonus game\n\nWould you like to try the bonus game?";
			}
			bonusGame.SetField("unlocked", true);
			PDO.BONUS_GAMES_DATA.SetField ("bonusgame3", bonusGame);
		}
		//check for bonusgame4
		if (totalstars >= 32) {
			JSONObject bonusGame = PDO.BONUS_GAMES_DATA["bonusgame4"];
			if (!bonusGame.GetField ("unlocked").b) {
				bonusGameUnlockedScreen.SetActive (true);
				bonusinfotext = "You just unlocked the 4th bonus game\n\nWould you like to try the bonus game?";
			}
			bonusGame.SetField("unlocked", true);
			PDO.BONUS_GAMES_DATA.SetField ("bonusgame4", bonusGame);
		}

		// The popup text lives in a child named InfoText; this searches the whole hierarchy under
		// the popup for it.
		foreach (Transform child in bonusGameUnlockedScreen.GetComponentsInChildren<Transform>())
		{
			if (child.name == "InfoText") {
				child.GetComponent<Text> ().text = bonusinfotext;
			} 
		} 
	}

	public void ShowBonusGamesMenu() {
		Application.LoadLevel ("bonusmenu");
	}

	public void CloseBonusGameUnlockedScreen() {
		bonusGameUnlockedScreen.SetActive (false);
	}

	/// <summary>
	/// Waits one second before stopping, then plays the recording back at once.
	/// </summary>
	private IEnumerator StopRecording() {
		yield return new WaitForSeconds (1);
		Everyplay.StopRecording ();
		Everyplay.PlayLastRecording ();
	}

	public void ShowVideo() {

		if (Everyplay.IsRecording ()) {
			return;
		}

		if (PDO.MUSIC_ON) {
			GameObject.Find ("Background").GetComponent<MenuBackgroundScript> ().PauseBackgrdoundMusic ();
		}
		PDO.DID_WATCH_VIDEO = true;
		GameObject.Find ("EarnMineralsButton").SetActive (false);
		ShowOptions options = new ShowOptions ();
		options.pause = true;
		// Only a result whose name is Finished earns the reward; any other result just sets the
		// time scale back to 1.
		options.resultCallback = result => 
		{
			if (result.ToString () == "Finished") {
				didCompleteUnityAdsVideo ();
			} else {
				Time.timeScale = 1;
			}
		};
		Advertisement.Show (null, options);
	}

	private void didCompleteUnityAdsVideo() {
		//whatever gave additional 100c
		PDO.ITEMS_DATA.SetField("totalcoins", (int)PDO.ITEMS_DATA["totalcoins"].n + 100);
		PDO.SaveData ();
		gotMinerals.SetActive (true);
		StartCoroutine (HideGotMinerals ());
	}

	private IEnumerator HideGotMinerals() {
		yield return new WaitForSeconds (3);
		gotMinerals.SetActive (false);
	}

	void UpdateJSON () {

		// Collecting everything gives 3 stars. Otherwise 2 stars need the number missed to be
		// under half the margin above the minimum, using integer division: with 20 total and 10
		// needed, 16 collected gives 5 > 4 and 2 stars, and 15 collected gives 5 > 5, false, so 1
		// star.
		if (PDO.MAXIMUM_COINS == PDO.COINS_COLLECTED) {
			gotStars = 3;
		} else if ((PDO.MAXIMUM_COINS-PDO.COINS_NEEDED)/2 > PDO.MAXIMUM_COINS - PDO.COINS_COLLECTED) {
			gotStars = 2;
		}

		//update scores JSON
		JSONObject ld = PDO.LEVELS_DATA ["level" + (PDO.NEXT_LEVEL - 1)];
		if((int)ld["starrating"].n < gotStars) {
			ld.SetField ("starrating", gotStars);
		}
		PDO.LEVELS_DATA.SetField ("level" + (PDO.NEXT_LEVEL - 1), ld);
		//update next scores JSON
		ld = PDO.LEVELS_DATA ["level" + PDO.NEXT_LEVEL];
		ld.SetField ("unlocked", true);
		PDO.LEVELS_DATA.SetField ("level" + PDO.NEXT_LEVEL, ld);

		PDO.SaveData ();

		StartCoroutine (ShowStars ());

	}

	/// <summary>
	/// Lights one star per pass, 0.2 seconds apart, and starts itself again until the count reaches
	/// gotStars. With 2 stars the first pass lights Star1Lit and the second lights Star2Lit and
	/// stops.
	/// </summary>
	private IEnumerator ShowStars() {

		showing ++;
		yield return new WaitForSeconds (0.2f);
		if (showing == 1) {
			s1l.SetActive(true);
		}
		if (showing == 2) {
			s2l.SetActive(true);
		}
		if (showing == 3) {
			s3l.SetActive(true);
		}
		if (showing < gotStars) {
			StartCoroutine(ShowStars());
		}
	}

	public void RetryLevel() {

		if (Everyplay.IsRecording ()) {
			return;
		}

		Application.LoadLevel ("level"+(PDO.NEXT_LEVEL -1));
	}

	public void NextLevel() {

		if (Everyplay.IsRecording ()) {
			return;
		}

		PDO.LAST_SELECTED_LEVEL = PDO.NEXT_LEVEL;
		PDO.SaveData ();
		// Levels 9 and 17 begin new worlds, so those go to the world board instead of loading the
		// level directly.
		if (PDO.NEXT_LEVEL == 9) {
			Application.LoadLevel ("gameboardworld2");
		} else if (PDO.NEXT_LEVEL == 17) {
			Application.LoadLevel ("gameboardworld3");
		} else {
			Application.LoadLevel ("level"+PDO.NEXT_LEVEL);
		}
	}

	public void OpenStore() {

		if (Everyplay.IsRecording ()) {
			return;
		}

		PDO.NEXT_TARGET = "gameboard";
		Application.LoadLevel ("store");
	}

	public void GoToMenu() {

		if (Everyplay.IsRecording ()) {
			return;
		}

		Application.LoadLevel ("thegame");
	}

	public void ShowGameBoard() {

		if (Everyplay.IsRecording ()) {
			return;
		}

		PDO.LAST_SELECTED_LEVEL = PDO.NEXT_LEVEL;
		// Chooses the world board from the next level: below 9 is world 1, below 17 is world 2,
		// and anything else is world 3.
		if (PDO.NEXT_LEVEL < 9) {
			Application.LoadLevel ("gameboardworld1");
		} else if (PDO.NEXT_LEVEL < 17) {
			Application.LoadLevel ("gameboardworld2");
		} else {
			Application.LoadLevel ("gameboardworld3");
		}
	}

	void Update () {
		// The escape key, which is also the Android back button, always returns to the main scene,
		// even while a recording is running.
		if (Input.GetKeyDown ("escape")) {
			Application.LoadLevel ("thegame");
		}
	}
}
