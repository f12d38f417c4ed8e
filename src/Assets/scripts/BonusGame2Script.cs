/*
 * Runs a side-scrolling bonus round: each frame the Ground object, with every spawned part
 * parented to it, slides left while TheMan stays near the camera, so the run's distance is how far
 * Ground has moved from its starting x. Start caches scene objects and starting positions. Update
 * moves Ground and calls CreateNewParts each time Ground has travelled spaceBetween, appending a
 * border segment and sometimes a brick 3 units further along. FixedUpdate slowly raises the scroll
 * speed, and FoundMineral lowers it. Died freezes time, banks the minerals and shows the result,
 * and RetryLevel and ShowGameboard restore time before loading another scene.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class BonusGame2Script : MonoBehaviour {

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

	private List<GameObject> addedBricks = new List<GameObject> ();
	/// <summary>
	/// Ground x at which parts were last spawned; Update spawns again once Ground has moved more
	/// than spaceBetween to the left of it.
	/// </summary>
	private float lastAdd; 
	private int minerals;
	private bool stopped = false;
	public bool negativeGravity = true;
	/// <summary>
	/// Set after a spike or laser segment so the next call to CreateNewParts is forced to place a
	/// plain segment, which means two special segments never follow each other.
	/// </summary>
	private bool addedSpecialBorders = false;

	private Transform camTrans;
	/// <summary>
	/// Camera targets for the two gravity modes; negativeGravity is public, and Update eases the
	/// camera toward whichever pair it selects.
	/// </summary>
	private Vector3 camPosOnNegativeG = new Vector3 (0, 2, -20);
	private Vector3 camEulersOnNegativeG = new Vector3 (7, 0, 0);
	private Vector3 camPosOnPositiveG = new Vector3 (0, -2, -20);
	private Vector3 camEulersOnPositiveG = new Vector3 (-7, 0, 0);

	/// <summary>
	/// Range of local y values for spawned bricks.
	/// </summary>
	private float minY = -7.8f;
	private float maxY = -4.8f;

	/// <summary>
	/// Distance Ground moves left on each Update call, so the scroll speed depends on the frame
	/// rate.
	/// </summary>
	private float minusSpeed = 0.04f;
	/// <summary>
	/// Used both as the x gap between segments and as the scroll distance that triggers the next
	/// spawn, so new segments arrive at the same pace they scroll in.
	/// </summary>
	private float spaceBetween = 3f;

	void Start () {
		// Without a persisted data object, for example when this scene is started directly, a
		// fresh one is created and reset so the coin and music settings still work.
		if (GameObject.Find("PersistedData") == null){
			PDO = (new GameObject()).AddComponent<GameDataObject>();
			PDO.reset();
		}else{
			PDO = GameObject.Find("PersistedData").GetComponent<GameDataObject>();
		}

		if (GameObject.Find("Background") != null){
			GameObject.Find("Background").GetComponent<MenuBackgroundScript>().InBonusGame();
			GameObject.Find("Background").GetComponent<MenuBackgroundScript>().SetWorld(1);
			GameObject.Find("Background").GetComponent<SoundManagerScript>().StopMenuMusic();
			GameObject.Find("Background").GetComponent<MenuBackgroundScript>().StopMovement();

			if(PDO.MUSIC_ON){
				GameObject.Find("Background").GetComponent<MenuBackgroundScript>().ResumeBackgrdoundMusic();
			}
		}

		this.camTrans = GameObject.Find ("Main Camera").GetComponent<Camera> ().transform;

		this.Ground = GameObject.Find ("Ground");
		this.Borders = GameObject.Find ("MultiplyBorders"); 
		this.BordersWithSpikes1 = GameObject.Find ("MultiplyBordersWithSpikes1"); 
		this.BordersWithSpikes2 = GameObject.Find ("MultiplyBordersWithSpikes2"); 
		this.BordersWithLaser1 = GameObject.Find ("MultiplyBordersWithLaser1"); 
		this.BordersWithLaser2 = GameObject.Find ("MultiplyBordersWithLaser2"); 
		this.TheMan = GameObject.Find ("TheMan");
		this.TheBrick = GameObject.Find ("MultiplyBrick");
		this.TheSpikeBrick = GameObject.Find ("MultiplySpikeBrick");
		this.TheCoinBrick = GameObject.Find ("MultiplyCoinBrick");
		this.Results = GameObject.Find ("Results");
		this.ResultText = GameObject.Find ("ResultText").GetComponent<Text>();
		this.GameButtons = GameObject.Find ("GameButtons");
		this.HeightText = GameObject.Find ("HeightText").GetComponent<Text> ();
		this.MineralsText = GameObject.Find ("MineralsText").GetComponent<Text> ();
		this.Results.SetActive (false);

		this.theManOrigPos = this.TheMan.transform.position;
		this.groundOrigPos = this.Ground.transform.position;
		this.bordersOrigPos = this.Borders.transform.localPosition;
		this.lastBrickPosition = TheBrick.transform.localPosition;

		this.lastAdd = this.groundOrigPos.y;
	}

	/// <summary>
	/// Ends the run. Update only calls it once TheMan has fallen or been pushed off screen, and
	/// stopped makes every later Update return at once.
	/// </summary>
	public void Died(){
		this.PDO.SendEndData ();
		HeightText.text = string.Empty;
		this.MineralsText.text = string.Empty;
		this.stopped = true;
		this.TheMan.GetComponent<TheManScript> ().StopLoopingSounds ();

		this.GameButtons.SetActive (false);
		// The minerals from this run are added to the stored coin total and saved before the
		// results are shown.
		this.PDO.ITEMS_DATA.SetField("totalcoins", (int)this.PDO.ITEMS_DATA["totalcoins"].n+this.minerals);
		this.PDO.SaveData ();

		// A time scale of zero stops FixedUpdate and physics, which freezes the scene behind the
		// results panel.
		Time.timeScale = 0.0f;

		float prevHigh = PlayerPrefs.GetFloat ("bonusgame2highscore", 0.0f);
		// Ground only moves left, so this is positive: Ground starting at x 0 and now at -42.5
		// gives a distance of 42.50 m.
		float distance = this.groundOrigPos.x - this.Ground.transform.position.x;
		this.Results.SetActive (true);
		if (distance > prevHigh) {
			this.ResultText.text = "Bonus game over\n\nDistance: "+distance.ToString ("F2")+" m"+"\nMinerals: "+this.minerals + "\nOld highscore was\n"+prevHigh+" m"+"\nYou set a new highscore!";
			// The score is stored rounded to two decimals, matching the value shown on screen.
			PlayerPrefs.SetFloat ("bonusgame2highscore", float.Parse (distance.ToString ("F2")));
			PlayerPrefs.Save ();
		} else {
			this.ResultText.text = "Bonus game over\n\nDistance: "+distance.ToString ("F2")+" m" + "\nMinerals: "+this.minerals + "\nHighscore is\n"+prevHigh+" m";

		}
	}

	public void FoundMineral(){
		// Each mineral cuts the speed by 0.002, which cancels 200 of FixedUpdate's increases of
		// 0.00001.
		this.minusSpeed-=0.002f;
		this.minerals++;
		this.MineralsText.text = "Minerals " + this.minerals;
	}

	public void	RetryLevel(){
		// The time scale carries over between scene loads, so it is reset from the zero set in
		// Died before reloading.
		Time.timeScale = 1.0f;
		Application.LoadLevel("bonusgame2");
	}

	public void ShowGameboard(){
		GameObject.Find ("Background").GetComponent<MenuBackgroundScript> ().StartMovement ();

		if(PDO.MUSIC_ON){
			GameObject.Find("Background").GetComponent<SoundManagerScript>().PlayMenuMusic();
		}
		Time.timeScale = 1.0f;
		Application.LoadLevel("bonusmenu");
	}

	private void CreateNewParts(){
		// Drops the oldest parts until at most 15 remain before adding new ones, so only the most
		// recent segments and bricks, which are further along, stay alive.
		while (this.addedBricks.Count > 15) {
			Destroy(this.addedBricks[0]);
			this.addedBricks.RemoveAt(0);
		}
		GameObject newBorders;
		float randomSpecial = Random.Range (0f, 1f);
		if(this.addedSpecialBorders){
			this.addedSpecialBorders = false;
			randomSpecial = 0;
		}

		// About 8% of rolls give a spike segment and about 7% give a laser segment, each picking
		// one of two variants at even odds. No brick is added after a special segment.
		if(randomSpecial > 0.92f){
			if(Random.Range (0f, 1f) > 0.5f){
				newBorders = Instantiate (this.BordersWithSpikes1);
			}else{
				newBorders = Instantiate (this.BordersWithSpikes2);
			}
			newBorders.transform.parent = this.Ground.transform;
			this.bordersOrigPos.x += this.spaceBetween;
			newBorders.transform.localPosition = this.bordersOrigPos;
			this.addedSpecialBorders = true;
			this.addedBricks.Add(newBorders);
			return;
		}else if(randomSpecial > 0.85f){
			if(Random.Range (0f, 1f) > 0.5f){
				newBorders = Instantiate (this.BordersWithLaser1);
			}else{
				newBorders = Instantiate (this.BordersWithLaser2);
			}
			newBorders.transform.parent = this.Ground.transform;
			this.bordersOrigPos.x += this.spaceBetween;
			newBorders.transform.localPosition = this.bordersOrigPos;
			this.addedSpecialBorders = true;
			this.addedBricks.Add(newBorders);
			return;
		}

		newBorders = Instantiate (this.Borders);
		newBorders.transform.parent = this.Ground.transform;
		this.bordersOrigPos.x += this.spaceBetween;
		newBorders.transform.localPosition = this.bordersOrigPos;

		this.addedBricks.Add 	(newBorders);

		// Plain segments get no brick 60% of the time. In the other 40%, the segment loses its
		// "Bottom" piece and a brick is placed instead.
		if (Random.Range (0f, 1f) < 0.6f) {
			return;
		}

		// GetComponentsInChildren also returns the segment's own transform, so the root would also
		// be removed if it were named "Bottom".
		foreach(Transform item in newBorders.GetComponentsInChildren<Transform>()) {
			if(item.name == "Bottom"){
				Destroy (item.gameObject);
			}
		}
	
		Vector3 brickPosition = new Vector3 (0f, 0f, 0f);
		Debug.Log ("bordersOrigPos.x "+this.bordersOrigPos.x);
		
		// The brick goes 8 units ahead of the segment just placed.
		brickPosition.x = this.bordersOrigPos.x + 8;
		brickPosition.y = Random.Range (this.minY, this.maxY);
		brickPosition.z = this.lastBrickPosition.z;

		this.lastBrickPosition = brickPosition;

		GameObject newTheBrick;
		// Spike brick about 20%, coin brick 0.8 × 0.5 = 40%, plain brick 40%.
		if (Random.Range (0f, 1f) > 0.8f) {
			newTheBrick =  Instantiate (this.TheSpikeBrick);
		} else if (Random.Range (0f, 1f) > 0.5f) {
			newTheBrick =  Instantiate (this.TheCoinBrick);
		} else {
			newTheBrick =  Instantiate (this.TheBrick);
		}
		newTheBrick.transform.parent = this.Ground.transform;
		newTheBrick.transform.localPosition = brickPosition;
		
		this.addedBricks.Add (newTheBrick);
	}
	
	void FixedUpdate(){
		if(this.stopped){
			return;
		}
		// Ramps the speed by 0.00001 per fixed step, so it grows with elapsed game time rather
		// than with the number of frames.
		this.minusSpeed += 0.00001f;
	}

	void Update () {
		if(this.stopped){
			return;
		}
		this.HeightText.text = "Distance " + (this.groundOrigPos.x-this.Ground.transform.position.x).ToString("F2")+"m";
		Vector3 newPos = this.Ground.transform.position;
		newPos.x -= this.minusSpeed;

		// Example with spaceBetween 3: if lastAdd is -6, a spawn happens once newPos.x drops below
		// -9, and -9 or lower becomes the new lastAdd.
		if (newPos.x < this.lastAdd - this.spaceBetween) {
			this.CreateNewParts();
			this.lastAdd = newPos.x;
		}
		
		this.Ground.transform.position = newPos;

		// Either falling below local y -11 or being pushed left past world x -8 ends the run.
		if (this.TheMan.transform.localPosition.y < -11) {
			this.Died ();
		}

		if (this.TheMan.transform.position.x < -8) {
			this.Died ();
		}

		// Keeps TheMan from getting too far ahead by nudging him back 0.1 per frame while he is
		// past x 7.
		if (this.TheMan.transform.position.x > 7) {
			this.TheMan.transform.position -= new Vector3(0.1f, 0, 0);
		}


		if (negativeGravity) {
			// Lerp with deltaTime × 12 moves a fixed share of the remaining gap each frame, so the
			// camera eases in and slows as it nears the target.
			this.camTrans.position = Vector3.Lerp (this.camTrans.position, this.camPosOnNegativeG, Time.deltaTime * 12);
			
			float angle = this.camTrans.localEulerAngles.x;
			// Euler x reads back in 0–360, so -7 is seen as 353. LerpAngle takes the short way
			// across the wrap instead of swinging around through 180.
			angle = Mathf.LerpAngle (angle, this.camEulersOnNegativeG.x, Time.deltaTime * 12);
			this.camTrans.localEulerAngles = new Vector3 (angle, 0, 0);

		} else {
			this.camTrans.position = Vector3.Lerp (this.camTrans.position, this.camPosOnPositiveG, Time.deltaTime * 12);
			
			float angle = this.camTrans.localEulerAngles.x;
			angle = Mathf.LerpAngle (angle, this.camEulersOnPositiveG.x, Time.deltaTime * 12);
			this.camTrans.localEulerAngles = new Vector3 (angle, 0, 0);

		}
	
	}
}
