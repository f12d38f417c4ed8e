/*
 * Runs the out-of-time screen. Start reads the persisted game data, shows collected versus needed
 * minerals, sends end data and shows the earn-minerals button only when an ad is ready. It then
 * either stops a running Everyplay recording or may show a Chartboost interstitial. Every button
 * handler returns early while a recording is running. A finished rewarded video adds 100 minerals
 * and shows a notice for three seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using ChartboostSDK;
using System.Collections;

public class OutOfTimeScript : MonoBehaviour {

	private GameDataObject PDO;
	private Text summaryText;
	private GameObject gotMinerals;


	void Start () {
		// A "PersistedData" object with a GameDataObject must already exist in the scene; the
		// reference is shared by every handler below.
		PDO = GameObject.Find("PersistedData").GetComponent("GameDataObject") as GameDataObject;
		summaryText = GameObject.Find("SummaryText").GetComponent("Text") as Text;
		GameObject.Find("Background").GetComponent<MenuBackgroundScript>().StartMovement();

		if (PDO.MUSIC_ON)
		{
			GameObject.Find("Background").GetComponent<SoundManagerScript>().PlayMenuMusic();
		}
	

		summaryText.text = "Collected minerals "+PDO.COINS_COLLECTED+"\nMinerals needed "+PDO.COINS_NEEDED+"\n\n";
		summaryText.text+="Hint: use minerals you have collected to buy items from the store";

		PDO.SendEndData();

		// Button visibility is decided once here and is not rechecked while the screen stays open.
		if (Advertisement.isReady(null))
		{
			GameObject.Find("EarnMineralsButton").SetActive(true);
		}else{
			GameObject.Find("EarnMineralsButton").SetActive(false);
		}

		// Looked up while still active, because GameObject.Find does not return inactive objects;
		// the kept reference lets didCompleteUnityAdsVideo show it again.
		gotMinerals = GameObject.Find("GotMinerals");
		gotMinerals.SetActive(false);

		if (Everyplay.IsRecording())
		{
			StartCoroutine(StopRecording());
		}else{
			// Interstitial only if no rewarded video was watched, the level is above 1 and the
			// random roll exceeds 0.3, about 70% of eligible visits; if none is cached, one is
			// requested for a later visit.
			if (!PDO.DID_WATCH_VIDEO&&PDO.LAST_SELECTED_LEVEL>1&&Random.Range(0f,1f)>0.3f)
			{
				if (Chartboost.hasInterstitial(CBLocation.Default))
				{
					Chartboost.showInterstitial(CBLocation.Default);
				}else{
					Chartboost.cacheInterstitial(CBLocation.Default);
				}
			}
		}
		
	}


	/// <summary>
	/// Waits one second after the screen opens, then stops the recording and plays it back.
	/// </summary>
	IEnumerator StopRecording()
	{
		yield return new WaitForSeconds(1f);
		Everyplay.StopRecording();
		Everyplay.PlayLastRecording();
	}


	public void ShowVideo()
	{
		if (Everyplay.IsRecording())
		{
			return;
		}

		if (PDO.MUSIC_ON)
		{
			GameObject.Find("Background").GetComponent<MenuBackgroundScript>().PauseBackgrdoundMusic();
		}

		// Set before the ad is shown, so the interstitial branch in Start is skipped on later
		// visits.
		PDO.DID_WATCH_VIDEO = true;

		GameObject.Find("EarnMineralsButton").SetActive(false);
		ShowOptions so = new ShowOptions();
		so.pause = true;
		// The result is matched by its name; any result other than Finished resets Time.timeScale
		// to 1 and grants nothing.
		so.resultCallback = (ShowResult result) =>
		{
			if (result.ToString()=="Finished")
			{
				didCompleteUnityAdsVideo();
			}else{
				Time.timeScale=1;
			}
		};

		Advertisement.Show(null,so);                
	}


	void didCompleteUnityAdsVideo()
	{
		// Balance is read as a number, truncated to int and raised by 100, e.g. 250 becomes 350,
		// then saved.
		PDO.ITEMS_DATA.SetField("totalcoins",(int)PDO.ITEMS_DATA["totalcoins"].n+100);

		PDO.SaveData();

		gotMinerals.SetActive(true);
		StartCoroutine(HideGotMinerals());
	}


	IEnumerator HideGotMinerals()
	{
		yield return new WaitForSeconds(3f);
		gotMinerals.SetActive(false);
	}


	public void RetryLevel()
	{
		if (Everyplay.IsRecording())
		{
			return;
		}
		// Scene name is built from the level number, e.g. level 5 loads "level5".
		Application.LoadLevel("level"+PDO.LAST_SELECTED_LEVEL);
			
	}

	public void ShowGameBoard()
	{
		if (Everyplay.IsRecording())
		{
			return;
		}
		// NEXT_LEVEL below 9 goes to world 1, 9 to 16 to world 2, 17 and above to world 3.
		if (PDO.NEXT_LEVEL<9)
			{
			Application.LoadLevel("gameboardworld1");
		}else  if (PDO.NEXT_LEVEL<17)
		{
			Application.LoadLevel("gameboardworld2");
		}else{
			Application.LoadLevel("gameboardworld3");	
		}
	}

	public void OpenStore()
	{
		if (Everyplay.IsRecording())
		{
			return;
		}
		// Tells StoreScript.CloseStore to return to a game board rather than the main menu.
		PDO.NEXT_TARGET = "gameboard";
		Application.LoadLevel("store");
	}

	public void ShowStartMenu()	{
		if (Everyplay.IsRecording())
		{
			return;
		}
		// The persisted data object is destroyed before the start scene loads.
		Destroy(GameObject.Find("PersistedData"));
		Application.LoadLevel("thegame");
	}


}
