/*
 * Runs an endless side-scrolling bonus run. Each frame the ground object shifts left, and each
 * time it has moved another spaceBetween units, CreateNewParts attaches a new border segment as a
 * child of the ground so the segment scrolls with it. A segment may carry spikes or lasers, or a
 * floating brick. Speed rises slowly in FixedUpdate and drops with each mineral. Update ends the
 * run when the player falls or drifts off the left side, and eases the camera toward a pose picked
 * by negativeGravity. Died freezes time, banks minerals as coins and shows results; RetryLevel or
 * ShowGameboard restore time and load another scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BonusGame4Script : MonoBehaviour
{
	private GameDataObject PDO;

	private GameObject Ground;
	private GameObject Borders;
	private GameObject BordersWithSpikes1;
	private GameObject BordersWithSpikes2;
	private GameObject BordersWithLaser1;
	private GameObject BordersWithLaser2;
	private GameObject Results;
	private GameObject TheMan;
	private GameObject TheBrick;
	private GameObject TheCoinBrick;
	private GameObject TheSpikeBrick;
	private GameObject GameButtons;

	private Text ResultText;
	private Text HeightText;
	private Text MineralsText;

	private Vector3 theManOrigPos;
	private Vector3 groundOrigPos;
	private Vector3 bordersOrigPos;
	private Vector3 lastBrickPosition;

	/// <summary>
	/// Every spawned segment and brick, oldest first, so CreateNewParts can destroy the oldest once
	/// more than 15 are alive.
	/// </summary>
	private List<GameObject> addedBricks = new List<GameObject>();

	/// <summary>
	/// Ground x at the last spawn; Update spawns again once the ground has moved spaceBetween units
	/// past it.
	/// </summary>
	private float lastAdd;

	public bool negativeGravity = true;
	private Vector3 camPosOnNegativeG = new Vector3(0f, 2f, -20f);
	private Vector3 camEulersOnNegativeG = new Vector3(7f, 0f, 0f);
	private Vector3 camPosOnPositiveG = new Vector3(0f, -2f, -20f);
	private Vector3 camEulersOnPositiveG = new Vector3(-7f, 0f, 0f);
	

	private int minerals;

	/// <summary>
	/// Set by Died; makes Update and FixedUpdate return at once, so scrolling, speed-up and death
	/// checks halt.
	/// </summary>
	private bool stopped;
	private bool addedSpecialBorders;

	/// <summary>
	/// Range of the random local y given to each floating brick.
	/// </summary>
	private float minY = -7.8f;
	private float maxY = -4.8f;

	/// <summary>
	/// Units the ground moves left per Update call; grows by 0.00001 each fixed step and shrinks by
	/// 0.0008 per mineral.
	/// </summary>
	private float minusSpeed = 0.04f;
	/// <summary>
	/// Gap between consecutive border segments, and also the scroll distance that triggers the next
	/// spawn.
	/// </summary>
	private float spaceBetween = 3f;

	private Transform camTrans;

	void Start ()
	{
		// Find PersistedData instance
		if(GameObject.Find("PersistedData") == null) {
			// Without a PersistedData object a reset GameDataObject is used, so the scene also
			// runs when opened directly.
			PDO = new GameObject().AddComponent<GameDataObject>();
			PDO.reset();
		} else {
			PDO = GameObject.Find("PersistedData").GetComponent<GameDataObject>();
		}

		if(GameObject.Find("Background") != null) {
			GameObject.Find("Background").GetComponent<MenuBackgroundScript>().InBonusGame();
			GameObject.Find("Background").GetComponent<MenuBackgroundScript>().SetWorld(2);
			GameObject.Find("Background").GetComponent<SoundManagerScript>().StopMenuMusic();
			GameObject.Find("Background").GetComponent<MenuBackgroundScript>().StopMovement();
			if(PDO.MUSIC_ON) {
				GameObject.Find("Background").GetComponent<MenuBackgroundScript>().ResumeBackgrdoundMusic();
			}
		}

		camTrans = GameObject.Find("Main Camera").GetComponent<Camera>().transform;

		Ground = GameObject.Find("Ground");
		Borders = GameObject.Find("MultiplyBorders");
		BordersWithSpikes1 = GameObject.Find("MultiplyBordersWithSpikes1");
		BordersWithSpikes2 = GameObject.Find("MultiplyBordersWithSpikes2");
		BordersWithLaser1 = GameObject.Find("MultiplyBordersWithLaser1");
		BordersWithLaser2 = GameObject.Find("MultiplyBordersWithLaser2");
		TheMan = GameObject.Find("TheMan");
		TheBrick = GameObject.Find("MultiplyBrick");
		TheSpikeBrick = GameObject.Find("MultiplySpikeBrick");
		TheCoinBrick = GameObject.Find("MultiplyCoinBrick");

		Results = GameObject.Find("Results");

		ResultText = GameObject.Find("ResultText").GetComponent<Text>();
		GameButtons = GameObject.Find("GameButtons");
		HeightText = GameObject.Find("HeightText").GetComponent<Text>();
		MineralsText = GameObject.Find("MineralsText").GetComponent<Text>();
		
		// The results panel stays hidden until Died shows it.
		Results.SetActive(false);

		theManOrigPos = TheMan.transform.position;
		groundOrigPos = Ground.transform.position;
		// Local position inside the ground, advanced by spaceBetween for each new segment so
		// segments line up end to end.
		bordersOrigPos = Borders.transform.localPosition;
		lastBrickPosition = TheBrick.transform.localPosition;

		lastAdd = groundOrigPos.y;
	}

	public void Died() {
		PDO.SendEndData();

		HeightText.text = string.Empty;
		MineralsText.text = string.Empty;

		// Set first so Update no longer moves the ground or repeats the death checks.
		stopped = true;
		
		TheMan.GetComponent<TheManScript>().StopLoopingSounds();

		GameButtons.SetActive(false);
		
		// Minerals are added to the saved coin total and saved before time is frozen.
		PDO.ITEMS_DATA.SetField("totalcoins", (int)PDO.ITEMS_DATA["totalcoins"].n + minerals);
		PDO.SaveData();
		// Pausing time stops physics; RetryLevel and ShowGameboard set it back to 1 before
		// loading, otherwise the next scene would start frozen.
		Time.timeScale = 0f;
		
		float highscore = PlayerPrefs.GetFloat("bonusgame4highscore", 0);
		// Distance is how far the ground has scrolled left, e.g. from x 0 to -123.456 gives 123.46
		// m with F2.
		float meters = groundOrigPos.x - Ground.transform.position.x;
		Results.SetActive(true);
		if(meters > highscore) {
			ResultText.text = "Bonus game over\n\nDistance: " + meters.ToString("F2") + " m\nMinerals: " + minerals + "\nOld highscore was\n" + highscore + " m\nYou set a new highscore!";
			// Stored rounded to two decimals, the same value shown in the text.
			PlayerPrefs.SetFloat("bonusgame4highscore", float.Parse(meters.ToString("F2")));
			PlayerPrefs.Save();
		} else {
			ResultText.text = "Bonus game over\n\nDistance: " + meters.ToString("F2") + " m\nMinerals: " + minerals + "\nHighscore is\n" + highscore + " m";
		}
	}

	public void FoundMineral() {
		// Each mineral slows the scroll by 0.0008, cancelling 80 FixedUpdate steps of speed-up.
		minusSpeed -= 0.0008f;
		minerals += 1;
		MineralsText.text = "Minerals " + minerals;
	}

	public void RetryLevel() {
		Time.timeScale = 1f;
		Application.LoadLevel("bonusgame4");
	}

	public void ShowGameboard() {
		GameObject.Find("Background").GetComponent<MenuBackgroundScript>().StartMovement();
		if(PDO.MUSIC_ON) {
			GameObject.Find("Background").GetComponent<SoundManagerScript>().PlayMenuMusic();
		}
		
		Time.timeScale = 1f;
		Application.LoadLevel("bonusmenu");
	}

	void CreateNewParts() {

		// Trimming runs before adding, so up to 15 old objects survive alongside the one or two
		// added below.
		while(addedBricks.Count > 15) {
			Destroy(addedBricks[0]);
			addedBricks.RemoveAt(0);
		}
		GameObject newParts;

		float randomSpecial = UnityEngine.Random.Range(0f, 1f);

		// A special segment forces the next call into the plain branch, so two spike or laser
		// segments never follow each other.
		if(addedSpecialBorders) {
			addedSpecialBorders = false;
			randomSpecial = 0f;
		}
		// About 12% of draws give a laser segment, about 23% (0.65 to 0.88) a spike segment, the
		// rest a plain one.
		if(randomSpecial > 0.88f) {
			if(UnityEngine.Random.Range(0f, 1f) > 0.5f) {
				newParts = Instantiate(BordersWithLaser1);
			} else {
				newParts = Instantiate(BordersWithLaser2);
			}

			// Parenting to the ground makes the segment scroll with it; its position is then set
			// in ground-local space.
			newParts.transform.parent = Ground.transform;

			bordersOrigPos.x += spaceBetween;
			newParts.transform.localPosition = bordersOrigPos;
			addedSpecialBorders = true;

			addedBricks.Add(newParts);
		} else if(randomSpecial > 0.65f) {
			if(UnityEngine.Random.Range(0f, 1f) > 0.5f) {
				newParts = Instantiate(BordersWithSpikes1);
			} else {
				newParts = Instantiate(BordersWithSpikes2);
			}

			newParts.transform.parent = Ground.transform;

			bordersOrigPos.x += spaceBetween;
			newParts.transform.localPosition = bordersOrigPos;
			addedSpecialBorders = true;

			addedBricks.Add(newParts);
		} else {
			newParts = Instantiate(Borders);

			newParts.transform.parent = Ground.transform;

			bordersOrigPos.x += spaceBetween;
			newParts.transform.localPosition = bordersOrigPos;

			addedBricks.Add(newParts);

			// 60% of plain segments get no brick.
			if(UnityEngine.Random.Range(0f, 1f) < 0.6f) {
				return;
			}

			// The segment's Bottom children are removed whenever a brick is added to it.
			foreach(Transform trans in newParts.GetComponentsInChildren<Transform>()) {
				
				if(trans.name == "Bottom") {
					Destroy(trans.gameObject);
				}
			}

			Vector3 newPos = new Vector3(0f, 0f, 0f);

			Debug.Log("bordersOrigPos.x " + bordersOrigPos.x);
			// The brick sits 8 units past the new segment's local x, at a random height between
			// minY and maxY, keeping the previous brick's z.
			newPos.x = bordersOrigPos.x + 8;
			newPos.y = UnityEngine.Random.Range(minY, maxY);
			newPos.z = lastBrickPosition.z;

			lastBrickPosition = newPos;

			GameObject newBlock;
			// 20% spike brick; otherwise an even split, so about 40% coin and 40% plain bricks
			// overall.
			if(UnityEngine.Random.Range(0f, 1f) > 0.8f) {
				newBlock = Instantiate(TheSpikeBrick);
			} else if(UnityEngine.Random.Range(0f, 1f) > 0.5f) {
				newBlock = Instantiate(TheCoinBrick);
			} else {
				newBlock = Instantiate(TheBrick);
			}

			newBlock.transform.parent = Ground.transform;

			newBlock.transform.localPosition = newPos;

			addedBricks.Add(newBlock);
		}
	}

	void FixedUpdate() {
		if(stopped) {
			return;
		}

		// Speed-up is applied per physics step, while Update applies the current speed once per
		// rendered frame.
		minusSpeed += 0.00001f;
	}

	void Update ()
	{
		if(stopped) {
			return;
		}

		HeightText.text = "Distance " + (groundOrigPos.x - Ground.transform.position.x).ToString("F2") + "m";

		Vector3 ground = Ground.transform.position;

		ground.x -= minusSpeed;

		// Example: with lastAdd 0 and spaceBetween 3, spawning happens on the first frame ground.x
		// drops below -3, and that x becomes the new lastAdd.
		if(ground.x < (lastAdd - spaceBetween)) {
			CreateNewParts();
			lastAdd = ground.x;
		}
		
		Ground.transform.position = ground;
		
		// Falling below local y -11 or being carried past world x -8 ends the run.
		if(TheMan.transform.localPosition.y < -11f) {
			Died();
		}

		if(TheMan.transform.position.x < -8f) {
			Died();
		}

		// Past x 7 the player is pushed back 0.1 per frame, holding them near that edge.
		if(TheMan.transform.position.x > 7f) {
			TheMan.transform.position -= new Vector3(0.1f, 0f, 0f);
		}

		// Eases the camera toward the pose for the current gravity: raised 2 and tilted down 7
		// degrees, or lowered 2 and tilted up 7. LerpAngle takes the short way around, since
		// localEulerAngles reports -7 as 353.
		if(negativeGravity) {
			camTrans.position = Vector3.Lerp(camTrans.position, camPosOnNegativeG, Time.deltaTime * 12f);

			float angle = camTrans.localEulerAngles.x;
			angle = Mathf.LerpAngle(angle, camEulersOnNegativeG.x, Time.deltaTime * 12f);
			camTrans.localEulerAngles = new Vector3(angle, 0f, 0f);
		} else {
			camTrans.position = Vector3.Lerp(camTrans.position, camPosOnPositiveG, Time.deltaTime * 12f);

			float angle = camTrans.localEulerAngles.x;
			angle = Mathf.LerpAngle(angle, camEulersOnPositiveG.x, Time.deltaTime * 12f);
			camTrans.localEulerAngles = new Vector3(angle, 0f, 0f);
		}
	}
}
