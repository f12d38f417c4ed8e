/*
 * The child TheBrick rotates about x between 0 and -90 degrees. Open and Close set the state it
 * should reach and switch the collider, with their meaning reversed when IS_CLOSED_BY_DEFAULT is
 * false. Update then turns the brick 6 degrees per frame toward that state. All of this is ignored
 * while IS_ELECTRIFIED is false, until GotElectricity sets it.
 */
using UnityEngine;

public class TurningWallScript : MonoBehaviour {

	AudioSource openAudio;
	public AudioClip MovingSound;

	private GameDataObject PDO;

	GameObject TheRotatingPart;

	public bool IS_ELECTRIFIED = true;
	public bool IS_CLOSED_BY_DEFAULT = true;
	bool isOpen;
	Collider2D TheCollider;

	float currentRotation;

	void Start () {
        if (GameObject.Find("PersistedData") == null) {
            PDO = new GameObject().AddComponent<GameDataObject>();
            PDO.reset();
        }
        else {
			PDO = GameObject.Find("PersistedData").GetComponent<GameDataObject>();
        }
		foreach(Transform child in gameObject.GetComponentsInChildren<Transform>()) { if (child.name == "TheBrick") { TheRotatingPart = child.gameObject;
				if (PDO.LAST_SELECTED_LEVEL > 16) {
					foreach(Renderer renderer in TheRotatingPart.GetComponentsInChildren<Renderer>()) { renderer.material.mainTextureOffset = new Vector2(0f, 0.5f); }
				}
			} 
		}

		TheCollider = GetComponent<Collider2D>();

		openAudio = gameObject.AddComponent<AudioSource>();
        openAudio.volume = 0.5f; openAudio.loop = false; openAudio.ignoreListenerVolume = true; openAudio.playOnAwake = false;
        openAudio.clip = MovingSound;
		// A wall that is open by default calls Close, which in reversed mode leaves it open with
		// no collider.
		if (!IS_CLOSED_BY_DEFAULT) { Close(); }
	}

	public void Open() {
		if(!IS_ELECTRIFIED) { return; }
		// For a wall closed by default, Open swings it and removes the blocking collider; in
		// reversed mode Open swings it back and blocks.
		if (IS_CLOSED_BY_DEFAULT) { isOpen = true; TheCollider.enabled = false; }
		else { isOpen = false; TheCollider.enabled = true; }

		if (PDO.SFX_ON) { openAudio.Play(); }
	}

	public void Close() {
		if(!IS_ELECTRIFIED) { return; }
		if (IS_CLOSED_BY_DEFAULT) { isOpen = false; TheCollider.enabled = true; }
		else { isOpen = true; TheCollider.enabled = false; }

		if (PDO.SFX_ON) { openAudio.Play(); }
	}

	public void GotElectricity() {
		IS_ELECTRIFIED = true;
	}

	private void Update() {
		if (!IS_ELECTRIFIED) { return; }

		if (isOpen) {
			// Starting from 0, fifteen steps of 6 land exactly on -90, where this check stops the
			// turn.
			if (currentRotation > -90f) { currentRotation -= 6; }
			TheRotatingPart.transform.localEulerAngles = new Vector3(currentRotation,0f,0f);
		}
		else {
			if (currentRotation < 00f) { currentRotation += 6; }
			TheRotatingPart.transform.localEulerAngles = new Vector3(currentRotation,0f,0f);
		}
	}
}
