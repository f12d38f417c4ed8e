/*
 * Reports the pouch to the main game when the man touches it, then removes the pouch.
 */
using UnityEngine;

public class PouchScript : MonoBehaviour {

	private void OnTriggerEnter2D(Collider2D other) {
		if (other.name == "TheMan") {
			GameObject.Find("Main Camera").GetComponent<TheGameScript>().FoundPouch();
			Destroy(gameObject);
		}
	}
}
