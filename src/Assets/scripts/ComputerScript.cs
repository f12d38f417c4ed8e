/*
 * Animates a computer screen and reports to the game when the player touches the computer.
 * BlinkScreen pauses 2 to 4 seconds and then hands off to DoBlink. DoBlink switches the screen
 * texture between its two halves every 0.3 to 1 second until it returns to the first half and a
 * 20% roll sends it back to the long pause.
 */
using UnityEngine;
using System.Collections;
using System;

public class ComputerScript : MonoBehaviour
{

	private GameObject theComputer;
	private float useU;
	void Start ()
	{
		foreach (Transform child in this.gameObject.GetComponentsInChildren<Transform>()) {
			if (child.name == "TheComputer") {
				theComputer = child.gameObject;
			}
		}
		StartCoroutine (BlinkScreen ());
	}

	IEnumerator BlinkScreen ()
	{
		yield return new WaitForSeconds (UnityEngine.Random.Range (2f, 4f));
				StartCoroutine (DoBlink ());
	}

	IEnumerator DoBlink ()
	{
		yield return new WaitForSeconds (UnityEngine.Random.Range (0.3f, 1f));
		if (useU == 0) {
			useU = 0.5f;
		} else {
			useU = 0f;
		} 

		theComputer.GetComponent<Renderer> ().material.mainTextureOffset = new Vector2 (useU, 0);

		if (useU == 0) {
			// Only the range above 0.8 ends the run of blinks, which gives a 20% chance each time
			// the screen is back on its first half.
			if (UnityEngine.Random.Range (0f, 1f) > 0.8f) {
				StartCoroutine (BlinkScreen ());
			
			} else {
				StartCoroutine (DoBlink ());
			}
		} else {
			StartCoroutine (DoBlink ());
		}
	}

	IEnumerator EnableCollider ()
	{
		yield return new WaitForSeconds (10f);
		this.gameObject.GetComponent<Collider2D> ().enabled = true;
	}
	
	void OnTriggerEnter2D (Collider2D other)
	{
		if (other.name == "TheMan") {
					GameObject.Find ("Main Camera").GetComponent<TheGameScript> ().FoundComputer ();
			// The collider stays off for 10 seconds, so one touch reports only once during that
			// time.
			this.gameObject.GetComponent<Collider2D> ().enabled = false;
					StartCoroutine(EnableCollider());
		}
	}
}
