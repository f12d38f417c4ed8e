/*
 * Runs an endless climbing bonus round. Each frame the Ground object, with every border and brick
 * parented under it, moves down at a slowly rising speed, and the distance it has dropped is shown
 * as the climb height. Each time Ground has dropped another spaceBetween, CreateNewParts clones a
 * border strip and a random brick above the previous ones. When the man falls below y -9, Died
 * freezes time, adds the minerals to total coins, saves, and shows the result against a
 * PlayerPrefs highscore. RetryLevel and ShowGameboard set timeScale back to 1 before loading their
 * scene, because Died left it at 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class BonusGame1Script : MonoBehaviour {
	private GameDataObject PDO;
	private GameObject Ground;
	private GameObject Borders;
	private GameObject Results;
	private GameObject TheMan;
	private GameObject TheBrick;
	private GameObject TheCoinBrick;
	private GameObject TheSpikeBrick;
	private GameObject GameButtons;
	private Text ResultText;
	private Text HeightText;
	private Text MineralsText;
	private float minX = -3.4f;
	private float maxX = 7.76f;
	private float spaceBetween = 1.9f;
	private Vector3 theManOrigPos;
	private Vector3 groundOrigPos;
	private Vector3 bordersOrigPos;
	private Vector3 lastBrickPosition;
	private float minusSpeed;
	private float lastAdd;
	private int minerals;
	private bool stopped;

	// Use this for initialization
	void Start () {
		// When no persisted data object exists, for example when this scene is opened directly, a
		// new one is created with reset values.
		if(GameObject.Find("PersistedData") == null)
		{
			PDO = new GameObject().AddComponent<GameDataObject>();
			PDO.reset();
		} else {
			PDO = GameObject.Find("PersistedData").GetComponent<GameDataObject>();
		}
		if(GameObject.Find("Background") != null)
		{
			GameObject.Find("Background").GetComponent<MenuBackgroundScript>().InBonusGame();
			GameObject.Find("Background").GetComponent<MenuBackgroundScript>().SetWorld(1);
			GameObject.Find("Background").GetComponent<SoundManagerScript>().StopMenuMusic();
			GameObject.Find("Background").GetComponent<MenuBackgroundScript>().StopMovement();
			if(PDO.MUSIC_ON){
				GameObject.Find("Background").GetComponent<MenuBackgroundScript>().ResumeBackgrdoundMusic();
			}
		}
		Ground = GameObject.Find("Ground");
		Borders = GameObject.Find("Borders");
		TheMan = GameObject.Find("TheMan");
		TheBrick = GameObject.Find("MultiplyBrick");
		TheSpikeBrick = GameObject.Find("MultiplySpikeBrick");
		TheCoinBrick = GameObject.Find("MultiplyCoinBrick");
		Results = GameObject.Find("Results");
		ResultText = GameObject.Find("ResultText").GetComponent<Text>();
		GameButtons = GameObject.Find("GameButtons");
		HeightText = GameObject.Find("HeightText").GetComponent<Text>();
		MineralsText = GameObject.Find("MineralsText").GetComponent<Text>();

		// The starting positions are captured before anything moves, because the height and spawn
		// calculations measure from them.
		Results.SetActive(false);
		theManOrigPos = TheMan.transform.position;
		groundOrigPos = Ground.transform.position;
		bordersOrigPos = Borders.transform.localPosition;
		// lastBrickPosition is in Ground's local space, and every spawned brick is placed in that
		// same space.
		lastBrickPosition = TheBrick.transform.localPosition;
		lastAdd = groundOrigPos.y;
	}
	public void Died(){
		PDO.SendEndData();

		HeightText.text = string.Empty;
		MineralsText.text = string.Empty;
		// Setting stopped makes Update return early, so Died is not called again while the man
		// stays below -9.
		stopped = true;
		TheMan.GetComponent<TheManScript>().StopLoopingSounds();
		GameButtons.SetActive(false);
		PDO.ITEMS_DATA.SetField("totalcoins",(int)PDO.ITEMS_DATA["totalcoins"].n+minerals);
		PDO.SaveData();

		Time.timeScale = 0;
		float highscore = PlayerPrefs.GetFloat("bonusgame1highscore",0);
		// Ground moves down as the player climbs, so height is start y minus current y; for
		// example, 5.0 down to -7.35 gives 12.35.
		float currHeight = groundOrigPos.y  - Ground.transform.position.y;
		Results.SetActive(true);
		if(currHeight > highscore){
			ResultText.text = "Bonus game over\n\nHeight: "+currHeight.ToString("F2")+" m\nMinerals: "+minerals+"\nOld highscore was\n"+highscore+" m\nYou set a new highscore!";
			// The stored highscore is rounded to two decimals so that it matches the height shown.
			PlayerPrefs.SetFloat("bonusgame1highscore",float.Parse(currHeight.ToString("F2")));
			PlayerPrefs.Save();
		} else {
			ResultText.text = "Bonus game over\n\nHeight: "+currHeight.ToString("F2")+" m\nMinerals: "+minerals+"\nHighscore is\n"+highscore+" m";
		}
	}

	public void FoundMineral(){
		// Each mineral takes 0.001 off the per-frame scroll step, which slows the climb.
		minusSpeed-=0.001f;
		minerals++;
		MineralsText.text = "Minerals "+minerals;
	}

	public void RetryLevel(){
		// Time must run again because Died set timeScale to 0.
		Time.timeScale = 1;
		Application.LoadLevel("bonusgame1");
	}

	public void ShowGameboard(){
		GameObject.Find("Background").GetComponent<MenuBackgroundScript>().StartMovement();
		if(PDO.MUSIC_ON){
			GameObject.Find("Background").GetComponent<SoundManagerScript>().PlayMenuMusic();
		}
		Time.timeScale = 1;
		Application.LoadLevel("bonusmenu");
	}

	void CreateNewParts(){
		GameObject newBorder = Instantiate(Borders);
		newBorder.transform.parent = Ground.transform;
		// Each new border strip is placed spaceBetween (1.9) above the previous one.
		bordersOrigPos.y+=spaceBetween;
		newBorder.transform.localPosition = bordersOrigPos;

		Vector3 newBrickPos = new Vector3(0,0,0);
		bool right = true;
		// Near either edge the next brick is forced to go away from it; otherwise a coin flip
		// chooses the side.
		if(lastBrickPosition.x+0.5f > maxX){
			right = false;
		} else if (lastBrickPosition.x-0.5f < minX){
			right = true;
		} else if(Random.Range(0f,1f)>0.5f){
			right = true;
		} else {
			right = false;
		}

		if(right){
			// The sideways jump is 2.5 to 4.5 units, clamped to the bounds; for example, from 5.0
			// going right gives 7.5 to 9.5, clamped to 7.76.
			newBrickPos.x = Mathf.Min(Random.Range(lastBrickPosition.x+2.5f,lastBrickPosition.x+4.5f),maxX);
		} else {
			newBrickPos.x = Mathf.Max(Random.Range(lastBrickPosition.x-4.5f,lastBrickPosition.x-2.5f),minX);
		}

		newBrickPos.y = lastBrickPosition.y+Random.Range(1.6f,2.2f);
		newBrickPos.z = lastBrickPosition.z;
		lastBrickPosition = newBrickPos;

		GameObject _newBrick;
		// About 20% of bricks are spike bricks, and the rest are split evenly between coin bricks
		// and plain bricks.
		if(Random.Range(0f,1f)>0.8f){
			_newBrick = Instantiate(TheSpikeBrick);
		} else {
			if(Random.Range(0f,1f)>0.5f){
				_newBrick = Instantiate(TheCoinBrick);
			} else {
				_newBrick = Instantiate(TheBrick);
			}
		}
		_newBrick.transform.parent = Ground.transform;
		_newBrick.transform.localPosition =  newBrickPos;
	}

	// Update is called once per frame
	void Update () {
		if(stopped){
			return;
		}
		HeightText.text = "Height "+ (groundOrigPos.y  - Ground.transform.position.y).ToString("F2")+"m";
		Vector3 currPos = Ground.transform.position;
		currPos.y-=minusSpeed;
		// New parts spawn each time Ground has fallen another 1.9 below the last spawn point,
		// which keeps them in step with the border spacing.
		if(currPos.y<lastAdd-spaceBetween){
			CreateNewParts();
			lastAdd = currPos.y;
		}
		// The speed grows by 0.00001 every frame rather than per second, so how fast it rises
		// depends on the frame rate.
		minusSpeed+=0.00001f;
		Ground.transform.position = currPos;
		if(TheMan.transform.position.y<-9){
			Died();
		}
	}
}
