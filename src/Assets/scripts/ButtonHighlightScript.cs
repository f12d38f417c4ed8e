/*
 * Pulses this UI element's square size by easing its width 10% per frame toward 111, then toward
 * 99, flipping direction past 110 or below 100.
 */
using UnityEngine;

public class ButtonHighlightScript : MonoBehaviour {
	RectTransform r;
	bool goUp = true;
	// Use this for initialization
	void Start () {
		r=GetComponent<RectTransform>();
	}
	
	// Update is called once per frame
	void Update () {
		if (goUp) {
			float useX=Mathf.Lerp(r.sizeDelta.x, 111f, 0.1f);
			r.sizeDelta = new Vector2(useX, useX);
			if (useX > 110) {
				goUp = false;
			}
		}else{
			float useX=Mathf.Lerp(r.sizeDelta.x, 99f, 0.1f);
			r.sizeDelta = new Vector2(useX, useX);
			if (useX < 100) {
				goUp = true;
			}
		}
	}
}
