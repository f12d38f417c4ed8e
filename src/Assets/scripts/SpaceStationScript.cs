/*
 * Spins the object about its Y axis by 0.1 degrees per frame with a fixed 20-degree Z tilt.
 */
using UnityEngine;

public class SpaceStationScript : MonoBehaviour {

	private Transform trans;
	private float rot;
	
	void Start () 
	{
		trans = GetComponent<Transform>();
	}
	
	void Update () 
	{
		if (rot>=360f)
		{
			rot-=360f;
		}
	
		rot+=0.1f;
		trans.localEulerAngles = new Vector3(0,rot,20f);
	}
}
