/*
 * A laser waits START_UP_DELAY and then switches on and off forever, each phase lasting
 * LIGHT_UP_INTERVAL. While it is off, the child cube steps through four texture frames as a
 * warning. The collider follows the renderer, so only a drawn beam can hit the man. A hit is
 * passed to whichever game script is on the main camera. Update scrolls the beam texture back and
 * forth every frame, and the looping sound plays only while the beam is lit and sound effects are
 * on.
 */
using UnityEngine;
using System.Collections;

public class LaserShooterScript : MonoBehaviour {

	public float START_UP_DELAY = 1f;

	public float LIGHT_UP_INTERVAL = 1f;

	AudioSource laserAudio;
	public AudioClip LaserSound;

	private Vector2 currentOffset = new Vector2(0f,0f);

	private GameDataObject PDO;
	private GameObject cube;

	private bool goingUp = true;

	private void Start () {
        if (GameObject.Find("PersistedData") == null) {
            PDO = new GameObject().AddComponent<GameDataObject>();
            PDO.reset();
        }
        else {
			PDO = GameObject.Find("PersistedData").GetComponent<GameDataObject>();
        }
		foreach(Transform child in GetComponentsInChildren<Transform>()) { if (child.name == "Cube") { cube = child.gameObject; } }

		laserAudio = gameObject.AddComponent<AudioSource>();
        laserAudio.volume = 0.4f; laserAudio.loop = true; laserAudio.playOnAwake = false;
        laserAudio.clip = LaserSound;
        laserAudio.rolloffMode = AudioRolloffMode.Linear; laserAudio.maxDistance = 13f; laserAudio.spatialBlend = 1f;
		StartCoroutine(StartUp());
	}
		
	/// <summary>
	/// The start delay runs once; after it, CountInterval and StateChanged keep starting each
	/// other, so the cycle never ends.
	/// </summary>
	private IEnumerator StartUp() {
		yield return new WaitForSeconds(START_UP_DELAY);
		StartCoroutine(CountInterval());
	}

	private void OnTriggerEnter2D(Collider2D other) {
		if (other.name == "TheMan") {
			Debug.Log("did hit the man");
			// Checks the main camera for each game script in turn and calls only the first one
			// found; if none is present, the hit is only logged.
			if (GameObject.Find("Main Camera").GetComponent<TheGameScript>() != null) { GameObject.Find("Main Camera").GetComponent<TheGameScript>().StopReactingAndReset("laser"); }
			else if (GameObject.Find("Main Camera").GetComponent<BonusGame2Script>() != null) { GameObject.Find("Main Camera").GetComponent<BonusGame2Script>().Died();	}
			else if (GameObject.Find("Main Camera").GetComponent<BonusGame4Script>() != null) { GameObject.Find("Main Camera").GetComponent<BonusGame4Script>().Died();	}
		}
	}

	private IEnumerator CountInterval() {
		// While lit, the laser waits one full interval and then switches off. While dark, the
		// interval is split into quarters, so 1 s gives four 0.25 s steps, each ending with a new
		// cube frame.
		if (GetComponent<Renderer>().enabled) { yield return new WaitForSeconds(LIGHT_UP_INTERVAL); }
		else {
			yield return new WaitForSeconds(LIGHT_UP_INTERVAL / 4);
			cube.GetComponent<Renderer>().material.mainTextureOffset = new Vector2(0f, 0f);
			yield return new WaitForSeconds(LIGHT_UP_INTERVAL / 4);
			cube.GetComponent<Renderer>().material.mainTextureOffset = new Vector2(0.5f, 0f);
			yield return new WaitForSeconds(LIGHT_UP_INTERVAL / 4);
			cube.GetComponent<Renderer>().material.mainTextureOffset = new Vector2(0f, 0.5f);
			yield return new WaitForSeconds(LIGHT_UP_INTERVAL / 4);
			cube.GetComponent<Renderer>().material.mainTextureOffset = new Vector2(0.5f, 0.5f);
			// Restarts the beam scroll from x 0 so it begins at the start when it lights up.
			currentOffset.x = 0f;
		}
		GetComponent<Renderer>().enabled = !GetComponent<Renderer>().enabled;
		// Ties the collider to visibility, so the man is hit only while the beam is drawn.
		GetComponent<Collider2D>().enabled = GetComponent<Renderer>().enabled;
		if (GetComponent<Renderer>().enabled && PDO.SFX_ON) { laserAudio.Play(); } else { laserAudio.Stop(); }
		StateChanged();
	}

	private void StateChanged() {
		// Each phase starts a new coroutine instead of looping inside CountInterval.
		StartCoroutine(CountInterval());
	}

	private void Update() {
		// Moves 0.025 per frame, so a sweep from 0 to 1 takes about 40 frames before it reverses.
		if (goingUp) { currentOffset += new Vector2(0.025f, 0f); } else { currentOffset -= new Vector2(0.025f, 0f); }
		if (currentOffset.x >= 1f) { goingUp = false; } else if (currentOffset.x <= 0f) { goingUp = true; }

		GetComponent<Renderer>().material.mainTextureOffset = currentOffset;

	}
}
