/*
 * Holds shared game state: counters for the current run, item prices, sound flags and four JSON
 * documents for levels, items, worlds and bonus games. SaveData writes the non-null documents and
 * a few settings to PlayerPrefs. CreateLevelData loads the level document if needed, overwrites
 * each level's coin and time figures, then saves. CheckForRewards reads the Android advertising ID
 * and starts a request whose numeric reply is turned into coins, saved, reported back and
 * announced through balanceChanged. SendEndData gathers ad availability and unlock state into one
 * query string for a separate request.
 */
using UnityEngine;
using System.Collections;

public class GameDataObject : MonoBehaviour
{
    public int CURRENT_ROUND = 0;
    public int NEXT_LEVEL = 1;
    public int LAST_SELECTED_LEVEL = 1;
    public int COINS_NEEDED = 0;

    public int COINS_COLLECTED = 0;
    public int MAXIMUM_COINS = 0;
    public int TIME_LEFT_ON_COMPLETE = 0;
    public int CLEARANCE_TIME = 0;
    public int PRICE_TIME_ITEM = 150;
    public int PRICE_INVINCIBILITY_ITEM = 300;
    public int PRICE_TOGGLE_ITEM = 400;

    /// <summary>
    /// LEVELS_DATA is indexed as "level1" to "level24", each with "totalcoins", "requiredcoins",
    /// "allowedtime" and "unlocked"; ITEMS_DATA keeps a top-level "totalcoins" number that rewards
    /// add to.
    /// </summary>
    public JSONObject LEVELS_DATA;
    public JSONObject ITEMS_DATA;
    public JSONObject WORLDS_DATA;
    public JSONObject BONUS_GAMES_DATA;


    public string NEXT_TARGET = "mainmenu";

    public bool REWARD_CHECKED = false;
    public bool DID_WATCH_VIDEO = false;
    public bool SFX_ON = true;
    public bool MUSIC_ON = true;
    public bool MoreAppsAvailable = false;

    /// <summary>
    /// Raised once at the end of every reward check, even when nothing was credited or the reply
    /// did not parse.
    /// </summary>
    public event System.Action balanceChanged;

    private const string GAME_VERSION = "1.4.1";

    /// <summary>
    /// Both stay empty until CheckForRewards fills them, so any request built before that carries
    /// empty values.
    /// </summary>
    private string deviceID = string.Empty;
    private string deviceModel = string.Empty;

    /// <summary>
    /// Loads from PlayerPrefs only when LEVELS_DATA is still null. The indexing below assumes the
    /// document already has entries level1 to level24, since this method creates none of them.
    /// </summary>
    public void CreateLevelData() {
        if (LEVELS_DATA == null) {
            string levelsjson = PlayerPrefs.GetString("levelsjson");
            LEVELS_DATA = new JSONObject(levelsjson);
        }



        // These totals are rewritten on every call and replace whatever the stored JSON held, so a
        // change here reaches saved data on the next call.
        LEVELS_DATA ["level1"].SetField ("totalcoins", 23);
        LEVELS_DATA ["level2"].SetField ("totalcoins", 25);
        LEVELS_DATA ["level3"].SetField ("totalcoins", 26);
        LEVELS_DATA ["level4"].SetField ("totalcoins", 31);
        LEVELS_DATA ["level5"].SetField ("totalcoins", 40);
        LEVELS_DATA ["level6"].SetField ("totalcoins", 44);
        LEVELS_DATA ["level7"].SetField ("totalcoins", 48);
        LEVELS_DATA ["level8"].SetField ("totalcoins", 48);
        LEVELS_DATA ["level9"].SetField ("totalcoins", 60);
        LEVELS_DATA ["level10"].SetField ("totalcoins", 61);
        LEVELS_DATA ["level11"].SetField ("totalcoins", 62);
        LEVELS_DATA ["level12"].SetField ("totalcoins", 71);
        LEVELS_DATA ["level13"].SetField ("totalcoins", 81);
        LEVELS_DATA ["level14"].SetField ("totalcoins", 86);
        LEVELS_DATA ["level15"].SetField ("totalcoins", 110);
        LEVELS_DATA ["level16"].SetField ("totalcoins", 126);
        LEVELS_DATA ["level17"].SetField ("totalcoins", 129);
        LEVELS_DATA ["level18"].SetField ("totalcoins", 132);
        LEVELS_DATA ["level19"].SetField ("totalcoins", 153);
        LEVELS_DATA ["level20"].SetField ("totalcoins", 153);
        LEVELS_DATA ["level21"].SetField ("totalcoins", 151);
        LEVELS_DATA ["level22"].SetField ("totalcoins", 156);
        LEVELS_DATA ["level23"].SetField ("totalcoins", 183);
        LEVELS_DATA ["level24"].SetField ("totalcoins", 193);


		// Each level gets a required coin count and an allowed time, set the same way; level1 uses
		// 999.
		LEVELS_DATA ["level1"].SetField ("requiredcoins", 15);
		LEVELS_DATA ["level1"].SetField ("allowedtime", 999);

		LEVELS_DATA ["level2"].SetField ("requiredcoins", 15);
		LEVELS_DATA ["level2"].SetField ("allowedtime", 80);

		LEVELS_DATA ["level3"].SetField ("requiredcoins", 17);
		LEVELS_DATA ["level3"].SetField ("allowedtime", 80);

		LEVELS_DATA ["level4"].SetField ("requiredcoins", 17);
		LEVELS_DATA ["level4"].SetField ("allowedtime", 70);

		LEVELS_DATA ["level5"].SetField ("requiredcoins", 25);
		LEVELS_DATA ["level5"].SetField ("allowedtime", 70);

		LEVELS_DATA ["level6"].SetField ("requiredcoins", 28);
		LEVELS_DATA ["level6"].SetField ("allowedtime", 70);

		LEVELS_DATA ["level7"].SetField ("requiredcoins", 32);
		LEVELS_DATA ["level7"].SetField ("allowedtime", 70);

		LEVELS_DATA ["level8"].SetField ("requiredcoins", 24);
		LEVELS_DATA ["level8"].SetField ("allowedtime", 90);

		LEVELS_DATA ["level9"].SetField ("requiredcoins", 30);
		LEVELS_DATA ["level9"].SetField ("allowedtime", 70);

		LEVELS_DATA ["level10"].SetField ("requiredcoins", 40);
		LEVELS_DATA ["level10"].SetField ("allowedtime", 70);

		LEVELS_DATA ["level11"].SetField ("requiredcoins", 34);
		LEVELS_DATA ["level11"].SetField ("allowedtime", 70);

		LEVELS_DATA ["level12"].SetField ("requiredcoins", 55);
		LEVELS_DATA ["level12"].SetField ("allowedtime", 80);

		LEVELS_DATA ["level13"].SetField ("requiredcoins", 60);
		LEVELS_DATA ["level13"].SetField ("allowedtime", 100);

		LEVELS_DATA ["level14"].SetField ("requiredcoins", 74);
		LEVELS_DATA ["level14"].SetField ("allowedtime", 150);

		LEVELS_DATA ["level15"].SetField ("requiredcoins", 98);
		LEVELS_DATA ["level15"].SetField ("allowedtime", 150);

		LEVELS_DATA ["level16"].SetField ("requiredcoins", 98);
		LEVELS_DATA ["level16"].SetField ("allowedtime", 180);

		LEVELS_DATA ["level17"].SetField ("requiredcoins", 98);
		LEVELS_DATA ["level17"].SetField ("allowedtime", 150);

		LEVELS_DATA ["level18"].SetField ("requiredcoins", 98);
		LEVELS_DATA ["level18"].SetField ("allowedtime", 180);

		LEVELS_DATA ["level19"].SetField ("requiredcoins", 108);
		LEVELS_DATA ["level19"].SetField ("allowedtime", 190);

		LEVELS_DATA ["level20"].SetField ("requiredcoins", 125);
		LEVELS_DATA ["level20"].SetField ("allowedtime", 190);

		LEVELS_DATA ["level21"].SetField ("requiredcoins", 130);
		LEVELS_DATA ["level21"].SetField ("allowedtime", 210);

		LEVELS_DATA ["level22"].SetField ("requiredcoins", 120);
		LEVELS_DATA ["level22"].SetField ("allowedtime", 210);

		LEVELS_DATA ["level23"].SetField ("requiredcoins", 120);
		LEVELS_DATA ["level23"].SetField ("allowedtime", 210);

		LEVELS_DATA ["level24"].SetField ("requiredcoins", 140);
		LEVELS_DATA ["level24"].SetField ("allowedtime", 250);

        // Persists the rewritten level figures together with the other documents.
        SaveData();
    }

    /// <summary>
    /// Clears only the per-run counters; LAST_SELECTED_LEVEL, CLEARANCE_TIME, prices, flags and the
    /// JSON documents keep their values.
    /// </summary>
    public void reset()
    {
        CURRENT_ROUND = 0;
        NEXT_LEVEL = 1;
        COINS_NEEDED = 0;
        COINS_COLLECTED = 0;
        MAXIMUM_COINS = 0;
        TIME_LEFT_ON_COMPLETE = 0;
    }

    public void CheckForRewards() {
        // The flag is set before any network work, so repeated calls return here while it stays
        // true, whatever the request's outcome.
        if (REWARD_CHECKED) {
            return;
        }
        REWARD_CHECKED = true;

        // Gets the current activity from the Unity player class and passes it to the static
        // getAdvertisingIdInfo call, whose result supplies the ID string.
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaClass clientClass = new AndroidJavaClass("com.google.android.gms.ads.identifier.AdvertisingIdClient");
        AndroidJavaObject idObject = clientClass.CallStatic<AndroidJavaObject>("getAdvertisingIdInfo", currentActivity);
        deviceID = idObject.Call<string>("getId").ToString();
        deviceModel = SystemInfo.deviceModel;

        StartCoroutine( MakeRewardCall());
    }


    /// <summary>
    /// Builds the request from the escaped ID, version and model, waits for the reply, then reads
    /// its body as an integer count.
    /// </summary>
    private IEnumerator MakeRewardCall() {
        string useURL = "http://www.game-services.example/gravitybender/checkinstall.php?g=GravityBender&n=chartboost&uuid=" + WWW.EscapeURL(deviceID) + "&v=" + WWW.EscapeURL(GAME_VERSION) + "&m=" + WWW.EscapeURL(deviceModel);
        WWW www = new WWW(useURL);
        yield return www;

        int rewardCount = 0;
        string response = www.text;
        // Only FormatException is caught, so a body such as "abc" logs a message and leaves the
        // count at 0, which skips crediting.
        try {
            rewardCount = int.Parse(response);
        }
        catch (System.FormatException) {
            Debug.Log("couldn't parse reward data");
        }

        if (rewardCount > 0) {
            // Each counted reward adds 800 coins: a reply of "2" adds 1600 to the stored total,
            // which is cast to int first. ITEMS_DATA must already be loaded here.
            ITEMS_DATA.SetField ("totalcoins", (int)ITEMS_DATA ["totalcoins"].n + rewardCount * 800);
            SaveData ();

            rewardCount = 0;

            // The confirming request is started only after the coins are credited and saved; its
            // reply is not read.
            StartCoroutine (MarkRewarded ());
        }
        // The null check covers the case where no listener has subscribed.
        if (balanceChanged != null) {
            balanceChanged();
        }

    }

    private IEnumerator MarkRewarded() {
        string useURL = "http://www.game-services.example/gravitybender/markrewarded.php?g=GravityBender&n=chartboost&uuid=" + WWW.EscapeURL(deviceID) + "&v=" + WWW.EscapeURL(GAME_VERSION);
        WWW www = new WWW(useURL);
        yield return www;
    }

    /// <summary>
    /// Each ad check becomes a 1 or 0 flag, later packed as text such as "cb1,ua0,cbi1".
    /// </summary>
    public void SendEndData() {
        int cbAvail = 0;
        int uaAvail = 0;
        int cbiAvail = 0;

        if (ChartboostSDK.Chartboost.hasRewardedVideo (ChartboostSDK.CBLocation.Default)) {
            cbAvail = 1;
        }
        if (global::UnityEngine.Advertisements.Advertisement.isReady ()) {
            uaAvail = 1;
        }
        if (ChartboostSDK.Chartboost.hasMoreApps (ChartboostSDK.CBLocation.Default)) {
            cbiAvail = 1;
        }

        // World 1 is always reported as 1; worlds 2 and 3 count when their stored number is
        // nonzero, so only world 2 open gives "1,1,0".
        int w2 = 0;
        int w3 = 0;
        if ((int)WORLDS_DATA ["world2"].n != 0) {
            w2 = 1;
        }
        if ((int)WORLDS_DATA ["world3"].n != 0) {
            w3 = 1;
        }
        string worlds = "1," + w2 + "," + w3;

        // Starts at "0" and becomes "1" if bonus game 1 is unlocked; the others append, so games 2
        // and 3 alone give "0,2,3" and games 1 and 4 give "1,4".
        string bonusgames = "0";
        if (BONUS_GAMES_DATA ["bonusgame1"] ["unlocked"].b) {
            bonusgames = "1";
        }
        if (BONUS_GAMES_DATA ["bonusgame2"] ["unlocked"].b) {
            bonusgames += ",2";
        }
        if (BONUS_GAMES_DATA ["bonusgame3"] ["unlocked"].b) {
            bonusgames += ",3";
        }
        if (BONUS_GAMES_DATA ["bonusgame4"] ["unlocked"].b) {
            bonusgames += ",4";
        }

        // Level 1 is always listed and the loop checks levels 2 to 24, each followed by a comma,
        // so levels 2 and 5 unlocked give "1,2,5,".
        string unlockedLevels = "1,";
        for (int i = 2; i < 25; i++) {
            if (LEVELS_DATA ["level" + i] ["unlocked"].b) {
                unlockedLevels += i + ",";
            }
        }
        StartCoroutine ( MarkEnd (cbAvail, uaAvail, cbiAvail, worlds, unlockedLevels, bonusgames));
    }

    /// <summary>
    /// Adds the last selected level, the seconds since startup rounded (12.6 gives 13) and a random
    /// r between 10 and 100000 that varies the URL between calls. SendEndData supplies every
    /// argument, so the defaults are not used by it.
    /// </summary>
    private IEnumerator MarkEnd(int c = 0, int u = 0, int i = 0, string w = "", string ul = "", string b = "") {
        float rand = Random.Range (10F, 100000F);
        string urlStr = "uuid=" + deviceID + "&o=" + WWW.EscapeURL ("cb" + c + ",ua" + u + ",cbi" + i) + "&w=" + WWW.EscapeURL (w) + "&l=" + LAST_SELECTED_LEVEL + "&ul=" + WWW.EscapeURL (ul) + "&p=" + Mathf.RoundToInt(Time.time) + "&b=" + b + "&r=" + rand;
        string useURL = "http://www.game-services.example/gravitybender/theend.php?" + urlStr;
        WWW www = new WWW(useURL);
        yield return www;
    }
    /// <summary>
    /// Only non-null documents are written, so a document that is still null keeps whatever
    /// PlayerPrefs already stored under its key.
    /// </summary>
    public void SaveData() {
        if (LEVELS_DATA != null) {
			PlayerPrefs.SetString ("levelsjson", LEVELS_DATA.ToString ());
		}
		if (ITEMS_DATA != null) {
			PlayerPrefs.SetString("itemsjson", ITEMS_DATA.ToString());
		}
		if (WORLDS_DATA != null) {
			PlayerPrefs.SetString("worldsjson", WORLDS_DATA.ToString());
		}
		if (BONUS_GAMES_DATA != null) {
			PlayerPrefs.SetString("bonusgamesjson", BONUS_GAMES_DATA.ToString());
		}


        // Stored as strings, so a level of 3 becomes "3" and a true flag becomes "True".
        PlayerPrefs.SetString("lastselectedlevel", "" + LAST_SELECTED_LEVEL);
        PlayerPrefs.SetString("music", "" + MUSIC_ON);
        PlayerPrefs.SetString("sfx", "" + SFX_ON);

		// Flushes the changed PlayerPrefs to storage.
		PlayerPrefs.Save ();
    }
}
