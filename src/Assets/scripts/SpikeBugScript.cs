/*
 * Drives a patrolling enemy with retractable spikes. Start finds the BugSpikes and vihulainen
 * children, picks a texture quarter by ENEMY_TYPE and starts a coroutine that flips spikesUp every
 * SPIKES_TIMING seconds. FixedUpdate eases the spikes up or down and walks the bug between MIN_X
 * and MAX_X. Touching TheMan while spikes are up ends the attempt through whichever game script
 * sits on the Main Camera.
 */
using UnityEngine;

public class SpikeBugScript : MonoBehaviour
{
	public float SPEED = 0.01f;
	public bool ANIMATE_SPIKES = true;
	public float SPIKES_TIMING = 1.5f;
	public float MIN_X;
	public float MAX_X;
	public bool MODIFY_X;

	public int ENEMY_TYPE = 2;

	private GameObject spikes;
	private GameObject theEnemy;
	private float spikesOrigY;
	private float direction = 1f;
	private bool spikesUp = false;
	/// <summary>
	/// True between enter and exit collisions with TheMan, so spikes rising under a player already
	/// touching the bug are caught in FixedUpdate.
	/// </summary>
	private bool isCollidingWithTheMan;
	
	void Start ()
	{
		foreach(Transform theTransform in gameObject.GetComponentsInChildren<Transform>()) {
			if(theTransform.name == "BugSpikes") {
				spikes = theTransform.gameObject;
			}
			if(theTransform.name == "vihulainen") {
				theEnemy = theTransform.gameObject;
			}
		}
		
		// Half-size scale shows one quarter of the texture; type 1 uses the bottom-left quarter
		// and type 2 the bottom-right.
		theEnemy.GetComponent<Renderer>().material.mainTextureScale = new Vector2(0.5f, 0.5f);
		if(ENEMY_TYPE == 1) {
			theEnemy.GetComponent<Renderer>().material.mainTextureOffset = new Vector2(0f, 0f);
		} else if(ENEMY_TYPE == 2) {
			theEnemy.GetComponent<Renderer>().material.mainTextureOffset = new Vector2(0.5f, 0f);
		}

		if(MODIFY_X) {
			// With MODIFY_X the spikes slide along x, so this stored value serves as the retracted
			// x rather than a y.
			spikesOrigY = -0.04f;
		} else {
			spikesOrigY = spikes.transform.localPosition.y;
		}

		if(ANIMATE_SPIKES) {
			StartCoroutine(ToggleSpikes());
		}
	}
		
	System.Collections.IEnumerator ToggleSpikes() {
		yield return new WaitForSeconds(SPIKES_TIMING);
		// Each run waits, flips the state and starts a new copy of itself, so the toggle repeats
		// for the object's lifetime.
		spikesUp = !spikesUp;
		StartCoroutine(ToggleSpikes());
	}
	
	void OnCollisionEnter2D(Collision2D coll) {
		if(coll.collider.name.IndexOf("Crate") != 0 || coll.collider.name.IndexOf("Ball") != 0) {
			// change direction
			direction = -direction;
		}
		
		if(coll.collider.name == "TheMan") {
			isCollidingWithTheMan = true;
			if(spikesUp) {
				// In the main game the player is reset, in bonus game 3 the run ends, and with
				// neither script nothing happens.
				if(GameObject.Find("Main Camera").GetComponent<TheGameScript>() != null) {
					GameObject.Find("Main Camera").GetComponent<TheGameScript>().StopReactingAndReset("spikes");
				} else if(GameObject.Find("Main Camera").GetComponent<BonusGame3Script>() != null) {
					GameObject.Find("Main Camera").GetComponent<BonusGame3Script>().Died();
				}
			}
		}
	}

	void OnCollisionExit2D(Collision2D coll) {
		if(coll.collider.name == "TheMan") {
			isCollidingWithTheMan = false;
		}
	}

	void FixedUpdate() {
		if(ANIMATE_SPIKES) {
			Vector3 local = spikes.transform.localPosition;
			if(spikesUp) {
				
				// Only TheGameScript is checked here, so in bonus game 3 rising spikes do not hurt
				// a player already touching the bug.
				if(isCollidingWithTheMan && GameObject.Find("Main Camera").GetComponent<TheGameScript>() != null) {
					GameObject.Find("Main Camera").GetComponent<TheGameScript>().StopReactingAndReset("spikes");
				}

				if(MODIFY_X) {
					local.x = Mathf.Lerp(local.x, 0f, 0.3f);
				} else {
					// Moves 30% of the remaining gap each fixed step, e.g. with an origin of 0, y
					// goes 0, 0.015, 0.0255 toward 0.05.
					local.y = Mathf.Lerp(local.y, spikesOrigY+0.05f, 0.3f);
				}
				spikes.transform.localPosition = local;
			} else {
				if(MODIFY_X) {
					local.x = Mathf.Lerp(local.x, spikesOrigY, 0.3f);
				} else {
					local.y = Mathf.Lerp(local.y, spikesOrigY, 0.3f);
				}
				spikes.transform.localPosition = local;
			}
		}
		
		// Past MAX_X the bug turns left and below MIN_X it turns right, then it moves SPEED per
		// fixed step.
		if(transform.localPosition.x > MAX_X) {
			direction = -1f;
		} else if(transform.localPosition.x < MIN_X) {
			direction = 1f;
		}
		transform.localPosition += new Vector3(SPEED * direction, 0f, 0f);
	}
}
