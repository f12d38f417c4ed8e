/*
 * A switch box that reacts when an object whose name contains ElectricityBox enters its trigger.
 * It notifies that box, shifts its child renderers' textures to the open offset, then powers up to
 * five linked doors or turning walls one by one, 0.3 seconds apart. After each tick it asks every
 * SwitchBox under the Ground object to recheck whether its target has power. Start finds the
 * persisted game data or creates it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class LockingSwitchBoxScript : MonoBehaviour {

	private GameDataObject PDO;
	public GameObject ELECTRIFY_ELEMENT_1;
	public GameObject ELECTRIFY_ELEMENT_2;
	public GameObject ELECTRIFY_ELEMENT_3;
	public GameObject ELECTRIFY_ELEMENT_4;
	public GameObject ELECTRIFY_ELEMENT_5;
	private Vector2 closedOffset = new Vector2(0, 0);
	private Vector2 openOffset = new Vector2(0.5f, 0);
	private List<Collider2D> collisions = new List<Collider2D>();
	/// <summary>
	/// Slot of the next element to power, from 1 to 5. timedCheck increments it and stops
	/// rescheduling once it reaches 6.
	/// </summary>
	private int checkedCount = 1;

	// Use this for initialization
	void Start () {
		// When no PersistedData object is present, a new GameDataObject is created and reset.
		if (GameObject.Find ("PersistedData") == null) {
			PDO = new GameObject ().AddComponent<GameDataObject> ();
			PDO.reset ();
		} else {
			PDO = GameObject.Find ("PersistedData").GetComponent<GameDataObject>();
		}

		foreach (Renderer r in gameObject.GetComponentsInChildren<Renderer>()) {
			r.material.mainTextureOffset = closedOffset;
		}

	}

	void OnTriggerEnter2D (Collider2D coll) {

		// This is a substring match, so any name containing ElectricityBox qualifies. Any other
		// collider returns before the texture changes.
		if (coll.name.IndexOf ("ElectricityBox") != -1) {
			coll.gameObject.GetComponent<ElectricityBoxScript>().ConnectionDone();
		} else {
			return;
		}

		foreach (Renderer r in gameObject.GetComponentsInChildren<Renderer>()) {
			r.material.mainTextureOffset = openOffset;
		}

		// checkedCount is never reset. After a full chain it is 6, so a later entry powers no
		// element but still refreshes the switches once.
		StartCoroutine (timedCheck ());

	}

	private IEnumerator timedCheck() {
		yield return new WaitForSeconds (0.3f);
		// DoorScript is preferred over TurningWallScript. An empty slot, or an object with neither
		// script, is skipped but still uses up a 0.3 s tick. For example, element 3 is powered
		// about 0.9 s after entry even when slot 2 is empty.
		switch (checkedCount) {
		case 1:
			if (ELECTRIFY_ELEMENT_1 != null) {
				if (ELECTRIFY_ELEMENT_1.GetComponent<DoorScript> () != null) {
					ELECTRIFY_ELEMENT_1.GetComponent<DoorScript> ().GotElectricity ();
				} else if (ELECTRIFY_ELEMENT_1.GetComponent<TurningWallScript> () != null) {
					ELECTRIFY_ELEMENT_1.GetComponent<TurningWallScript> ().GotElectricity ();
				}
			}
			break;
		case 2:
			if (ELECTRIFY_ELEMENT_2 != null) {
				if (ELECTRIFY_ELEMENT_2.GetComponent<DoorScript> () != null) {
					ELECTRIFY_ELEMENT_2.GetComponent<DoorScript> ().GotElectricity ();
				} else if (ELECTRIFY_ELEMENT_2.GetComponent<TurningWallScript> () != null) {
					ELECTRIFY_ELEMENT_2.GetComponent<TurningWallScript> ().GotElectricity ();
				}
			}
			break;
		case 3:
			if (ELECTRIFY_ELEMENT_3 != null) {
				if (ELECTRIFY_ELEMENT_3.GetComponent<DoorScript> () != null) {
					ELECTRIFY_ELEMENT_3.GetComponent<DoorScript> ().GotElectricity ();
				} else if (ELECTRIFY_ELEMENT_3.GetComponent<TurningWallScript> () != null) {
					ELECTRIFY_ELEMENT_3.GetComponent<TurningWallScript> ().GotElectricity ();
				}
			}
			break;
		case 4:
			if (ELECTRIFY_ELEMENT_4 != null) {
				if (ELECTRIFY_ELEMENT_4.GetComponent<DoorScript> () != null) {
					ELECTRIFY_ELEMENT_4.GetComponent<DoorScript> ().GotElectricity ();
				} else if (ELECTRIFY_ELEMENT_4.GetComponent<TurningWallScript> () != null) {
					ELECTRIFY_ELEMENT_4.GetComponent<TurningWallScript> ().GotElectricity ();
				}
			}
			break;
		case 5:
			if (ELECTRIFY_ELEMENT_5 != null) {
				if (ELECTRIFY_ELEMENT_5.GetComponent<DoorScript> () != null) {
					ELECTRIFY_ELEMENT_5.GetComponent<DoorScript> ().GotElectricity ();
				} else if (ELECTRIFY_ELEMENT_5.GetComponent<TurningWallScript> () != null) {
					ELECTRIFY_ELEMENT_5.GetComponent<TurningWallScript> ().GotElectricity ();
				}
			}
			break;
		}

		//update all switches for new info

		GameObject GroundMother = GameObject.Find ("Ground");
		// Ground itself is in this list, but the name filter skips it. Only children named with
		// SwitchBox that carry a SwitchScript are refreshed.
		foreach (Transform t in GroundMother.GetComponentsInChildren<Transform>()) {
			if (t.name.IndexOf("SwitchBox") != -1 && t.GetComponent<SwitchScript>() != null) {
				t.GetComponent<SwitchScript>().CheckIfTargetGotElectricity();
			}
		}

		checkedCount ++;

		// Each tick starts the next one as a new coroutine. Starting from 1, the chain runs five
		// ticks, ending about 1.5 s after entry.
		if (checkedCount < 6) {
			StartCoroutine(timedCheck());
		}
	}
}
