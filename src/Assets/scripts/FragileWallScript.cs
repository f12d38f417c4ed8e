/*
 * A breakable wall shows its intact piece and hides a group of rock pieces until a fast enough
 * ball hits it or AutoDestroyWall is called. Either way the collider is removed and the rocks
 * replace the wall. A ball hit also pushes the rocks and knocks the ball back. Start has to run
 * first, because it finds both child objects.
 */
using UnityEngine;

public class FragileWallScript : MonoBehaviour {
	private GameDataObject PDO;
	private GameObject rocks;
	private GameObject visibleWall;

	private void Start () {
        // Uses the shared PersistedData object when it exists, otherwise creates a new one with
        // reset values so the level check below still has data.
        if (GameObject.Find("PersistedData") == null) {
            PDO = new GameObject().AddComponent<GameDataObject>();
            PDO.reset();
        }
        else {
			PDO = GameObject.Find("PersistedData").GetComponent<GameDataObject>();
        }
		foreach(Transform child in gameObject.GetComponentsInChildren<Transform>()) {
			if (child.name == "WallPieces") { rocks = child.gameObject; rocks.SetActive(false); }
			if (child.name == "Wall") {
                visibleWall = child.gameObject; visibleWall.SetActive(true);
                // Levels 9 through 16 keep the default texture offset; any other level, such as 3
                // or 17, shifts it to x 0.5.
                if (PDO.LAST_SELECTED_LEVEL > 16 || PDO.LAST_SELECTED_LEVEL < 9) {
                    visibleWall.GetComponent<Renderer>().material.mainTextureOffset = new Vector2(0.5f,0f);
                }
            }
		}
	}

	public void AutoDestroyWall() {
		Destroy(gameObject.GetComponent<Collider2D>());
		visibleWall.SetActive(false); rocks.SetActive(true);
	}

	private void OnCollisionEnter2D(Collision2D other) {
		// The hit needs a relative speed above 2 and a collider whose name contains "Ball", so a
		// ball arriving at 1.5 just bounces off.
		if (other.relativeVelocity.magnitude > 2f && other.collider.name.IndexOf("Ball") != -1) {
			Destroy(gameObject.GetComponent<Collider2D>());
			visibleWall.SetActive(false); rocks.SetActive(true);
			BlowRocks(other.relativeVelocity);
			(other.collider).gameObject.GetComponent<Rigidbody2D>().AddForce(new Vector2(other.relativeVelocity.x * -3000f, 0f));
		}
    }

	private void BlowRocks(Vector2 velocity) {
		foreach (Transform child in rocks.GetComponentsInChildren<Transform>()) {
            // Only pieces whose name contains "PieceBody" get a force, 50 times the hit's x
            // velocity in the opposite direction. The ball itself is pushed 3000 times.
            if (child.name.IndexOf("PieceBody") != -1) { child.gameObject.GetComponent<Rigidbody2D>().AddForce(new Vector2(velocity.x * -50f, 0f)); }
        }
	}
}
