/*
 * A persistent menu backdrop that keeps the Background object across scene loads, starts the game
 * scene, and drives two background layers plus music for the current world. While moving, Update
 * sways the layers along slow sine curves. When stopped, it pins them to their starting x and y at
 * a depth tied to the main camera, placed farther back during the bonus game. SetWorld chooses
 * which pair of layer objects is active and moved. The pause and resume methods switch this
 * object's AudioListener and the current world's music together.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuBackgroundScript : MonoBehaviour {

	private AudioSource bgMusicWorld1;
	private AudioSource bgMusicWorld2;
	private AudioListener audioListener;
	private GameObject bgLayer1;
	private GameObject bgLayer2;
	private GameObject world1L1;
	private GameObject world1L2;
	private GameObject world2L1;
	private GameObject world2L2;
	private GameObject world3L1;
	private GameObject world3L2;
	private Vector3 origL1Pos;
	private Vector3 origL2Pos;
	private float countX;
	private float countY;
	private float useX;
	private float useY;
	private bool isMoving = true;
	private int currentWorld = 1;
	private float bgLayer1OrigZ;
	public bool CanRecord;
	public bool isInBonusGame;

	// Use this for initialization
	void Start () {
		// GameObject.Find skips inactive objects, so all six layer objects must start active;
		// worlds 2 and 3 are hidden only after they are found.
		DontDestroyOnLoad (GameObject.Find ("Background"));
		world1L1 = GameObject.Find ("world1_layer1");
		world1L2 = GameObject.Find ("world1_layer2");
		world2L1 = GameObject.Find ("world2_layer1");
		world2L2 = GameObject.Find ("world2_layer2");
		world3L1 = GameObject.Find ("world3_layer1");
		world3L2 = GameObject.Find ("world3_layer2");

		bgLayer1 = world1L1;
		bgLayer2 = world1L2;

		// The start positions come from world 1's layers and are reused for whichever pair
		// SetWorld picks later.
		origL1Pos = bgLayer1.transform.position;
		origL2Pos = bgLayer2.transform.position;

		bgLayer1OrigZ = bgLayer1.transform.position.z;
		world2L1.SetActive (false);
		world2L2.SetActive (false);
		world3L1.SetActive (false);
		world3L2.SetActive (false);

		bgMusicWorld1 = GameObject.Find ("BackgroundMusicWorld1").GetComponent<AudioSource> ();
		bgMusicWorld2 = GameObject.Find ("BackgroundMusicWorld2").GetComponent<AudioSource> ();

		bgMusicWorld1.Pause ();
		bgMusicWorld2.Pause ();

		// This keeps the music at its own volume whatever AudioListener.volume is set to.
		bgMusicWorld1.ignoreListenerVolume = true;
		bgMusicWorld2.ignoreListenerVolume = true;

		// The level load takes effect after this frame, so the lines below still run.
		Application.LoadLevel ("thegame");

		audioListener = GetComponent<AudioListener>();

		// CanRecord becomes true only when the event reports success, and nothing here clears it.
		Everyplay.ReadyForRecording += OnReadyForRecording;

	}

	public void OnReadyForRecording( bool ok )
	{
		if (ok) {
			Debug.Log("device can be used on recording");
			CanRecord = true;
		} else {
			Debug.Log("cannot record on the device");
		}
	}

	public void SetWorld(int worldNum) {

		// All six layers are hidden first so that one pair at most is active. A number other than
		// 1 to 3 leaves all six hidden, keeps the previous bgLayer references, and still stores
		// the number in currentWorld.
		world1L1.SetActive (false);
		world1L2.SetActive (false);
		world2L1.SetActive (false);
		world2L2.SetActive (false);
		world3L1.SetActive (false);
		world3L2.SetActive (false);

		currentWorld = worldNum;
		if (worldNum == 1) {
			world1L1.SetActive (true);
			world1L2.SetActive (true);
			bgLayer1 = world1L1;
			bgLayer2 = world1L2;
		} else if (worldNum == 2) {
			world2L1.SetActive (true);
			world2L2.SetActive (true);
			bgLayer1 = world2L1;
			bgLayer2 = world2L2;
		} else if (worldNum == 3) {
			world3L1.SetActive (true);
			world3L2.SetActive (true);
			bgLayer1 = world3L1;
			bgLayer2 = world3L2;
		}
	}

	public void PauseBackgrdoundMusic() {
		audioListener.enabled = true;
		if (currentWorld == 1) {
			bgMusicWorld1.Pause ();
		} else if (currentWorld == 2) {
			bgMusicWorld2.Pause ();
		} else if (currentWorld == 3) {
			bgMusicWorld1.Pause ();
		}
	}

	public void ResumeBackgrdoundMusic() {
		audioListener.enabled = false;
		if (currentWorld == 1) {
			bgMusicWorld1.UnPause ();
		} else if (currentWorld == 2) {
			bgMusicWorld2.UnPause ();
		} else if (currentWorld == 3) {
			bgMusicWorld1.UnPause ();
		}
	}

	public void StartMovement() {
		isMoving = true;
		isInBonusGame = false;
		PauseBackgrdoundMusic ();
	}

	public void StopMovement() {
		isMoving = false;
		audioListener.enabled = false;
		bgMusicWorld1.volume = 0.3f;
		bgMusicWorld2.volume = 0.3f;
		// Update then overrides z on every frame while stopped.
		bgLayer1.transform.position = origL1Pos;
		bgLayer2.transform.position = origL2Pos;
	}

	public void InBonusGame() {
		isInBonusGame = true;
	}

	void Update () {

		// When stopped, depth is the camera's z plus an offset, but never below 4. For example,
		// with the camera at z -10, layer 1 goes to max(0, 4) = 4 and layer 2 to max(20, 4) = 20.
		if (!isMoving && !isInBonusGame) {
			bgLayer1.transform.position = new Vector3 (origL1Pos.x, origL1Pos.y, Mathf.Max(Camera.main.transform.position.z+10, 4));
			bgLayer2.transform.position = new Vector3 (origL2Pos.x, origL2Pos.y, Mathf.Max(Camera.main.transform.position.z+30, 4));
			return;
		} else if (!isMoving && isInBonusGame) {
			bgLayer1.transform.position = new Vector3 (origL1Pos.x, origL1Pos.y, Mathf.Max(Camera.main.transform.position.z+50, 4));
			bgLayer2.transform.position = new Vector3 (origL2Pos.x, origL2Pos.y, Mathf.Max(Camera.main.transform.position.z+60, 4));
			return;
		}

		// The counters grow per frame rather than per second, so sway speed depends on frame rate.
		// Both sine arguments start at 5π/2, so useX and useY begin at 1 and then drift at
		// different rates.
		countX = countX + 0.001f;
		countY = countY + 0.0005f;
		useY = Mathf.Sin ((Mathf.PI / 2 - countX) * 5);
		useX = Mathf.Sin ((Mathf.PI / 2 - countY) * 5);
		// Layer 1 copies layer 2's x from the previous frame. Its y swings by ±1.5 and its z by ±2
		// around its original depth.
		bgLayer1.transform.position = new Vector3 (bgLayer2.transform.position.x, useY*1.5f, bgLayer1OrigZ+useX*2);
		bgLayer2.transform.position = new Vector3 (-useX, -useY, origL2Pos.z);
	}
}
