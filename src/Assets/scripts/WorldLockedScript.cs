/*
 * Makes the child named "WoodsImage" drift on a slow looping path near its starting position.
 * Start finds it among the child transforms, keeping the last match, and Update offsets it from
 * the stored start each frame.
 */
using UnityEngine;
using UnityEngine.UI;
public class WorldLockedScript : MonoBehaviour {
	GameObject woodsImage;
	Vector3 woodsOrigPos;
	float countX=0;
	float countY=0;
	float useX;
	float useY;
	// Use this for initialization
	void Start () {
		Transform[] arrTsfrm;
		arrTsfrm = gameObject.GetComponentsInChildren <Transform>();
		foreach (Transform childTsfrm in arrTsfrm)
		{
			if(childTsfrm.name == "WoodsImage"){
				woodsImage = childTsfrm.gameObject;
			}
		}

		woodsOrigPos = woodsImage.transform.position;
	}
	
	// Update is called once per frame
	void Update () {
		countX += 0.001f;
		countY += 0.005f;
		// The counters grow per frame, not per second: x repeats every 800 frames, y every 4000,
		// and each offset stays within 10 / 4 = 2.5 units.
		useX = Mathf.Sin (Mathf.PI / 2 * countY) * 10;
		useY = Mathf.Sin (Mathf.PI / 2 * countX) * 10;
		woodsImage.transform.position = new Vector3(woodsOrigPos.x + useX / 4, woodsOrigPos.y + useY / 4, woodsOrigPos.z);
	}
}
