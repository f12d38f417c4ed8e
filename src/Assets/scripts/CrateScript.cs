/*
 * Sets up a crate's look and impact sound. Levels above 16 use a different texture region, turn
 * the crate 180 degrees and move it to z 0.2. A 3D audio source plays when the crate hits ground
 * hard.
 */
using UnityEngine;

public class CrateScript : MonoBehaviour {
	private GameDataObject PDO;
	public AudioClip HitGroundSound;
	private AudioSource crateAudio;
	// Use this for initialization
	void Start () {
		if (GameObject.Find ("PersistedData") == null) {
			PDO = new GameObject().AddComponent<GameDataObject>();
			PDO.reset ();
		} else {
			PDO = GameObject.Find("PersistedData").GetComponent<GameDataObject>();
		}
		// For example, level 17 gets texture offset (0.5, 0.5), and level 16 keeps (0.5, 0).
		if (PDO.LAST_SELECTED_LEVEL > 16) {
			foreach (Renderer rend in this.gameObject.GetComponentsInChildren<Renderer>()) {
				rend.material.mainTextureOffset = new Vector2 (0.5f, 0.5f);
			}
			this.gameObject.transform.localEulerAngles = new Vector3 (0f, 180f, 0f);
			Vector3 vec = this.gameObject.transform.localPosition;
			vec.z = 0.2f;
			this.gameObject.transform.localPosition = vec;
		} else {
			foreach (Renderer rend in this.gameObject.GetComponentsInChildren<Renderer>()) {
				rend.material.mainTextureOffset = new Vector2 (0.5f, 0f);
			}
		}
		crateAudio = this.gameObject.AddComponent <AudioSource> ();
		crateAudio.loop = false;
		crateAudio.volume = 0.5f;
		crateAudio.playOnAwake = false;
		crateAudio.rolloffMode = AudioRolloffMode.Linear;
		// With linear rolloff the sound fades to silence at 13 units from the crate.
		crateAudio.maxDistance = 13;
		crateAudio.spatialBlend = 1;
		crateAudio.clip = HitGroundSound;
	}

	void OnCollisionEnter2D (Collision2D other)
	{
		// Only vertical impacts faster than 5 units per second against a collider whose name
		// contains Ground make a sound, so sliding or light bumps stay silent.
		if(Mathf.Abs(other.relativeVelocity.y)>5 && other.collider.name.IndexOf("Ground") != -1 && PDO.SFX_ON) {
			crateAudio.Play ();
		}
	}
}
