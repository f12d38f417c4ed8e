/*
 * Drives an electrified door. While IS_ELECTRIFIED is false, Open, Close and Update do nothing,
 * until GotElectricity switches it on. Open and Close record the wanted state in shouldBeOpen, but
 * they change isOpen and play the sound only when the 0.3 second cooldown allows it. When the
 * cooldown ends, it replays whichever call is still pending. Update swings the laserfence child 6
 * degrees per frame toward 90 or 0 degrees.
 */
using UnityEngine;
using System.Collections;

public class DoorScript : MonoBehaviour
{
	public bool IS_ELECTRIFIED = true;
	private GameObject rotatingPart;
	public AudioClip OpenDoorSound;
	private AudioSource doorAudio;
	private Collider2D doorCollider;
	private float currentRotation, cooldownTime = 0.3f;
	private bool isOpen, canMove = true, shouldBeOpen;
	private GameDataObject PDO;

	void Start ()
	{
		if (GameObject.Find ("PersistedData") == null) {
			PDO = new GameObject().AddComponent<GameDataObject>();
			PDO.reset ();
		} else {
			PDO = GameObject.Find("PersistedData").GetComponent<GameDataObject>();
		}
		foreach (Transform child in this.gameObject.GetComponentsInChildren<Transform>()) {
			if (child.name == "laserfence") {
				rotatingPart = child.gameObject;
			}
		}
		doorCollider = GetComponent<Collider2D> ();
		doorAudio = this.gameObject.AddComponent <AudioSource> ();
		doorAudio.volume = 0.5f;
		doorAudio.loop = false;
		doorAudio.playOnAwake = false;
		doorAudio.clip = OpenDoorSound;
		doorAudio.rolloffMode = AudioRolloffMode.Linear;
		doorAudio.maxDistance = 13;
		doorAudio.spatialBlend = 1;
	}

	public void Open() {
		if (!IS_ELECTRIFIED) {
			return;
		}
		if (canMove) {
			isOpen = true;
			if (PDO.SFX_ON) {
				doorAudio.Play ();
			}
			StartCoroutine (cooldown());
		}
		shouldBeOpen = true;
		// The collider drops 0.1 seconds after opening, and only if no Close came in between, so a
		// quick open-close keeps the door solid.
		StartCoroutine (DisableCollider ());
	}

	IEnumerator DisableCollider ()
	{
		yield return new WaitForSeconds (0.1f);
		if (shouldBeOpen) {
			doorCollider.enabled = false;
		}
	}

	public void Close() {
		if (!IS_ELECTRIFIED) {
			return;
		}
		if (canMove) {
			isOpen = false;
			if (PDO.SFX_ON) {
				doorAudio.Play ();
			}
			StartCoroutine (cooldown());
		}
		shouldBeOpen = false;
		// Closing turns the collider back on at once, with no delay.
		doorCollider.enabled = true;
	}

	IEnumerator cooldown() {
		canMove = false;
		yield return new WaitForSeconds (cooldownTime);
		canMove = true;
		// Calls made during the cooldown only set shouldBeOpen. This step brings isOpen in line
		// with it, which also starts a new cooldown.
		if (isOpen != shouldBeOpen) {
			if(shouldBeOpen) {
				Open ();
			} else {
				Close ();
			}
		}
	}

	public void GotElectricity () {
		IS_ELECTRIFIED = true;
	}

	void Update() {
		if (rotatingPart == null || !IS_ELECTRIFIED) {
			return;
		}
		if (isOpen) {
			if (currentRotation < 90) {
				// Steps of 6 land exactly on 90 after 15 frames when starting from 0, and back on
				// 0 the same way.
				currentRotation += 6;
			}
			rotatingPart.transform.localEulerAngles = new Vector3 (currentRotation, 0, 0);
		} else {
			if (currentRotation > 0) {
				currentRotation -= 6;
			}
			rotatingPart.transform.localEulerAngles = new Vector3 (currentRotation, 0, 0);
		}
	}
}
