/*
 * Turns a coin into a spinning pickup. On any trigger contact, the coin reports the pickup to the
 * game script on Main Camera, plays the collect sound if effects are on, and destroys itself.
 * Start decides which script gets the report: TheGameScript receives the coin value, and in a
 * bonus game the matching BonusGame script receives FoundMineral.
 */
using UnityEngine;

public class CoinScript : MonoBehaviour
{
	public int COIN_VALUE = 1;
	private int bonusGameNum = 1;
	public AudioClip CollectSound;
	private GameDataObject PDO;
	private Transform trans;
	private float rot;
	private bool inBonusGame;
	void Start ()
	{
		if (GameObject.Find ("PersistedData") == null) {
			// With no persisted data object in the scene, a fresh one is built and reset, so the
			// sound setting can still be read.
			PDO = new GameObject().AddComponent<GameDataObject>();
			PDO.reset ();
		} else {
			PDO = GameObject.Find("PersistedData").GetComponent<GameDataObject>();
		}

		foreach (Transform child in this.GetComponentsInChildren<Transform>()) {
			if (child.name == "Coin") {
				// Only the child named Coin is spun and used as the sound position.
				trans = child;
			}
		}     
		if (GameObject.Find ("Main Camera").GetComponent<TheGameScript> () == null) {
			// bonusGameNum stays 1 unless script 2, 3 or 4 is found, so any other bonus scene
			// reports to BonusGame1Script.
			inBonusGame = true;
			if(GameObject.Find("Main Camera").GetComponent<BonusGame2Script>() != null) {
				bonusGameNum = 2;
			}else if(GameObject.Find("Main Camera").GetComponent<BonusGame3Script>() != null) {
				bonusGameNum = 3;
			}else if(GameObject.Find("Main Camera").GetComponent<BonusGame4Script>() != null) {
				bonusGameNum = 4;
			}
		}
	}
	
	void OnTriggerEnter2D (Collider2D other)
	{
		// There is no name check here: the first collider of any kind to enter collects the coin.
		if (inBonusGame) {
			if(bonusGameNum == 1) {
				GameObject.Find ("Main Camera").GetComponent<BonusGame1Script> ().FoundMineral ();
			}else if(bonusGameNum == 2) {
				GameObject.Find ("Main Camera").GetComponent<BonusGame2Script> ().FoundMineral ();
			}else if(bonusGameNum == 3) {
				GameObject.Find ("Main Camera").GetComponent<BonusGame3Script> ().FoundMineral ();
			}else if(bonusGameNum == 4) {
				GameObject.Find ("Main Camera").GetComponent<BonusGame4Script> ().FoundMineral ();
			}
			
		} else {
			GameObject.Find ("Main Camera").GetComponent<TheGameScript> ().FoundCoin (COIN_VALUE);
		}
		if (PDO.SFX_ON) {
			AudioSource.PlayClipAtPoint (CollectSound, trans.position);
		}
		Destroy (this.gameObject);
	}

	void Update ()
	{
		// The angle wraps at 360 and grows by one degree per frame. After 90 frames the child
		// faces (-90, 90, 0).
		if (rot >= 360f) {
			rot = rot - 360f;
		}
		rot++;
		trans.localEulerAngles = new Vector3 (-rot, rot, 0f);
			
	}
}
