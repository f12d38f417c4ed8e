/*
 * Sets up the bonus menu and routes its buttons. Start checks each bonus game's requirement. When
 * it is met, Start writes unlocked into BONUS_GAMES_DATA and shows the PlayerPrefs highscore; when
 * it is not, Start hides that game's button, and at the end it saves. The Open methods load a
 * bonus scene only when its unlocked flag is true, while MainMenu or Escape leaves the menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class BonusMenuScript : MonoBehaviour
{
	private GameDataObject PDO;
	
	void Start ()
	{
		// Find PersistedData instance to check if some levels are already done
		if(GameObject.Find("PersistedData") == null) {
			// Without a PersistedData object a reset GameDataObject is used, so the menu works
			// when opened directly.
			PDO = new GameObject().AddComponent<GameDataObject>();
			PDO.reset();
		} else {
			PDO = GameObject.Find("PersistedData").GetComponent<GameDataObject>();
		}

		JSONObject data = PDO.LEVELS_DATA["level2"];
		// Bonus game 1 needs at least one star on level2.
		if((int)data["starrating"].n >= 1) {
			JSONObject bonusGameData = PDO.BONUS_GAMES_DATA["bonusgame1"];
			bonusGameData.SetField("unlocked", true);
			PDO.BONUS_GAMES_DATA.SetField("bonusgame1", bonusGameData);
			
			GameObject.Find("BonusGame1DescriptionText").GetComponent<Text>().text = "highscore " + PlayerPrefs.GetFloat("bonusgame1highscore", 0) + "m";
		} else {
			GameObject.Find("Bonus1Button").SetActive(false);
		}
		
		// Sums rounded star ratings over level1 to level100; every one of these keys is read, so
		// all hundred are expected in LEVELS_DATA.
		int stars = 0;
		for(int i=1; i<=100; i+=1) {
			stars += Mathf.RoundToInt(PDO.LEVELS_DATA["level" + i].GetField("starrating").n);
		}
		
		// Bonus game 2 unlocks at 12 total stars, bonus game 4 at 32.
		if(stars >= 12) {
			JSONObject bonusGameData = PDO.BONUS_GAMES_DATA["bonusgame2"];
			bonusGameData.SetField("unlocked", true);
			PDO.BONUS_GAMES_DATA.SetField("bonusgame2", bonusGameData);
			
			GameObject.Find("BonusGame2DescriptionText").GetComponent<Text>().text = "highscore " + PlayerPrefs.GetFloat("bonusgame2highscore", 0) + "m";
		} else {
			GameObject.Find("Bonus2Button").SetActive(false);
		}

		// Bonus game 3 needs at least one star on level10.
		data = PDO.LEVELS_DATA["level10"];
		if((int)data["starrating"].n >= 1) {
			JSONObject bonusGameData = PDO.BONUS_GAMES_DATA["bonusgame3"];
			bonusGameData.SetField("unlocked", true);
			PDO.BONUS_GAMES_DATA.SetField("bonusgame3", bonusGameData);
			
			GameObject.Find("BonusGame3DescriptionText").GetComponent<Text>().text = "highscore " + PlayerPrefs.GetFloat("bonusgame3highscore", 0) + "m";
		} else {
			GameObject.Find("Bonus3Button").SetActive(false);
		}
		
		if(stars >= 32) {
			JSONObject bonusGameData = PDO.BONUS_GAMES_DATA["bonusgame4"];
			bonusGameData.SetField("unlocked", true);
			PDO.BONUS_GAMES_DATA.SetField("bonusgame4", bonusGameData);
			
			GameObject.Find("BonusGame4DescriptionText").GetComponent<Text>().text = "highscore " + PlayerPrefs.GetFloat("bonusgame4highscore", 0) + "m";
		} else {
			GameObject.Find("Bonus4Button").SetActive(false);
		}
		
		// This method only ever sets unlocked to true, never false, and saving keeps the flags.
		PDO.SaveData();
	}

	public void MainMenu() {
		// When NEXT_TARGET is mainmenu it is changed to bonusmenu before loading thegame; a
		// gameboard target loads that scene; any other value leaves the menu open.
		if(PDO.NEXT_TARGET == "mainmenu") {
			PDO.NEXT_TARGET = "bonusmenu";
			Application.LoadLevel("thegame");
		} else if(PDO.NEXT_TARGET == "gameboardworld1") {
			Application.LoadLevel("gameboardworld1");
		} else if(PDO.NEXT_TARGET == "gameboardworld2") {
			Application.LoadLevel("gameboardworld2");
		} else if(PDO.NEXT_TARGET == "gameboardworld3") {
			Application.LoadLevel("gameboardworld3");
		}
	}
	
	public void OpenBonusGame1() {
		// Guards against opening a locked game even if its button is reached.
		if(PDO.BONUS_GAMES_DATA["bonusgame1"].GetField("unlocked").b == false) {
			return;
		}
		
		Application.LoadLevel("bonusgame1");
	}
	
	public void OpenBonusGame2() {
		if(PDO.BONUS_GAMES_DATA["bonusgame2"].GetField("unlocked").b == false) {
			return;
		}
		
		Application.LoadLevel("bonusgame2");
	}

	public void OpenBonusGame3() {
		if(PDO.BONUS_GAMES_DATA["bonusgame3"].GetField("unlocked").b == false) {
			return;
		}
		
		Application.LoadLevel("bonusgame3");
	}
	
	public void OpenBonusGame4() {
		if(PDO.BONUS_GAMES_DATA["bonusgame4"].GetField("unlocked").b == false) {
			return;
		}

		Application.LoadLevel("bonusgame4");
	}
	
	void Update() {
		if(Input.GetKeyDown(KeyCode.Escape)) {
			Application.LoadLevel("thegame");
		}
	}
}
