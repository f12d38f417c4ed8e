/*
 * Drives the world 3 level-select board for levels 17 to 24, using the shared GameDataObject,
 * whose LEVELS_DATA, WORLDS_DATA and ITEMS_DATA JSON entries it reads and writes. Start finds the
 * scene objects, pulls the stored level numbers into range and draws the selected level. It then
 * shows either the board or a world unlock screen paid for in minerals. Taps raycast into level
 * tiles and go through SwitchLevel, which refreshes the stars, the level text, the tile highlights
 * and the camera target that Update eases toward. Locked levels can be unlocked with a rewarded
 * video from Chartboost or Unity Ads, and the reward callbacks end in unlockLevel, which saves and
 * redraws.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.EventSystems;


public class GameBoardWorld3Script : MonoBehaviour
{
    /// <summary>
    /// Shared persisted state. Start finds it by the "PersistedData" object name, or creates and
    /// resets a new one when that object is absent.
    /// </summary>
    private GameDataObject PDO;

    private GameObject cameraGO;
    /// <summary>
    /// Lit (s1l–s3l) and unlit (s1u–s3u) star objects, which ShowStarRating and UpdateLevelInfo
    /// switch on and off.
    /// </summary>
    private GameObject s1l;
    private GameObject s2l;
    private GameObject s3l;
    private GameObject s1u;
    private GameObject s2u;
    private GameObject s3u;
    /// <summary>
    /// Target that Update eases the camera toward; SetCameraPosition replaces this value during
    /// Start, before any frame runs.
    /// </summary>
    private Vector3 camTargetPos = new Vector3(-1.5f, 1.4f, -10f);

    private GameObject unlockLevelButton;
    private EventSystem eventSystem;
    /// <summary>
    /// Chosen once in Start; the value "none" removes the video unlock option in UpdateLevelInfo.
    /// </summary>
    private string currentAdOffer = "charboost";

    /// <summary>
    /// True while world 3 itself is not bought, which makes SwitchLevel and StartNextLevel return
    /// early.
    /// </summary>
    private bool isLocked = false;
    /// <summary>
    /// Set when a level scene starts loading, so that Update ignores further input.
    /// </summary>
    private bool levelSelected = false;

    /// <summary>
    /// Set by either completion callback, and read and then cleared by didDismissRewardedVideo.
    /// </summary>
    private bool rewardOk = false;
    // Use this for initialization
    void Start ()
    {
        if (GameObject.Find ("PersistedData") == null) {
            PDO = new GameObject ().AddComponent<GameDataObject> ();
            PDO.reset ();
        } else {
            PDO = GameObject.Find ("PersistedData").GetComponent<GameDataObject> ();
        }


        GameObject.Find ("Background").GetComponent<MenuBackgroundScript> ().SetWorld (3);
        GameObject.Find ("Background").GetComponent<MenuBackgroundScript> ().StartMovement ();

        unlockLevelButton = GameObject.Find ("UnlockLevelButton");
        unlockLevelButton.SetActive (false);

        s1l = GameObject.Find ("Star1Lit");
        s2l = GameObject.Find ("Star2Lit");
        s3l = GameObject.Find ("Star3Lit");
        s1u = GameObject.Find ("Star1Unlit");
        s2u = GameObject.Find ("Star2Unlit");
        s3u = GameObject.Find ("Star3Unlit");

        cameraGO = GameObject.Find ("Camera");
        eventSystem = GameObject.Find ("EventSystem").GetComponent<EventSystem> ();

        // Stored values from other worlds fall outside 17–24, so they are reset to this world's
        // first level.
        if (PDO.NEXT_LEVEL < 17 || PDO.NEXT_LEVEL > 24) {
            PDO.NEXT_LEVEL = 17;
        }
        if (PDO.LAST_SELECTED_LEVEL < 17 || PDO.LAST_SELECTED_LEVEL > 24) {
            PDO.LAST_SELECTED_LEVEL = 17;
        }

        // Runs before the world lock check, so isLocked is still false here and the selected
        // level's info, stars and camera target get drawn.
        SwitchLevel ("SelectLevel" + PDO.LAST_SELECTED_LEVEL);
        SetHeaderTexts ();

        // A world3 value of 0 means the world is not bought: the "Generic" board group is hidden
        // and the unlock screen is filled in. Otherwise the unlock screen is hidden.
        if ((int)PDO.WORLDS_DATA["world3"].n == 0) {
            isLocked = true;
            GameObject.Find ("Generic").SetActive (false);
            UpdateUnlockTexts ();
        } else {
            GameObject.Find ("UnlockScreen").SetActive (false);
        }


        // Prefers a ready Chartboost rewarded video, then a ready Unity Ads video.
        if (ChartboostSDK.Chartboost.hasRewardedVideo(ChartboostSDK.CBLocation.Default)) {
            currentAdOffer = "chartboost";
        }else if (Advertisement.isReady()) {
            currentAdOffer = "unityAds";
        }else{
            currentAdOffer = "none";
        }

    }

    private void UpdateUnlockTexts() {
        GameObject unlockScreen = GameObject.Find("UnlockScreen");
        // Walks the unlock screen and its active descendants by name. 1000 minerals is also the
        // amount UnlockWorld deducts.
        Transform[] childrenT = unlockScreen.GetComponentsInChildren<Transform>();
        int useCoins = (int)PDO.ITEMS_DATA["totalcoins"].n;
        foreach (Transform childT in childrenT) {
            if (childT.name == "UnlockText") {
                if (useCoins >= 1000) {
                    childT.gameObject.GetComponent<Text> ().text = 
                        "World 3 is locked\n\nUnlocking the world cost 1000 minerals\n\nYour balance is " + 
                        useCoins +
                        " minerals\n\nWould you like to unlock the world?";
                } else {
                    childT.gameObject.GetComponent<Text> ().text = 
                        "World 3 is locked\n\nUnlocking the world cost 1000 minerals\n\nYour balance is " + 
                        useCoins +
                        " minerals\n\nYou don't have enough minerals to unlock\nthe world";
                }
            }
            // Only one of "Yes" and "GetMoreMineralsButton" stays visible: "Yes" at 1000 minerals
            // or more, the offers button below that.
            if (childT.name == "Yes" && useCoins < 1000) {
                childT.gameObject.SetActive (false);
            }
            if (childT.name == "GetMoreMineralsButton" && useCoins >= 1000) {
                childT.gameObject.SetActive (false);
            }
        }
    }
    public void HideUnlockScreen() {
        GameObject.Find ("UnlockScreen").SetActive (false);
    }

    public void GetMoreMinerals() {
        // Records this board's scene name in NEXT_TARGET before switching to the offers scene.
        PDO.NEXT_TARGET = "gameboardworld3";
        Application.LoadLevel ("mineraloffers");
    }

    public void UnlockWorld() {
        // Deducts 1000 minerals (1250 becomes 250) and marks the world as bought. It then unlocks
        // level 17 so the first level can be played, and reloads the scene so Start reruns with
        // world3 set.
        PDO.ITEMS_DATA.SetField ("totalcoins", (int)PDO.ITEMS_DATA["totalcoins"].n - 1000);
        PDO.WORLDS_DATA.SetField ("world3", 1);
        PDO.SaveData ();

        JSONObject levelData = PDO.LEVELS_DATA ["level17"];
        levelData.SetField ("unlocked", true);
        PDO.LEVELS_DATA.SetField ("level17", levelData);
        PDO.SaveData ();

        Application.LoadLevel ("gameboardworld3");
    }

    private void SetHeaderTexts() {
        int collected = 0;
        int total = 0;
        // Sums the "collectedobjects" and "totalcoins" fields over the eight levels. The
        // percentage uses integer division, so 100*5/8 gives 62 before rounding.
        for (int i = 17; i <= 24; i++) {
            collected += (int)PDO.LEVELS_DATA ["level" + i] ["collectedobjects"].n;
            total += (int)PDO.LEVELS_DATA ["level" + i] ["totalcoins"].n;
        }
        int worldCompletion = Mathf.RoundToInt (100 * collected / total);
        GameObject.Find ("CompletionText").GetComponent<Text> ().text = worldCompletion + "% Completed";
    }

    private void ShowStarRating() {
        // Resets all three stars to unlit, then lights the first starRating of them; a rating
        // outside 1–3 leaves all three unlit.
        int starRating = (int)PDO.LEVELS_DATA ["level" + PDO.NEXT_LEVEL] ["starrating"].n;
        s1l.SetActive (false);
        s2l.SetActive (false);
        s3l.SetActive (false);
        s1u.SetActive (true);
        s2u.SetActive (true);
        s3u.SetActive (true);
        if (starRating == 1) {
            s1l.SetActive (true);
            s1u.SetActive (false);
        } else if (starRating == 2) {
            s1l.SetActive (true);
            s1u.SetActive (false);
            s2l.SetActive (true);
            s2u.SetActive (false);
        } else if (starRating == 3) {
            s1l.SetActive (true);
            s1u.SetActive (false);
            s2l.SetActive (true);
            s2u.SetActive (false);
            s3l.SetActive (true);
            s3u.SetActive (false);
        }
    }

    private void SetCameraPosition() {
        Vector3 levelPosition = GameObject.Find ("SelectLevel" + PDO.NEXT_LEVEL).transform.position;

        // Subtracting this vector moves the target 0.9 up in x and 3 up in y, and lowers z by 8.6,
        // relative to the tile. The switch sound is played at that target position.
        levelPosition -= new Vector3 (-0.9f, -3f, 8.6f);
        if (PDO.SFX_ON) {
            GameObject.Find ("Background").GetComponent<SoundManagerScript>().PlayLevelSwitchSound(levelPosition);
        }
        camTargetPos = levelPosition;

        HighlightLevel ();
    }

    public void StartNextLevel() {
        if (isLocked) {
            return;
        }
        // Returns without loading while the selected level is locked. Within this world's range
        // the NEXT_LEVEL > 1 test holds, so the unlocked flag decides.
        if (PDO.NEXT_LEVEL > 1 && 
            !PDO.LEVELS_DATA ["level" + PDO.NEXT_LEVEL] ["unlocked"].b) {
            PreviousLevelNotCompleted ();
            return;
        }
        if (PDO.NEXT_LEVEL > 24) {
            PDO.NEXT_LEVEL = 24;
        }
        // Stops Update's input handling while the level scene loads; the data is saved first so
        // the selection persists.
        levelSelected = true;
        PDO.SaveData ();
        Application.LoadLevel ("level" + PDO.NEXT_LEVEL);
    }
    public void GoToWorld2() {
        Application.LoadLevel ("gameboardworld2");
    }
    public void GoToWorld4() {
        Application.LoadLevel ("gameboardworld4");
    }
    public void OpenMenu() {
        Application.LoadLevel ("thegame");
    }
    private void PreviousLevelNotCompleted() {
    }

    private void HighlightLevel() {
        for (int i = 17; i <= 24; i++) {
            // Locked tiles get texture offset (0, 0.5), the selected unlocked tile gets (0.5, 0)
            // and all others get (0, 0). The locked test comes first, so a selected locked level
            // still looks locked.
            if (!PDO.LEVELS_DATA ["level" + (i)] ["unlocked"].b) {
                GameObject.Find("SelectLevel" + (i)).GetComponent<Renderer>().material.mainTextureOffset = new Vector2(0, 0.5f);
            }else if (PDO.NEXT_LEVEL == i) {
                GameObject.Find("SelectLevel" + (i)).GetComponent<Renderer>().material.mainTextureOffset = new Vector2(0.5f, 0);
            }else{
                GameObject.Find("SelectLevel" + (i)).GetComponent<Renderer>().material.mainTextureOffset = new Vector2(0, 0);
            }
        }
    }

    private void SwitchLevel(string hitGOName) {
        if (isLocked) {
            return;
        }
        // Tile names are "SelectLevel" plus the level number, and Substring(11) skips those 11
        // characters, so "SelectLevel19" selects 19; int.Parse throws if the rest is not a number.
        // Any other name keeps the current level and only refreshes the display.
        if (hitGOName.IndexOf ("SelectLevel") != -1) {
            PDO.NEXT_LEVEL = int.Parse (hitGOName.Substring (11));
            PDO.LAST_SELECTED_LEVEL = PDO.NEXT_LEVEL;
        }
        JSONObject levelData = PDO.LEVELS_DATA ["level" + PDO.NEXT_LEVEL];

        // Stars are set before UpdateLevelInfo, so when a level is locked its hiding of all stars
        // takes effect.
        ShowStarRating ();
        UpdateLevelInfo (levelData);

        SetCameraPosition ();
    }




    private void UpdateLevelInfo(JSONObject levelData) {
        GameObject.Find ("LevelNumber").GetComponent<Text> ().text = string.Empty + PDO.NEXT_LEVEL;

        // Float division: 3 of 4 objects gives 75%.
        int gathered = Mathf.RoundToInt (levelData ["collectedobjects"].n / levelData ["totalobjects"].n * 100);
        GameObject.Find ("CollectedItems").GetComponent<Text> ().text = gathered + "%";

        // For a locked level, clears the stars and stats. The video unlock button is offered only
        // when Start found an ad source.
        if (!levelData ["unlocked"].b) {
            s1l.SetActive (false);
            s2l.SetActive (false);
            s3l.SetActive (false);
            s1u.SetActive (false);
            s2u.SetActive (false);
            s3u.SetActive (false);
            GameObject.Find ("CompletionTime").GetComponent<Text> ().text = string.Empty;
            GameObject.Find ("LevelNumber").GetComponent<Text> ().text = string.Empty;
            GameObject.Find ("CollectedItems").GetComponent<Text> ().text = string.Empty;
            if (currentAdOffer != "none") {
                unlockLevelButton.SetActive (true);
                GameObject.Find ("LevelDataTexts").GetComponent<Text> ().text = "Complete previous level or\nwatch a short video to unlock the level.";
            } else {
                unlockLevelButton.SetActive (false);
                GameObject.Find ("LevelDataTexts").GetComponent<Text> ().text = "Complete previous level to unlock the level.";
            }
        } else {
            unlockLevelButton.SetActive (false);
            // Splits the seconds into zero-padded minutes and seconds, so 125 gives "02:05";
            // stored times of 9999 or more show as "--:--".
            int ct = (int)levelData ["completiontime"].n;
            int cs = ct % 60;
            int cm = ct / 60;
            string s = (cs).ToString();
            string m = (cm).ToString();
            if (cs < 10) {
                s = "0" + s;
            }
            if (cm < 10) {
                m = "0" + m;
            }
            string timeLapsedStr = m + ":" + s;

            if ((int)levelData ["completiontime"].n >= 9999) {
                GameObject.Find("CompletionTime").GetComponent<Text>().text = "--:--";
            } else {
                GameObject.Find ("CompletionTime").GetComponent<Text> ().text = timeLapsedStr;
            }
            GameObject.Find ("LevelDataTexts").GetComponent<Text> ().text = "Selected level\nCompleted\nClearance time\nYour rating";
        }
    }

    // Update is called once per frame
    void Update ()
    {
        if (levelSelected) {
            return;
        }
        if (Input.GetKeyDown(KeyCode.Escape)) {
            Application.LoadLevel ("thegame");
        }

        // Only the start of the first touch counts, and touches over UI elements are skipped so
        // that a button press does not also pick a tile. The collider's name goes to SwitchLevel.
        if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began) {
            if(!eventSystem.IsPointerOverGameObject(0)){
                Ray ray = cameraGO.GetComponent<Camera> ().ScreenPointToRay (Input.GetTouch(0).position);
                RaycastHit hit=new RaycastHit();
                if (Physics.Raycast (ray, out hit, 100f)) {
                    SwitchLevel (hit.collider.name);
                }
            }
        }

        // Each frame covers a fraction deltaTime*5 of the remaining distance, about 8% at 60 fps,
        // so the camera slows as it nears the target.
        if (cameraGO.transform.position != camTargetPos) {
            cameraGO.transform.position = Vector3.Lerp (cameraGO.transform.position, camTargetPos, Time.deltaTime * 5);
        }
    }

    public void ShowVideo() {
        // This flag is set before the outcome of the video is known.
        PDO.DID_WATCH_VIDEO = true;
        if (currentAdOffer == "chartboost") {
            ShowChartboostVideo();
        }else if (currentAdOffer == "unityAds") {

            ShowOptions options = new ShowOptions();
            options.pause = true;
            // Only a "Finished" result unlocks the level: it sets rewardOk and runs the same
            // dismiss path as Chartboost, with a null location. Other results do nothing.
            options.resultCallback = result => {
                if (result.ToString()=="Finished") {
                    rewardOk = true;
                    didCompleteUnityAdsVideo();
                    didDismissRewardedVideo(null);
                }
            };
            Advertisement.Show(null, options);
        }
    }

    private void ShowChartboostVideo() {
        // Handlers are attached for each showing and removed in the callbacks, so repeated views
        // do not stack them.
        ChartboostSDK.Chartboost.didDismissRewardedVideo += didDismissRewardedVideo;
        ChartboostSDK.Chartboost.didCompleteRewardedVideo += didCompleteRewardedVideo;

        ChartboostSDK.Chartboost.showRewardedVideo(ChartboostSDK.CBLocation.Default);

    }

    void didCompleteRewardedVideo(ChartboostSDK.CBLocation location, int reward)
    {
        // Detaches itself and flags the reward for the dismiss handler.
        ChartboostSDK.Chartboost.didCompleteRewardedVideo -= didCompleteRewardedVideo;
        rewardOk = true;
    }
    void didCompleteUnityAdsVideo()
    {
        rewardOk = true;
    }

    void didDismissRewardedVideo(ChartboostSDK.CBLocation location)
    {
        // Detaches both handlers, then unlocks the level only if a completion arrived first;
        // otherwise it shows a message. For Chartboost a new video is cached for the next offer.
        // rewardOk is cleared so that a later dismissal without completion earns nothing.
        ChartboostSDK.Chartboost.didDismissRewardedVideo -= didDismissRewardedVideo;
        ChartboostSDK.Chartboost.didCompleteRewardedVideo -= didCompleteRewardedVideo;
        if (!rewardOk) {
            GameObject.Find ("LevelDataTexts").GetComponent<Text> ().text = "You have to watch the whole video to unlock the level.";
        } else {
            unlockLevel ();
        }
        if (currentAdOffer == "chartboost") {
            ChartboostSDK.Chartboost.cacheRewardedVideo (ChartboostSDK.CBLocation.Default);
        }
        rewardOk = false;
    }

    private void unlockLevel() {
        // Unlocks the level tapped last and saves, then redraws it through SwitchLevel so that its
        // stats and stars replace the locked text.
        JSONObject levelData = PDO.LEVELS_DATA ["level" + PDO.LAST_SELECTED_LEVEL];
        levelData.SetField ("unlocked", true);
        PDO.LEVELS_DATA.SetField ("level" + PDO.LAST_SELECTED_LEVEL, levelData);
        PDO.SaveData ();

        SwitchLevel ("SelectLevel" + PDO.LAST_SELECTED_LEVEL);
    }
}
