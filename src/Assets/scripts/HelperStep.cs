/*
 * A trigger zone that shows its configured tutorial step when TheMan enters and hides it when
 * TheMan leaves.
 */
using UnityEngine;

public class HelperStep : MonoBehaviour {

	public int STEP;

	void OnTriggerEnter2D(Collider2D coll) {
		if (coll.name == "TheMan") {
			GameObject.Find ("HelperCanvas").GetComponent<Helper> ().ShowStep (STEP);
		} 
	}

	void OnTriggerExit2D(Collider2D coll) {
		if (coll.name == "TheMan") {
			GameObject.Find ("HelperCanvas").GetComponent<Helper> ().HideStep (STEP);
		} 
	}
}
