/*
 * Runs the store screen. Start gets the persisted game data, or builds a new data object with 100
 * minerals and no items. It then clamps a negative balance to 0 and caches the three prices. Each
 * buy method checks the balance, deducts the price, adds one item, saves and refreshes labels
 * found by child name. After the more-apps view closes, rewards are checked again and labels
 * refresh on the next balance change.
 */
using UnityEngine;
using UnityEngine.UI;
using ChartboostSDK;

public class StoreScript : MonoBehaviour {


	GameDataObject PDO;

	int timeItemPrice, invincibilityItemPrice, toggleItemPrice;

	void Start () {

		// With no "PersistedData" object, the store still opens with a new data object holding 100
		// minerals and zero of each item.
		if (GameObject.Find("PersistedData")==null)
		{
			PDO = new GameObject().AddComponent<GameDataObject>();
			PDO.reset();
			PDO.ITEMS_DATA = new JSONObject();
			PDO.ITEMS_DATA.AddField("totalcoins",100);
			PDO.ITEMS_DATA.AddField("moretime",0);
			PDO.ITEMS_DATA.AddField("invincibility",0);
			PDO.ITEMS_DATA.AddField("toggleswitches",0);
		}else{
			PDO = GameObject.Find("PersistedData").GetComponent<GameDataObject>();
		}

		// A negative balance is clamped to 0 and saved before any price check uses it.
		if ((int)PDO.ITEMS_DATA["totalcoins"].n<0)
		{
			PDO.ITEMS_DATA.SetField("totalcoins",0);
			PDO.SaveData();
		}

		timeItemPrice = PDO.PRICE_TIME_ITEM;
		invincibilityItemPrice = PDO.PRICE_INVINCIBILITY_ITEM;
		toggleItemPrice = PDO.PRICE_TOGGLE_ITEM;

		UpdateTexts();
	}

	/// <summary>
	/// On first activation OnEnable runs before Start while PDO is still null, so labels refresh
	/// here only on later re-enables.
	/// </summary>
	void OnEnable()
	{
		if (PDO!=null)
		{
			UpdateTexts();
		}
	}

	void OnDisable()
	{

	}


	public void BuyTimeExtensionItem()
	{

		// A balance equal to the price is enough, e.g. balance 30 and price 30 leaves 0.
		if ((int)PDO.ITEMS_DATA["totalcoins"].n<timeItemPrice)
		{
			return;
		}


		PDO.ITEMS_DATA.SetField("totalcoins",(int)PDO.ITEMS_DATA["totalcoins"].n-timeItemPrice);
		// Item counts are stored as numbers and raised by one per purchase.
		PDO.ITEMS_DATA.SetField("moretime",PDO.ITEMS_DATA["moretime"].n+1);
		PDO.SaveData();

		UpdateTexts();
	}

	public void BuyInvincibilityItem()
	{
		if ((int)PDO.ITEMS_DATA["totalcoins"].n<invincibilityItemPrice)
		{
			return;
		}
		
		PDO.ITEMS_DATA.SetField("totalcoins",(int)PDO.ITEMS_DATA["totalcoins"].n-invincibilityItemPrice);
		PDO.ITEMS_DATA.SetField("invincibility",PDO.ITEMS_DATA["invincibility"].n+1);
		PDO.SaveData();
		
		UpdateTexts();
	}

	public void BuyToggleItem()
	{
		if ((int)PDO.ITEMS_DATA["totalcoins"].n<toggleItemPrice)
		{
			return;
		}
		
		PDO.ITEMS_DATA.SetField("totalcoins",(int)PDO.ITEMS_DATA["totalcoins"].n-toggleItemPrice);
		PDO.ITEMS_DATA.SetField("toggleswitches",PDO.ITEMS_DATA["toggleswitches"].n+1);
		PDO.SaveData();
		
		UpdateTexts();

	}

	void UpdateTexts()
	{
		// Labels are matched by exact object name among this object's children; names that match
		// nothing are simply not updated.
		Transform[] t = gameObject.GetComponentsInChildren<Transform>();
		foreach (Transform tr in t)
		{
			
			if (tr.name.Equals("BalanceText"))
			{
				tr.GetComponent<Text>().text = "Your balance is "+PDO.ITEMS_DATA["totalcoins"].n;
			}
			
			if (tr.name.Equals("TimeItemText"))
			{
				tr.GetComponent<Text>().text = "Time extension item\nCost "+timeItemPrice+" per item\nYou have "+PDO.ITEMS_DATA["moretime"].n+" of these";
			}
			
			if (tr.name.Equals("InvincibilityItemText"))
			{
				tr.GetComponent<Text>().text = "Timed invincibility item\nCost "+invincibilityItemPrice+" per item\nYou have "+PDO.ITEMS_DATA["invincibility"].n+" of these";
			}
			
			if (tr.name.Equals("ToggleItemText"))
			{
				tr.GetComponent<Text>().text = "Open all gates item\nCost "+toggleItemPrice+" per item\nYou have "+PDO.ITEMS_DATA["toggleswitches"].n+" of these";
			}

			if (tr.name.Equals("MineralOffer"))
			{
				// The offer is shown only while Chartboost has more-apps content cached.
				if (Chartboost.hasMoreApps(CBLocation.Default))
				{
					tr.gameObject.SetActive(true);
				}else{
					tr.gameObject.SetActive(false);
				}
			}
		}
	}


	public void ShowMoreApps()
	{
		// The close handler is added on each showing and removes itself when it runs.
		Chartboost.didCloseMoreApps+=didCloseMoreApps;
		Chartboost.showMoreApps(CBLocation.Default);
	}

	void didCloseMoreApps(CBLocation location)
	{
		Chartboost.didCloseMoreApps-=didCloseMoreApps;
		PDO.REWARD_CHECKED = false;
		PDO.CheckForRewards();
		// If no more-apps content is left, caching is requested for the next visit.
		if (!Chartboost.hasMoreApps(CBLocation.Default))
		{
			Chartboost.cacheMoreApps(CBLocation.Default);
		}
		// BalanceChanged unsubscribes itself, so labels refresh once, on the next balance change.
		PDO.balanceChanged+=BalanceChanged;
	}

	void BalanceChanged()
	{
		PDO.balanceChanged-=BalanceChanged;
		UpdateTexts();
	}

	public void CloseStore()
	{
		// "mainmenu" returns to the start scene. Otherwise LAST_SELECTED_LEVEL picks the world: 1
		// to 8 world 1, 9 to 16 world 2, 17 and above world 3. For example, level 12 loads world
		// 2.
		if (PDO.NEXT_TARGET=="mainmenu")
		{
			Application.LoadLevel("thegame");
		}else{

		if (PDO.LAST_SELECTED_LEVEL>16)
		{
			Application.LoadLevel("gameboardworld3");
		}else if (PDO.LAST_SELECTED_LEVEL>8)
		{
			Application.LoadLevel("gameboardworld2");
		}else{
			Application.LoadLevel("gameboardworld1");
		}
		}
	}
}
