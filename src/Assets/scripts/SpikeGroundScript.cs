/*
 * Any trigger whose name contains "TheMan" is reported to the first game script found on the main
 * camera. The main game is told the cause was "spikes"; one of the four bonus games gets Died
 * instead.
 */
using UnityEngine;

public class SpikeGroundScript : MonoBehaviour {

    private void OnTriggerEnter2D(Collider2D other) {
		// This is a substring match, unlike the exact name checks on the laser and shooter, so
		// names such as "TheMan(Clone)" also count.
		if (other.name.IndexOf("TheMan") != -1) {
			if (GameObject.Find("Main Camera").GetComponent<TheGameScript>() != null) { GameObject.Find("Main Camera").GetComponent<TheGameScript>().StopReactingAndReset("spikes"); }
			else if (GameObject.Find("Main Camera").GetComponent<BonusGame1Script>() != null) { GameObject.Find("Main Camera").GetComponent<BonusGame1Script>().Died(); }
			else if (GameObject.Find("Main Camera").GetComponent<BonusGame2Script>() != null) { GameObject.Find("Main Camera").GetComponent<BonusGame2Script>().Died(); }
			else if (GameObject.Find("Main Camera").GetComponent<BonusGame3Script>() != null) { GameObject.Find("Main Camera").GetComponent<BonusGame3Script>().Died(); }
			else if (GameObject.Find("Main Camera").GetComponent<BonusGame4Script>() != null) { GameObject.Find("Main Camera").GetComponent<BonusGame4Script>().Died();	}
		}
    }
}
