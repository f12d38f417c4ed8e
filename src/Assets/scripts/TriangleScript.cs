/*
 * Loops a sliding sound while the body moves right faster than 2 with little vertical speed, and
 * stops it once the x velocity drops below 0.5.
 */
using UnityEngine;

public class TriangleScript : MonoBehaviour {

	AudioSource triangleAudio;
	public AudioClip SlidingSound;

	Rigidbody2D body;

	void Start () {
		triangleAudio = gameObject.AddComponent<AudioSource>();
        triangleAudio.loop = true; triangleAudio.volume = 1f; triangleAudio.playOnAwake = false;
        triangleAudio.clip = SlidingSound;

		body = GetComponent<Rigidbody2D>();
	}

	void Update () {
		if (body.velocity.x > 2f) { if (Mathf.Abs(body.velocity.y) < 0.9f && !triangleAudio.isPlaying) { Debug.Log(body.velocity.y); triangleAudio.Play(); } }
		// Between 0.5 and 2 the sound keeps whatever state it had, so it does not flicker around a
		// single threshold.
		if (body.velocity.x < 0.5f && triangleAudio.isPlaying) { triangleAudio.Stop(); }
	}
}
