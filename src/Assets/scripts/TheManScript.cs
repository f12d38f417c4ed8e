/*
 * Drives the player's character from the on-screen buttons. Start gets the persisted data for the
 * sound setting and adds a looping run sound and a one-shot jump sound. Move only sets a
 * direction, which FixedUpdate turns into horizontal velocity each physics step, while Jump and
 * SwitchGravity act at once. Move, Jump and SwitchGravity do nothing while Freeze holds the man,
 * and they report to the level-one Helper when a HelperCanvas exists. The controls rely on the
 * body, sounds and data that Start sets.
 */
using UnityEngine;

public class TheManScript : MonoBehaviour
{
	public float SPEED = 5.0f;
	public float JUMP_SPEED = 8.0f;
	public AudioClip RunSound;
	public AudioClip JumpSound;

	private GameDataObject PDO;
	private Rigidbody2D body;
	private AudioSource runAudio;
	private AudioSource jumpAudio;
	private float direction;
	private bool frozen;

	void Start ()
	{
		if (GameObject.Find("PersistedData") == null)
		{
			// Without a PersistedData object, as when a level starts on its own, a fresh unnamed
			// one with reset data is made, so PDO is set either way.
			PDO = new GameObject().AddComponent<GameDataObject>();
			PDO.reset();
		}
		else
			PDO = GameObject.Find("PersistedData").GetComponent<GameDataObject>();

		body = GetComponent<Rigidbody2D>();

		runAudio = gameObject.AddComponent<AudioSource>();
		runAudio.loop = true;
		runAudio.playOnAwake = false;
		runAudio.clip = RunSound;

		jumpAudio = gameObject.AddComponent<AudioSource>();
		jumpAudio.loop = false;
		jumpAudio.playOnAwake = false;
		jumpAudio.clip = JumpSound;
	}

	// on-screen controls
	public void MoveLeft()
	{
		Move(-1.0f);
	}

	public void MoveRight()
	{
		Move(1.0f);
	}

	public void StopMoving()
	{
		direction = 0.0f;
		body.velocity = new Vector2(0.0f, body.velocity.y);
		runAudio.Stop();
	}

	private void Move(float dir)
	{
		if (frozen)
			return;

		direction = dir;
		// Only the sign of the x scale changes, so the man faces the way he runs and keeps his
		// size: scale x 2 and MoveLeft give -2.
		transform.localScale = new Vector3(dir * Mathf.Abs(transform.localScale.x), transform.localScale.y, transform.localScale.z);

		if (PDO.SFX_ON && !runAudio.isPlaying)
			runAudio.Play();

		if (GameObject.Find("HelperCanvas") != null)
			GameObject.Find("HelperCanvas").GetComponent<Helper>().DidMove();
	}

	public void Jump()
	{
		if (frozen)
			return;

		// jump away from the ground, whichever way gravity pulls
		if (Physics2D.gravity.y < 0.0f)
			body.velocity = new Vector2(body.velocity.x, JUMP_SPEED);
		else
			body.velocity = new Vector2(body.velocity.x, -JUMP_SPEED);

		if (PDO.SFX_ON)
			jumpAudio.Play();

		if (GameObject.Find("HelperCanvas") != null)
			GameObject.Find("HelperCanvas").GetComponent<Helper>().DidJump();
	}

	public void SwitchGravity()
	{
		if (frozen)
			return;

		// Negating turns gravity over in both directions, so (0, -9.81) becomes (0, 9.81) and back
		// again. A camera named Main Camera must exist, and only the first of the three game
		// scripts found on it is told the new direction.
		Physics2D.gravity = -Physics2D.gravity;
		FlipVertical();

		bool negative = Physics2D.gravity.y < 0.0f;
		GameObject cam = GameObject.Find("Main Camera");

		if (cam.GetComponent<TheGameScript>() != null)
			cam.GetComponent<TheGameScript>().negativeGravity = negative;
		else if (cam.GetComponent<BonusGame2Script>() != null)
			cam.GetComponent<BonusGame2Script>().negativeGravity = negative;
		else if (cam.GetComponent<BonusGame4Script>() != null)
			cam.GetComponent<BonusGame4Script>().negativeGravity = negative;

		if (GameObject.Find("HelperCanvas") != null)
			GameObject.Find("HelperCanvas").GetComponent<Helper>().DidSwitchGravity();
	}

	public void StopLoopingSounds()
	{
		runAudio.Stop();
	}

	public void Freeze()
	{
		frozen = true;
		direction = 0.0f;
		body.velocity = new Vector2(0.0f, 0.0f);
		// Kinematic, so physics does not move him while frozen. UnFreeze leaves direction at 0, so
		// he stays still until the next move.
		body.isKinematic = true;
		runAudio.Stop();
	}

	public void UnFreeze()
	{
		frozen = false;
		body.isKinematic = false;
	}

	// colliders off: the man falls through everything
	public void StopReacting()
	{
		foreach (Collider2D coll in GetComponentsInChildren<Collider2D>())
			coll.enabled = false;
	}

	public void continueReacting()
	{
		foreach (Collider2D coll in GetComponentsInChildren<Collider2D>())
			coll.enabled = true;
	}

	public void FlipVertical()
	{
		transform.localScale = new Vector3(transform.localScale.x, -transform.localScale.y, transform.localScale.z);
	}

	// rides a moving ground
	public void ParentMe(Transform ground)
	{
		transform.parent = ground;
	}

	void FixedUpdate()
	{
		// A zero direction leaves the x velocity to physics; StopMoving sets it to zero once.
		if (frozen || direction == 0.0f)
			return;

		body.velocity = new Vector2(direction * SPEED, body.velocity.y);
	}
}
