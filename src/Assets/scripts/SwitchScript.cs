/*
 * A pressure switch opens its TARGET_WALL while any collider rests on it and closes it when the
 * last one leaves, keeping track of the touching colliders in a list. The level number chooses the
 * texture row. Above level 16 the frame also depends on whether the target has power: an unpowered
 * target shows the idle frame and keeps its light off until CheckIfTargetGotElectricity sees power
 * arrive. AutoOpen removes the target for good and makes later collisions do nothing. Targets are
 * driven through DoorScript or TurningWallScript.
 */
using UnityEngine;
using System.Collections.Generic;

public class SwitchScript : MonoBehaviour {

	private GameDataObject PDO;
    AudioSource electricityOnAudio;
    public AudioClip ElectricityOnSound;

    public GameObject TARGET_WALL;
	/// <summary>
	/// forcedOpen starts false; targetIsElectrified starts true, so at level 16 and below the
	/// switch always acts as powered.
	/// </summary>
	bool forcedOpen, targetIsElectrified = true;

	GameObject electricityLight;
	/// <summary>
	/// Frames for the unpowered, released and pressed states; Start replaces them depending on the
	/// level.
	/// </summary>
	private Vector2 idleOffset = new Vector2(0.25f, 0.75f);
	private Vector2 closedOffset = new Vector2(0f, 0.25f);
	private Vector2 openOffset = new Vector2(0.25f, 0.25f);

	/// <summary>
	/// Colliders pressing the switch, each listed once; the target closes only when this list is
	/// empty.
	/// </summary>
	private List<Collider2D> collisions = new List<Collider2D>();

	void Start () {
        if (GameObject.Find("PersistedData") == null) {
            PDO = new GameObject().AddComponent<GameDataObject>();
            PDO.reset();
        }
        else {
			PDO = GameObject.Find("PersistedData").GetComponent<GameDataObject>();
        }

		// Levels 9 to 16 use columns 0.5 and 0.75 of row 0.25; above 16 the block below overrides
		// them again with row 0.75.
		if (PDO.LAST_SELECTED_LEVEL > 8) {
			closedOffset = new Vector2(0.5f, 0.25f);
			openOffset = new Vector2(0.75f, 0.25f);
			foreach (Renderer renderer in gameObject.GetComponentsInChildren<Renderer>()) { renderer.material.mainTextureOffset = closedOffset; }
		}
		if (PDO.LAST_SELECTED_LEVEL > 16) {
			idleOffset = new Vector2(0.25f, 0.75f);
			closedOffset = new Vector2(0.5f, 0.75f);
			openOffset = new Vector2(0.75f, 0.75f);

			foreach(Transform child in gameObject.GetComponentsInChildren<Transform>()) {
				if (child.name == "ElectricityLight") { electricityLight = child.gameObject; electricityLight.SetActive(false); }
			}

			foreach (Renderer renderer in gameObject.GetComponentsInChildren<Renderer>()) {
				// Reads the power state from whichever target script exists; if there is neither,
				// it stays true.
				if (TARGET_WALL.GetComponent<DoorScript>() != null) { targetIsElectrified = TARGET_WALL.GetComponent<DoorScript>().IS_ELECTRIFIED; }
				else if (TARGET_WALL.GetComponent<TurningWallScript>() != null) { targetIsElectrified = TARGET_WALL.GetComponent<TurningWallScript>().IS_ELECTRIFIED; }

				renderer.material.mainTextureOffset = targetIsElectrified ? closedOffset : idleOffset;
			}
		}

        if (ElectricityOnSound != null) {
            electricityOnAudio = gameObject.AddComponent<AudioSource>();
            electricityOnAudio.volume = 0.5f; electricityOnAudio.loop = false; electricityOnAudio.ignoreListenerVolume = true; electricityOnAudio.playOnAwake = false;
            electricityOnAudio.clip = ElectricityOnSound;
        }
	}

	public void CheckIfTargetGotElectricity() {
		// Returns as soon as the target has power, so the power-on sound and light happen only on
		// the first change.
		if (targetIsElectrified) { return; }

		bool previousState = targetIsElectrified;

		foreach (Renderer renderer in gameObject.GetComponentsInChildren<Renderer>()) {
			if (TARGET_WALL.GetComponent<DoorScript>() != null) { targetIsElectrified = TARGET_WALL.GetComponent<DoorScript>().IS_ELECTRIFIED; }
			else if (TARGET_WALL.GetComponent<TurningWallScript>() != null) { targetIsElectrified = TARGET_WALL.GetComponent<TurningWallScript>().IS_ELECTRIFIED; }

			// If something is already pressing when power arrives, the switch shows pressed and
			// opens the target at once, since TurningWallScript.Open ignores calls while
			// unpowered.
			if (collisions.Count > 0 && targetIsElectrified) {
				renderer.material.mainTextureOffset = openOffset;
				if(TARGET_WALL) {
					if (TARGET_WALL.GetComponent<DoorScript>() != null) { TARGET_WALL.GetComponent<DoorScript>().Open(); }
					if (TARGET_WALL.GetComponent<TurningWallScript>() != null) { TARGET_WALL.GetComponent<TurningWallScript>().Open(); }
				}
			}
			else {
				renderer.material.mainTextureOffset = targetIsElectrified ? closedOffset : idleOffset;
			}
		}

		// Plays only on the change from unpowered to powered.
		if (previousState != targetIsElectrified && PDO.SFX_ON && electricityOnAudio != null) { electricityOnAudio.Play(); }
		if (targetIsElectrified && electricityLight != null) { electricityLight.SetActive(true); }
	}

	private void OnCollisionEnter2D(Collision2D coll) {
		if (forcedOpen) { return; }

		// Open is called on every contact, even without power, and the target script decides
		// whether to act.
		if(TARGET_WALL) {
			if (TARGET_WALL.GetComponent<DoorScript>() != null) { TARGET_WALL.GetComponent<DoorScript>().Open(); }
			if (TARGET_WALL.GetComponent<TurningWallScript>() != null) { TARGET_WALL.GetComponent<TurningWallScript>().Open(); }
		}
		// A collider already in the list is not added again, so one object touching twice counts
		// once.
		if (collisions.IndexOf(coll.collider) == -1) { collisions.Add(coll.collider); }

		// An unpowered switch keeps its idle frame even while it is pressed.
		if (!targetIsElectrified) { return; }

		if (collisions.Count > 0) {
			foreach (Renderer renderer in gameObject.GetComponentsInChildren<Renderer>()) {
				renderer.material.mainTextureOffset = openOffset;
			}
		}
	}

	private void OnCollisionExit2D(Collision2D coll) {
		if (forcedOpen) { return; }

		if (collisions.IndexOf(coll.collider) != -1) { collisions.Remove(coll.collider); }
		// With two crates on the switch, lifting one leaves a count of 1 and nothing happens;
		// lifting the second brings it to 0 and closes the target.
		if (collisions.Count == 0) {
			if(TARGET_WALL) {
				if (TARGET_WALL.GetComponent<DoorScript>() != null) { TARGET_WALL.GetComponent<DoorScript>().Close(); }
				if (TARGET_WALL.GetComponent<TurningWallScript>() != null) { TARGET_WALL.GetComponent<TurningWallScript>().Close(); }
			}

			if (!targetIsElectrified) { return; }

			foreach (Renderer renderer in gameObject.GetComponentsInChildren<Renderer>()) {
				renderer.material.mainTextureOffset = closedOffset;
			}
		}
	}

	public void AutoOpen() {
		// A turning wall that starts open is left alone. Any other target is deactivated, and the
		// switch stays locked on its pressed frame.
		if (TARGET_WALL.GetComponent<TurningWallScript>() != null && !TARGET_WALL.GetComponent<TurningWallScript>().IS_CLOSED_BY_DEFAULT) { return; }
		forcedOpen = true;
		TARGET_WALL.SetActive(false);
		foreach (Renderer renderer in gameObject.GetComponentsInChildren<Renderer>()) {
			renderer.material.mainTextureOffset = openOffset;
		}
	}
}
