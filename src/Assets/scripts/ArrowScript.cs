/*
 * Bobs a UI element up and down forever. Each frame it eases the local y 10% of the way toward a
 * point 20 units below its start, and it turns back once within 0.5 units.
 */
using UnityEngine;

public class ArrowScript : MonoBehaviour {
	RectTransform r;
	bool goUp = false;
	float origY;
	float targetY;
	float t;
	Vector3 origPos;
	// Use this for initialization
	void Start () {
		r=GetComponent<RectTransform>();
		origPos = r.localPosition;
		origY = origPos.y;
		targetY = origY - 20;
		t = origY;
	}
	
	// Update is called once per frame
	void Update () {
		if (!goUp) {
			t = Mathf.Lerp (t, targetY, 0.1f);
			origPos.y = t;
			r.localPosition = origPos;
			if (t < targetY+0.5f) {
				goUp = true;
			}
		} else {
			t = Mathf.Lerp (t, origY, 0.1f);
			origPos.y = t;
			r.localPosition = origPos;
			if (t > origY-0.5f) {
				goUp = false;
			}
		}
	}
}
