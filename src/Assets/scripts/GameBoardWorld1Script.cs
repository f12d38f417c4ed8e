/*
 * Runs the world-one level select board for levels 1 to 8. Start finds or creates the shared
 * GameDataObject, clamps the stored level numbers into range and calls SwitchLevel. SwitchLevel
 * refreshes the star row, the info texts and the camera target for the chosen level. Update turns
 * touches on level tiles into further SwitchLevel calls and eases the camera toward that target
 * every frame. A locked level can be opened with a rewarded video: ShowVideo plays it through the
 * ad provider Start found ready, and the dismiss handler unlocks LAST_SELECTED_LEVEL, saves and
 * calls SwitchLevel again.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using ChartboostSDK;

public class GameBoardWorld1Script : MonoBehaviour {

	private GameDataObject PDO;
	private GameObject cameraGO;
	private GameObject selectInstruction;

	private GameObject s1l;
	private GameObject s2l;
	private GameObject s3l;
	private GameObject s1u;
	private GameObject s2u;
	private GameObject s3u;

    private GameObject unlockLevelButton;
    /// <summary>
    /// Start overwrites this with "chartboost", "unityAds" or "none"; ShowVideo and UpdateLevelInfo
    /// branch on those three strings.
    /// </summary>
    private string currentAdOffer = "charboost";

	private Vector3 camTargetPos = new Vector3(1.86f, 4.19f, -10);

	private EventSystem eventSystem;

	/// <summary>
	/// StartNextLevel sets this once it loads a level, and from then on Update ignores all input.
	/// </summary>
	private bool levelSelected = false;
    /// <summary>
    /// The completion callbacks set this flag, and didDismissRewardedVideo reads it and clears it,
    /// so each reward applies only to the video that set it.
    /// </summary>
    private bool rewardOk = false;

	// Use this for initialization
	void Start ()
	{	
		// If no PersistedData object exists, a fresh GameDataObject is created and reset so the
		// board still has level data to read.
		if (GameObject.Find("PersistedData") == null)
		{
			PDO = new GameObject().AddComponent<GameDataObject>();
			PDO.reset();
		}
		else
		{
			PDO = GameObject.Find("PersistedData").GetComponent<GameDataObject>();
		}

		GameObject.Find("Background").GetComponent<MenuBackgroundScript>().SetWorld(1);
		GameObject.Find("Background").GetComponent<MenuBackgroundScript>().StartMovement();

        unlockLevelButton = GameObject.Find("UnlockLevelButton");
        unlockLevelButton.SetActive(false);

		s1l = GameObject.Find("Star1Lit");
		s2l = GameObject.Find("Star2Lit");
		s3l = GameObject.Find("Star3Lit");
		s1u = GameObject.Find("Star1Unlit");
		s2u = GameObject.Find("Star2Unlit");
		s3u = GameObject.Find("Star3Unlit");

		selectInstruction = GameObject.Find("SelectInstruction");
		selectInstruction.SetActive(false);

		cameraGO = GameObject.Find("Camera");
		eventSystem = GameObject.Find("EventSystem").GetComponent<EventSystem>();

		// World one holds levels 1 to 8, so a number from a later world falls back to level 1.
		if (PDO.NEXT_LEVEL > 8)
		{
			PDO.NEXT_LEVEL = 1;
		}

		if (PDO.LAST_SELECTED_LEVEL > 8)
		{
			PDO.LAST_SELECTED_LEVEL = 1;
		}

		// This first refresh runs before the hint flag below is written, so the selection hint
		// stays visible until the next level switch hides it.
		SwitchLevel("SelectLevel" + PDO.LAST_SELECTED_LEVEL);

		// The hint appears once, the first time the board opens with level 3 unlocked; the
		// PlayerPrefs flag stops it from appearing again.
		if (PlayerPrefs.GetString("gameboardhintdisplayed", "false") == "false" && PDO.LEVELS_DATA["level3"]["unlocked"].b)
		{
			PlayerPrefs.SetString("gameboardhintdisplayed", "true");
			DisplayLevelSelectionHelp();
		}

        // Chartboost is preferred over Unity Ads. The choice is made once here and is not checked
        // again when a video is requested.
        if (ChartboostSDK.Chartboost.hasRewardedVideo(ChartboostSDK.CBLocation.Default)) {
            currentAdOffer = "chartboost";
        }
        else if (UnityEngine.Advertisements.Advertisement.isReady())
        {
            currentAdOffer = "unityAds";
        }
        else {
            currentAdOffer = "none";
        }

        SetHeaderTexts();
	}

    void SetHeaderTexts() {

        int levelCollectedCoinCount = 0;
        int levelTotalCoinCount = 0;
        for (int i=1; i <= 8; i++) {
            levelCollectedCoinCount += (int)PDO.LEVELS_DATA["level" + i]["collectedobjects"].n;
            levelTotalCoinCount += (int)PDO.LEVELS_DATA["level" + i]["totalcoins"].n;
        }
        // The sums are ints, so 100 * collected / total is integer division and truncates before
        // RoundToInt runs; 37 of 120 coins gives 3700 / 120 = 30.
        int compPercentage = Mathf.RoundToInt(100 * levelCollectedCoinCount / levelTotalCoinCount);

        GameObject.Find("CompletionText").GetComponent<Text>().text = compPercentage + "% Completed";
    }
	
	/// <summary>
	/// Sets all three stars to unlit, then lights the first starRating of them; any rating other
	/// than 1, 2 or 3 leaves all three unlit.
	/// </summary>
	void ShowStarRating ()
	{
		int starRating = 0;
		starRating = (int)PDO.LEVELS_DATA["level" + PDO.NEXT_LEVEL]["starrating"].n;

		s1l.SetActive(false);
		s2l.SetActive(false);
		s3l.SetActive(false);
		s1u.SetActive(true);
		s2u.SetActive(true);
		s3u.SetActive(true);

		if (starRating == 1)
		{
			s1l.SetActive(true);
			s1u.SetActive(false);
		}
		else if (starRating == 2)
		{
			s1l.SetActive(true);
			s1u.SetActive(false);
			s2l.SetActive(true);
			s2u.SetActive(false);
		}
		else if (starRating == 3)
		{
			s1l.SetActive(true);
			s1u.SetActive(false);
			s2l.SetActive(true);
			s2u.SetActive(false);
			s3l.SetActive(true);
			s3u.SetActive(false);
		}
	}

	void SetCameraPosition()
	{
		Vector3 levelPosition = GameObject.Find("SelectLevel" + PDO.NEXT_LEVEL).transform.position;
		// Subtracting this offset puts the target 0.9 right of the tile, 3 above it and 8.6 toward
		// the viewer; a tile at (2, 1, 0) gives (2.9, 4, -8.6).
		levelPosition -= new Vector3(-0.9f, -3.0f, 8.6f);

		if (PDO.SFX_ON)
		{
			GameObject.Find("Background").GetComponent<SoundManagerScript>().PlayLevelSwitchSound(levelPosition);
		}

		camTargetPos = levelPosition;

		HighlightLevel();
	}

	public void GetMoreMinerals()
	{
		PDO.NEXT_TARGET = "gameboardworld1";
		Application.LoadLevel("mineraloffers");
	}

	public void StartNextLevel()
	{
		// Level 1 can always be started; for any other level the call does nothing unless that
		// level is unlocked.
		if (PDO.NEXT_LEVEL > 1 && !PDO.LEVELS_DATA["level" + PDO.NEXT_LEVEL]["unlocked"].b)
		{
			return;
		}
		levelSelected = true;
		// Saves the game data, including the NEXT_LEVEL just chosen, before the scene changes.
		PDO.SaveData();
		Application.LoadLevel("level" + PDO.NEXT_LEVEL);
	}

	public void GoToWorld2()
	{
        Application.LoadLevel("gameboardworld2");
	}

	public void OpenMenu()
	{
		Application.LoadLevel("thegame");
	}

	/// <summary>
	/// Picks a texture region for each tile through mainTextureOffset: (0, 0.5) for a locked level,
	/// (0.5, 0) for the selected one and (0, 0) for the rest. Level 1 never shows as locked.
	/// </summary>
	void HighlightLevel()
	{
		int i;
		for (i=1; i <= 8; i++)
		{
			if (i > 1 && !PDO.LEVELS_DATA["level"+i]["unlocked"].b)
			{
				GameObject.Find("SelectLevel"+i).GetComponent<Renderer>().material.mainTextureOffset = new Vector2(0, 0.5f);
			}
			else if (PDO.NEXT_LEVEL == i)
			{	
				GameObject.Find("SelectLevel"+i).GetComponent<Renderer>().material.mainTextureOffset = new Vector2(0.5f, 0);
			}
			else
			{
				GameObject.Find("SelectLevel"+i).GetComponent<Renderer>().material.mainTextureOffset = new Vector2(0, 0);
			}
		}
	}

	void SwitchLevel (string hitGOName)
	{
		// A name without "SelectLevel" keeps the current selection and only refreshes it.
		if (hitGOName.IndexOf("SelectLevel") != -1)
		{
			// "SelectLevel" is 11 characters long, so "SelectLevel7" parses to 7.
			PDO.NEXT_LEVEL = int.Parse(hitGOName.Substring(11));
			PDO.LAST_SELECTED_LEVEL = PDO.NEXT_LEVEL;
		}

		JSONObject lData = PDO.LEVELS_DATA["level" + PDO.NEXT_LEVEL];

		// UpdateLevelInfo has to run after ShowStarRating, because for a locked level it hides the
		// stars ShowStarRating has just set.
		ShowStarRating();
		UpdateLevelInfo(lData);
		SetCameraPosition();
	}

	void UpdateLevelInfo(JSONObject levelData)
	{
		// Once the hint has been shown, any later level switch hides the selection instruction.
		if (PlayerPrefs.GetString("gameboardhintdisplayed", "false") == "true")
		{
			selectInstruction.SetActive(false);	
		}

		if (PDO.NEXT_LEVEL == 1)
		{
			GameObject.Find("LevelNumber").GetComponent<Text>().text = string.Empty + PDO.NEXT_LEVEL + " (tutorial)";	
		}
		else
		{
			GameObject.Find("LevelNumber").GetComponent<Text>().text = string.Empty + PDO.NEXT_LEVEL;		
		}

		// Float division of collected by total objects; 7 of 20 gives 35%.
		int collectedPercentage = Mathf.RoundToInt(levelData["collectedobjects"].n / levelData["totalobjects"].n * 100f);
		GameObject.Find("CollectedItems").GetComponent<Text>().text = collectedPercentage + "%";

		if (!levelData["unlocked"].b)
		{
			s1l.SetActive(false);
			s2l.SetActive(false);
			s3l.SetActive(false);
			s1u.SetActive(false);
			s2u.SetActive(false);
			s3u.SetActive(false);

			GameObject.Find("CompletionTime").GetComponent<Text>().text = string.Empty;
			GameObject.Find("LevelNumber").GetComponent<Text>().text = string.Empty;
			GameObject.Find("CollectedItems").GetComponent<Text>().text = string.Empty;

			// The video unlock button appears only when Start found an ad provider ready.
			if (currentAdOffer != "none")
            {
                unlockLevelButton.SetActive(true);
				GameObject.Find("LevelDataTexts").GetComponent<Text>().text = "Complete previous level or\nwatch a short video to unlock the level.";
            }
			else
			{
				unlockLevelButton.SetActive(false);
				GameObject.Find("LevelDataTexts").GetComponent<Text>().text = "Complete previous level to unlock the level.";
			}
		}
		else
		{
            unlockLevelButton.SetActive(false);
			// Builds a zero-padded mm:ss string; 125 seconds gives "02:05". Minutes are not
			// capped, so 6000 seconds gives "100:00".
			int completionTime = (int)levelData["completiontime"].n;
			int seconds = completionTime % 60;
			int minutes = completionTime / 60;
			string postFixString = seconds + string.Empty;
			string preFixString = minutes + string.Empty;
			if (seconds < 10)
			{
				postFixString = "0" + postFixString;
			}
			if (minutes < 10)
			{
				preFixString = "0" + preFixString;
			}
			string complTime = preFixString + ":" + postFixString;

			// A stored time of 9999 or more shows as "--:--" in place of the formatted value.
			if (levelData["completiontime"].n >= 9999)
			{
				GameObject.Find("CompletionTime").GetComponent<Text>().text = "--:--";
			}
			else
			{
				GameObject.Find("CompletionTime").GetComponent<Text>().text = complTime;
			}

			GameObject.Find("LevelDataTexts").GetComponent<Text>().text = "Selected level\nCompleted\nClearance time\nYour rating";
		}
	}

	void DisplayLevelSelectionHelp ()
	{
		selectInstruction.SetActive(true);
	}

	void Update ()
	{
		if (levelSelected)
		{
			return;
		}
		else if (Input.GetKeyDown(KeyCode.Escape))
		{
			Application.LoadLevel("thegame");
		}

		// Only a touch just beginning counts. Touches over UI elements, pointer id 0, are left to
		// the EventSystem.
		if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began && !eventSystem.IsPointerOverGameObject(0))
		{
			Ray ray = cameraGO.GetComponent<Camera>().ScreenPointToRay(Input.GetTouch(0).position);
			RaycastHit hit = new RaycastHit();
			
			// The ray reaches 100 units, and the name of the collider it hits selects the level.
			if(Physics.Raycast(ray,out hit, 100))
			{
				SwitchLevel(hit.collider.name);
			}
		}

		if (cameraGO.transform.position != camTargetPos)
		{
			// Each frame covers a deltaTime * 5 share of the remaining distance, about 8% at 60
			// fps, so the camera slows as it nears the target.
			cameraGO.transform.position = Vector3.Lerp(cameraGO.transform.position, camTargetPos, Time.deltaTime * 5.0f);
		}
    }

    public void ShowVideo() {
        // This flag is set before the video plays, whatever the outcome.
        PDO.DID_WATCH_VIDEO = true;

        if (currentAdOffer == "chartboost")
        {
            ShowChartboostVideo();
        }
        else if(currentAdOffer == "unityAds")
        {
            UnityEngine.Advertisements.ShowOptions options = new UnityEngine.Advertisements.ShowOptions();
            options.pause = true;
            // Only a "Finished" result unlocks the level; any other result leaves the board
            // unchanged. The handler then calls the Chartboost dismiss handler directly to reuse
            // its unlock path.
            options.resultCallback = result => {
                if (result.ToString() == "Finished")
                {
                    rewardOk = true;
                    didCompleteUnityAdsVideo();
                    didDismissRewardedVideo(null);
                }
            };
            UnityEngine.Advertisements.Advertisement.Show(null, options);
        }
    }

    /// <summary>
    /// The handlers are subscribed for each video and removed again in the dismiss and completion
    /// handlers.
    /// </summary>
    private void ShowChartboostVideo() {
        Chartboost.didDismissRewardedVideo += didDismissRewardedVideo;
        Chartboost.didCompleteRewardedVideo += didCompleteRewardedVideo;
        Chartboost.showRewardedVideo(ChartboostSDK.CBLocation.Default);
    }

    void didCompleteRewardedVideo(CBLocation location, int reward) {
        Chartboost.didCompleteRewardedVideo -= didCompleteRewardedVideo;

        rewardOk = true;
    }

    void didCompleteUnityAdsVideo() {
        rewardOk = true;
    }

    /// <summary>
    /// Runs when the video closes, whether or not it finished, and rewardOk decides between
    /// unlocking and a warning. It then caches the next Chartboost video and clears rewardOk for
    /// the next attempt.
    /// </summary>
    void didDismissRewardedVideo(CBLocation location) {
        Chartboost.didDismissRewardedVideo -= didDismissRewardedVideo;
        Chartboost.didCompleteRewardedVideo -= didCompleteRewardedVideo;

        if(!rewardOk) {
            GameObject.Find("LevelDataTexts").GetComponent<Text>().text = "You have to watch the whole video to unlock the level.";
        }
        else {
            unlockLevel();
        }

        if (currentAdOffer == "chartboost")
        {
            Chartboost.cacheRewardedVideo(ChartboostSDK.CBLocation.Default);
        }
        
        rewardOk = false;
    }

    void unlockLevel() {
        // After any selection LAST_SELECTED_LEVEL equals NEXT_LEVEL, so this unlocks the level on
        // screen when the video was requested. The SwitchLevel call below redraws it as unlocked
        // and hides the unlock button.
        JSONObject levelData = PDO.LEVELS_DATA["level" + PDO.LAST_SELECTED_LEVEL];
        levelData.SetField("unlocked", true);
        PDO.LEVELS_DATA.SetField("level" + PDO.LAST_SELECTED_LEVEL, levelData);
        PDO.SaveData();
        SwitchLevel("SelectLevel" + PDO.LAST_SELECTED_LEVEL);
    }
}
