/*
 * Runs the screen where the player earns minerals by watching a rewarded video or viewing more
 * apps. Start picks one video provider: Unity Ads if ready, otherwise Chartboost if it has a
 * video, otherwise none. CreateView swaps any unavailable offer for an apology text and hides its
 * button. After a video or the more-apps view closes, both offers are hidden and the info popup
 * explains the result. The balance label shows totalcoins from the shared item data.
 */
using UnityEngine;
using UnityEngine.UI;
using ChartboostSDK;
using UnityEngine.Advertisements;

public class MineralOffersScript : MonoBehaviour {
	private GameDataObject PDO;
	private GameObject installOffer, videoOffer, info;
	private Text BalanceText;
	private bool rewardOk;
	private string currentAdOffer = "charboost";

	void Start () 
	{
		if (GameObject.Find("PersistedData") == null) {
			PDO = new GameObject().AddComponent<GameDataObject>();
			PDO.reset ();
		} else {
			PDO = GameObject.Find("PersistedData").GetComponent<GameDataObject>();
		}
		if (Advertisement.isReady ()) {
			// Unity Ads is preferred whenever it is ready, even if Chartboost also has a video.
			currentAdOffer = "unityAds";
		} else if (Chartboost.hasRewardedVideo(CBLocation.Default)) {
						currentAdOffer = "chartboost";
		} else {
			currentAdOffer = "none";
		}
		installOffer = GameObject.Find ("InstallGameOffer");
		videoOffer = GameObject.Find ("WatchVideoOffer");
		info = GameObject.Find ("InfoPopup");
		BalanceText = GameObject.Find ("CurrentBalance").GetComponent<Text> ();
		CreateView ();
	}

	private void CreateView () {
		info.SetActive (false);
		if (!Chartboost.hasMoreApps (CBLocation.Default)) {
						foreach (Transform child in installOffer.GetComponentsInChildren<Transform>()) {
								if (child.name == "Reward2Text") {
										child.gameObject.GetComponent<Text> ().text = "Sorry\nThis offer is not currently available.\nPlease try again later";
								}
								if (child.name == "Reward2Amount") {
										child.gameObject.GetComponent<Text> ().text = string.Empty;
								}
								if (child.name == "Button") {
										child.gameObject.SetActive (false);
								}
						}
				}
		if (currentAdOffer == "none") {
			foreach (Transform child in videoOffer.GetComponentsInChildren<Transform>()) {
				if(child.name == "Reward1Text"){
					child.gameObject.GetComponent<Text> ().text = "Sorry\nThis offer is not currently available.\nPlease try again later";
				}
				if(child.name == "Reward1Amount"){
					child.gameObject.GetComponent<Text> ().text = string.Empty;
				}
				if(child.name == "Button") {
					child.gameObject.SetActive(false);
				}
			}
		}
		UpdateTexts ();
	}
	
	public void ShowVideo () {
		// Setting this flag makes the main menu skip its own ad on the next visit.
		PDO.DID_WATCH_VIDEO = true;
		if (PDO.MUSIC_ON) {
			GameObject.Find("Background").GetComponent<MenuBackgroundScript>().PauseBackgrdoundMusic();
		}
		if (currentAdOffer == "chartboost") {
			ShowChartboostVideo ();
		} else if (currentAdOffer == "unityAds") {
			ShowOptions options = new ShowOptions();

			options.pause = true;
			options.resultCallback = result =>{
				// Only a Finished result pays out. Any other result goes straight to the dismiss
				// handler, which shows the "watch the whole video" text.
				if(result.ToString() == "Finished") {
				rewardOk = true;
				didCompleteUnityAdsVideo();//give the coins
				didDismissRewardedVideo (null);
			}else {
				didDismissRewardedVideo(null);
				}
			};	
			Advertisement.Show(null, options);
			}
	}
	private void ShowChartboostVideo () {
		// Handlers are attached just before the show. Both callbacks detach both, so each show
		// pays at most once and no handler stays attached to later shows.
		Chartboost.didDismissRewardedVideo += didDismissRewardedVideo;
		Chartboost.didCompleteRewardedVideo += didCompleteRewardedVideo;
		Chartboost.showRewardedVideo (CBLocation.Default);
	}

	void didCompleteRewardedVideo (CBLocation location, int reward){
		Chartboost.didDismissRewardedVideo -= didDismissRewardedVideo;
		Chartboost.didCompleteRewardedVideo -= didCompleteRewardedVideo;

		// Adds 100 to the stored balance and saves it at once. A balance of 250 becomes 350.
		PDO.ITEMS_DATA.SetField("totalcoins", (int)PDO.ITEMS_DATA["totalcoins"].n + 100);
		PDO.SaveData ();
		// This flag is read when the video is dismissed to choose the popup text, and cleared at
		// the end of that handler.
		rewardOk = true;
	}

	void didCompleteUnityAdsVideo () {
		PDO.ITEMS_DATA.SetField("totalcoins", (int)PDO.ITEMS_DATA["totalcoins"].n + 100);
		PDO.SaveData ();
		rewardOk = true;
		UpdateTexts ();
	}

	void didDismissRewardedVideo (CBLocation location) {
		Chartboost.didDismissRewardedVideo -= didDismissRewardedVideo;
		Chartboost.didCompleteRewardedVideo -= didCompleteRewardedVideo;

		info.SetActive (true);
		installOffer.SetActive (false);
		videoOffer.SetActive (false);
		
		if (PDO.MUSIC_ON) {
			GameObject.Find("Background").GetComponent<MenuBackgroundScript>().ResumeBackgrdoundMusic();
		}
		if (!rewardOk) {
						foreach (Transform child in info.GetComponentsInChildren<Transform>()) {
								if (child.name == "InfoText") {
										child.gameObject.GetComponent<Text> ().text = "You have to watch the whole video to receive minerals";
								}
						}
				} else {
						foreach (Transform child in info.GetComponentsInChildren<Transform>()) {
								if (child.name == "InfoText") {
										child.gameObject.GetComponent<Text> ().text = "Thank You!\nThe minerals have now been added to your balance";
								}
						}
				}
		if (currentAdOffer == "chartboost") {
			// Another Chartboost video is cached for the next visit. Unity Ads handles its own
			// caching.
			Chartboost.cacheRewardedVideo (CBLocation.Default);
		}
		rewardOk = false;
	}
	
	public void ShowMoreApps () {
		PDO.DID_WATCH_VIDEO = true;
		Chartboost.didCloseMoreApps += didCloseMoreApps;
		Chartboost.showMoreApps (CBLocation.Default);
	}

	void didCloseMoreApps (CBLocation location) {
		Chartboost.didCloseMoreApps -= didCloseMoreApps;
		installOffer.SetActive (false);
		videoOffer.SetActive (false);
		info.SetActive (true);
		foreach (Transform child in info.GetComponentsInChildren<Transform>()) {
			if(child.name == "InfoText"){
				child.gameObject.GetComponent<Text> ().text = "If You installed and played a game\nand your balance is not updated\ntry to restart the game\nThe balance is updated\nafter the gameplay has been confirmed.";
			}
		}
		// REWARD_CHECKED is cleared right before CheckForRewards is called.
		PDO.REWARD_CHECKED = false;
		PDO.CheckForRewards ();
		if (!Chartboost.hasMoreApps (CBLocation.Default)) {
			Chartboost.cacheMoreApps (CBLocation.Default);
		}
		// A one-shot listener: BalanceChanged detaches itself and refreshes the label the first
		// time the balance changes.
		PDO.balanceChanged += BalanceChanged;
	}

	void BalanceChanged () {
		PDO.balanceChanged -= BalanceChanged;
		UpdateTexts ();
	}

	void UpdateTexts () {
		// The balance is a number; adding an empty string turns it into label text, so 350 shows
		// as 350.
		BalanceText.text = PDO.ITEMS_DATA ["totalcoins"].n + string.Empty;
	}

	public void ReloadOffers () {
		Application.LoadLevel ("mineraloffers");
	}

	public void OpenMenu () {
		Application.LoadLevel ("thegame");
	}

	public void GoBack () {
		// Goes back to whichever scene name the menu stored in NEXT_TARGET.
		Application.LoadLevel (PDO.NEXT_TARGET);
	}

	void Update () {
		// While z is held down, each frame runs the same path as closing the more-apps view.
		if (Input.GetKey ("z")) {
			didCloseMoreApps (null);
		}
	}
}
