/*
 * Moves a platform sideways by SPEED each physics step. When its trigger meets a collider whose
 * name contains Ground, it reverses direction and stops for STAY_TIME seconds. While the player or
 * a crate is inside the trigger, that object is made a child of the platform so it rides along,
 * and it is released on exit. At Unity's default 0.02 second step, the default speed of 0.1 covers
 * 5 units per second.
 */
using UnityEngine;
using System.Collections;

public class MovingGroundScript : MonoBehaviour
{
	public float SPEED = 0.1f;
	public float STAY_TIME = 0.5f;
	private Vector3 origPos;
	private float direction = 1;
	private Transform trans;
	private bool stay = false;
	void Start ()
	{
		trans = this.gameObject.GetComponent<Transform> ();
	}

	void OnTriggerEnter2D (Collider2D coll)
	{
		if (coll.name.IndexOf ("Ground") != -1) {
			direction = -direction;
			stay = true;
			StartCoroutine (ContinueMovement ());
		}
		if (coll.name == "TheMan") {
			// The player goes through TheManScript.ParentMe, while crates are reparented directly.
			coll.gameObject.GetComponent<TheManScript> ().ParentMe (this.gameObject.transform);
		}
		if (coll.name.IndexOf ("Crate") != -1) {
			coll.gameObject.GetComponent<Transform> ().parent = this.gameObject.transform;
		}

	}

	void OnTriggerExit2D (Collider2D coll)
	{
		if (coll.name == "TheMan" || coll.name.IndexOf ("Crate") != -1) {
			coll.gameObject.GetComponent<Transform> ().parent = null;
		}
	}

	IEnumerator ContinueMovement ()
	{
		yield return new WaitForSeconds (STAY_TIME);
		stay = false;
	}

	void FixedUpdate ()
	{
		if (stay) {
			return;
		}
		trans.position += new Vector3 (SPEED * direction, 0f, 0f);

	}

	void Update()
	{
	}
}
