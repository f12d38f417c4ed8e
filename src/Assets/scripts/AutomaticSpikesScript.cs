/*
 * Runs a spike object in a loop: it waits STAY_TIME seconds, sinks REQUIRED_MOVEMENT units, waits
 * again, then rises back to where it started. ToggleState ends each pause by flipping idling, and
 * FixedUpdate moves the object and starts the next pause. The goUp flag picks the direction after
 * each pause.
 */
using UnityEngine;
using System.Collections;

public class AutomaticSpikesScript : MonoBehaviour
{
	public float STAY_TIME = 1f;
	public float REQUIRED_MOVEMENT = 0.33f;
	private BoxCollider2D coll;
	private Vector3 origPosition, targetPosition;
	private bool idling = true;
	private bool goUp = false;
	void Start ()
	{
		origPosition = this.transform.position;
		targetPosition = origPosition - new Vector3 (0, REQUIRED_MOVEMENT, 0);
		coll = this.gameObject.GetComponent<BoxCollider2D> ();
		StartCoroutine (ToggleState ());
	}

	IEnumerator ToggleState ()
	{
		yield return new WaitForSeconds (STAY_TIME);
		idling = !idling;
	}

	void FixedUpdate ()
	{
		if (idling) {
						return;
				}
				if (!goUp) {
						// The slow 5% lerp down contrasts with the fast 40% lerp back up. With the
						// default 0.33 drop, the first step moves about 0.0165, which already
						// clears the 0.01 top test below.
						this.transform.position = Vector3.Lerp (this.transform.position, targetPosition, 0.05f);
				} else {
			coll.enabled = true;
						this.transform.position = Vector3.Lerp (this.transform.position, origPosition, 0.4f);
				}

			 // The collider turns off once the object is more than half the drop down (0.165 with
			 // the default) and turns on again at the first upward step.
			 if (this.transform.position.y < origPosition.y - (REQUIRED_MOVEMENT - REQUIRED_MOVEMENT/2)) {
			coll.enabled = false;
		}
				// Lerp never quite reaches its target, so the bottom counts as reached within 0.01
				// of it.
				if (this.transform.position.y < origPosition.y - (REQUIRED_MOVEMENT - 0.01f)) {
						idling = true;
						goUp = true;
						StartCoroutine (ToggleState ());
						return;
				}
				if (this.transform.position.y > origPosition.y - 0.01f) {
						idling = true;
						goUp = false;
						StartCoroutine (ToggleState ());
						return;
				}
	}

	void OnTriggerEnter2D (Collider2D other)
	{
		// A substring match, so any collider whose name contains TheMan counts as a hit.
		if (other.name.IndexOf ("TheMan") != -1) {
			if (GameObject.Find ("Main Camera").GetComponent<TheGameScript> () != null) {
				GameObject.Find ("Main Camera").GetComponent<TheGameScript> ().StopReactingAndReset ("spikes");
			} else if (GameObject.Find ("Main Camera").GetComponent<BonusGame1Script> () != null) {
				GameObject.Find ("Main Camera").GetComponent<BonusGame1Script> ().Died ();
			}
		}
	}
}
