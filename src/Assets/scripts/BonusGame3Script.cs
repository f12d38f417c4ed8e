/*
 * Runs a vertical climbing bonus round: the Ground object, with every spawned border and brick
 * parented to it, slides downward, so the height reached is how far Ground has dropped from where
 * it started. Start caches scene objects and starting positions. Update lowers Ground, speeds up a
 * little every frame, and calls CreateNewParts whenever Ground has dropped another spaceBetween.
 * CreateNewParts stacks a border segment and places one brick that zig-zags sideways up the shaft.
 * Died banks the minerals, freezes time and shows the result against the stored highscore.
 */
using UnityEngine;
using UnityEngine.UI;

public class BonusGame3Script : MonoBehaviour {

	private GameDataObject PDO;

	private GameObject Ground;
	private GameObject Borders; 
	private GameObject Results; 
	private GameObject TheMan;
	private GameObject TheBrick;
	private GameObject TheCoinBrick;
	private GameObject TheSpikeBrick;
	private GameObject TheSpikeBugBrick;
	private GameObject GameButtons;
	
	private Text ResultText;
	private Text HeightText;
	private Text MineralsText;
	
	private Vector3 theManOrigPos;
	private Vector3 groundOrigPos;
	private Vector3 bordersOrigPos;
	private Vector3 lastBrickPosition;

	/// <summary>
	/// Starts at zero, so Ground is still at first and speeds up over time. Minerals can push it
	/// below zero, which moves Ground back up.
	/// </summary>
	private float minusSpeed = 0;
	private float lastAdd;
	private int minerals;
	private bool stopped = false;

	/// <summary>
	/// Horizontal limits, in Ground's local space, for where bricks are placed.
	/// </summary>
	private float minX = -3.4f;
	private float maxX = 7.76f;
	/// <summary>
	/// Used both as the height of each border segment and as the drop distance that triggers the
	/// next spawn.
	/// </summary>
	private float spaceBetween = 1.9f;

	void Start () {
		if (GameObject.Find("PersistedData") == null){
			PDO = (new GameObject()).AddComponent<GameDataObject>();
			PDO.reset();
		}else{
			PDO = GameObject.Find("PersistedData").GetComponent<GameDataObject>();
		}

		if (GameObject.Find("Background") != null){
			GameObject.Find("Background").GetComponent<MenuBackgroundScript>().InBonusGame();
			GameObject.Find("Background").GetComponent<MenuBackgroundScript>().SetWorld(2);
			GameObject.Find("Background").GetComponent<SoundManagerScript>().StopMenuMusic();
			GameObject.Find("Background").GetComponent<MenuBackgroundScript>().StopMovement();
			
			if(PDO.MUSIC_ON){
				GameObject.Find("Background").GetComponent<MenuBackgroundScript>().ResumeBackgrdoundMusic();
			}
		}

		this.Ground = GameObject.Find ("Ground");
		this.Borders = GameObject.Find ("Borders"); 
		this.TheMan = GameObject.Find ("TheMan");
		this.TheBrick = GameObject.Find ("MultiplyBrick");
		this.TheSpikeBrick = GameObject.Find ("MultiplySpikeBrick");
		this.TheSpikeBugBrick = GameObject.Find ("MultiplySpikeBugBrick");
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
		this.lastBrickPosition = this.TheBrick.transform.localPosition;

		this.lastAdd = this.groundOrigPos.y;
	}
	
	public void Died(){
		this.PDO.SendEndData ();
		HeightText.text = string.Empty;
		this.MineralsText.text = string.Empty;
		this.stopped = true;
		this.TheMan.GetComponent<TheManScript> ().StopLoopingSounds ();
		
		this.GameButtons.SetActive (false);
		this.PDO.ITEMS_DATA.SetField("totalcoins", (int)this.PDO.ITEMS_DATA["totalcoins"].n+this.minerals);
		this.PDO.SaveData ();
		
		Time.timeScale = 0.0f;
		
		float prevHigh = PlayerPrefs.GetFloat ("bonusgame3highscore", 0.0f);
		// Ground moves downward, so this is how far it has dropped: a start at y 0 and a current y
		// of -25.3 gives 25.30 m.
		float height = this.groundOrigPos.y - this.Ground.transform.position.y;
		this.Results.SetActive (true);
		if (height > prevHigh) {
			this.ResultText.text = "Bonus game over\n\nHeight: "+height.ToString ("F2")+" m"+"\nMinerals: "+this.minerals + "\nOld highscore was\n"+prevHigh+" m"+"\nYou set a new highscore!";
			PlayerPrefs.SetFloat ("bonusgame3highscore", float.Parse (height.ToString ("F2")));
			PlayerPrefs.Save ();
		} else {
			this.ResultText.text = "Bonus game over\n\nHeight: "+height.ToString ("F2")+" m" + "\nMinerals: "+this.minerals + "\nHighscore is\n"+prevHigh+" m";
			
		}
	}
	
	public void FoundMineral(){
		// Each mineral cancels 33 of Update's increases of 0.00001.
		this.minusSpeed-=0.00033f;
		this.minerals++;
		this.MineralsText.text = "Minerals " + this.minerals;
	}
	
	public void	RetryLevel(){
		Time.timeScale = 1.0f;
		Application.LoadLevel("bonusgame3");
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
		GameObject newBorders = Instantiate (this.Borders);
		newBorders.transform.parent = this.Ground.transform;
		// Each new border segment sits one spaceBetween above the previous one, stacking into a
		// continuous shaft.
		this.bordersOrigPos.y += this.spaceBetween;
		newBorders.transform.localPosition = this.bordersOrigPos;
		
		Vector3 brickPosition = new Vector3 (0f, 0f, 0f);
		bool toRight = true;
		// Within 0.5 of a side limit, the brick is forced to go the other way; otherwise the side
		// is a coin flip.
		if (this.lastBrickPosition.x + 0.5f > this.maxX) {
			toRight = false;
		} else if (this.lastBrickPosition.x - 0.5f < this.minX) {
			toRight = true;
		} else if(Random.Range (0f, 1f) > 0.5f){
			toRight = true;
		} else {
			toRight = false;
		}
		if (toRight) {
			// Offsets of 2.5 to 4.5 are clamped to the limits. For example, from x 6.0 going
			// right, the roll of 8.5 to 10.5 becomes 7.76, and going left from -1.0 the roll of
			// -5.5 to -3.5 becomes -3.4.
			brickPosition.x = Mathf.Min (Random.Range (this.lastBrickPosition.x + 2.5f, this.lastBrickPosition.x + 4.5f), this.maxX);
		} else {
			brickPosition.x = Mathf.Max (Random.Range (this.lastBrickPosition.x - 4.5f, this.lastBrickPosition.x - 2.5f), this.minX);
		}
		// Each brick is 1.9 to 2.1 above the last one, close to the 1.9 spacing of the border
		// segments.
		brickPosition.y = this.lastBrickPosition.y + Random.Range(1.9f, 2.1f);
		brickPosition.z = this.lastBrickPosition.z;
		
		
		this.lastBrickPosition = brickPosition;

		GameObject newTheBrick;
		// Spike bug brick 0.3 × 0.7 = 21%, spike brick 9%, coin brick 0.7 × 0.5 = 35%, plain brick
		// 35%.
		if (Random.Range (0f, 1f) > 0.7f) {
			if(Random.Range (0f, 1f) > 0.3f){
				Debug.Log("create spike bug brick");
				newTheBrick =  Instantiate (this.TheSpikeBugBrick);
			}else{
				newTheBrick =  Instantiate (this.TheSpikeBrick);
			}
		} else if (Random.Range (0f, 1f) > 0.5f) {
			newTheBrick =  Instantiate (this.TheCoinBrick);
		} else {
			newTheBrick =  Instantiate (this.TheBrick);
		}
		newTheBrick.transform.parent = this.Ground.transform;
		newTheBrick.transform.localPosition = brickPosition;
		
	}
	
	
	void Update () {
		if(this.stopped){
			return;
		}
		this.HeightText.text = "Height " + (this.groundOrigPos.y-this.Ground.transform.position.y).ToString("F2")+"m";
		Vector3 newPos = this.Ground.transform.position;
		newPos.y -= this.minusSpeed;
		
		// Example: if lastAdd is 0, a spawn happens once newPos.y drops below -1.9, and that value
		// becomes the new lastAdd.
		if (newPos.y < this.lastAdd - this.spaceBetween) {
			this.CreateNewParts();
			this.lastAdd = newPos.y;
		}
		
		// The speed grows per Update call rather than in FixedUpdate, so on faster devices it
		// ramps up sooner in real time.
		this.minusSpeed += 0.00001f;
		
		this.Ground.transform.position = newPos;
		
		// Falling below world y -9 ends the run. Died sets stopped, so later Update calls return
		// before getting here.
		if (this.TheMan.transform.position.y < -9.0f) {
			this.Died ();
		}
	
	}
}
