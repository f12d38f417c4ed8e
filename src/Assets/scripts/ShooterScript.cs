/*
 * The bullet is this object itself, moved away from where it starts. CountInterval waits
 * SHOOT_INTERVAL (plus START_DELAY the first time), plays the shot sound and sets the bullet
 * moving. FixedUpdate then slides it left or down. The bullet returns to its start when it touches
 * anything after leaving the "Cube" trigger, or when it gets more than 10 units away. A hit on the
 * man is reported to the game script on the main camera.
 */
using UnityEngine;
using System.Collections;

public class ShooterScript : MonoBehaviour {

	public float SHOOT_INTERVAL = 1f;
	public float BULLET_SPEED = 0.1f;
	public float START_DELAY;
	public bool MODIFY_Y;

	AudioSource shooterAudio;
	public AudioClip ShooterSound;

	private GameDataObject PDO;

	private bool bulletOnItsWay;
	private bool hasExitedCube;

	private Vector3 bulletOrigPos;

	private void Start () {
        if (GameObject.Find("PersistedData") == null) {
            PDO = new GameObject().AddComponent<GameDataObject>();
            PDO.reset();
        }
        else {
			PDO = GameObject.Find("PersistedData").GetComponent<GameDataObject>();
        }

		shooterAudio = gameObject.AddComponent<AudioSource>();
        shooterAudio.volume = 0.4f; shooterAudio.loop = false; shooterAudio.playOnAwake = false;
        shooterAudio.clip = ShooterSound;
        shooterAudio.rolloffMode = AudioRolloffMode.Linear; shooterAudio.maxDistance = 13f; shooterAudio.spatialBlend = 1f;

		// The starting place that every ended shot is put back to.
		bulletOrigPos = transform.localPosition;

		StartCoroutine(CountInterval());
	}

	private void OnTriggerExit2D(Collider2D other) {
		if (other.name == "Cube") { hasExitedCube = true; }
	}

	private void OnTriggerEnter2D(Collider2D other) {
		// Triggers are ignored until the bullet has left the cube it starts inside, so the
		// launcher cannot end its own shot.
		if (!hasExitedCube) { return; }
		if (other.name == "TheMan") {
			Debug.Log("did hit the man");
			if (GameObject.Find("Main Camera").GetComponent<TheGameScript>() != null) { GameObject.Find("Main Camera").GetComponent<TheGameScript>().StopReactingAndReset("bullet"); }
			else if (GameObject.Find("Main Camera").GetComponent<BonusGame4Script>() != null) { GameObject.Find("Main Camera").GetComponent<BonusGame4Script>().Died();	}
			bulletOnItsWay = false;
			transform.localPosition = bulletOrigPos;
			hasExitedCube = false;
		}
		else {
			bulletOnItsWay = false;
			transform.localPosition = bulletOrigPos;
			hasExitedCube = false;
		}
	}

	private IEnumerator CountInterval() {
		yield return new WaitForSeconds(SHOOT_INTERVAL + START_DELAY);
		// Set to zero so the extra delay applies only to the first shot.
		START_DELAY = 0;
		// A bullet still flying when the next shot is due is snapped back and fired again.
		if (bulletOnItsWay) { transform.localPosition = bulletOrigPos; }
		if (PDO.SFX_ON) { shooterAudio.Play(); }
		bulletOnItsWay = true;
		StartCoroutine(CountInterval());
	}

	private void FixedUpdate() {
		if (bulletOnItsWay) {
			// Moves BULLET_SPEED per physics step along negative y when MODIFY_Y is set, otherwise
			// along negative x. At 0.1 per step it passes the 10-unit limit after about 100 steps.
			if (MODIFY_Y) { transform.localPosition -= new Vector3(0f, BULLET_SPEED, 0f); } else { transform.localPosition -= new Vector3(BULLET_SPEED, 0f, 0f); }
			if (Vector3.Distance(transform.localPosition, bulletOrigPos) > 10f) { bulletOnItsWay = false; transform.localPosition = bulletOrigPos; }
		}
	}


}
