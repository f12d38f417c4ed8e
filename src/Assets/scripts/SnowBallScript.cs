/*
 * Plays a hit sound when the ball strikes hard on something whose name contains Ground, Wall or
 * Triangle, as long as sound effects are on in the shared data object.
 */
using UnityEngine;

public class SnowBallScript : MonoBehaviour {

    public AudioClip HitGroundSound;
    AudioSource hitGroundAudio;

	private GameDataObject PDO;

	void Start () {
        if (GameObject.Find("PersistedData") == null) {
            PDO = new GameObject().AddComponent<GameDataObject>();
            PDO.reset();
        }
        else {
			PDO = GameObject.Find("PersistedData").GetComponent<GameDataObject>();
        }

        hitGroundAudio = gameObject.AddComponent<AudioSource>();
        hitGroundAudio.volume = 1f; hitGroundAudio.loop = false; hitGroundAudio.playOnAwake = false;
        hitGroundAudio.clip = HitGroundSound;
    }

	void OnCollisionEnter2D(Collision2D other) {
		// Either axis over 2 is enough, so a hit of (1.5, 2.5) plays the sound but (1.5, 1.5) does
		// not.
		if (Mathf.Abs(other.relativeVelocity.y) > 2f || Mathf.Abs(other.relativeVelocity.x) > 2f) {
			if (other.collider.name.IndexOf("Ground") != -1 || other.collider.name.IndexOf("Wall") != -1 || other.collider.name.IndexOf("Triangle") != -1) {
				if (PDO.SFX_ON) { hitGroundAudio.Play(); }
			}
		}
    }
}
