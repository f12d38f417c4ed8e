/*
 * Tells the main game the man reached the vending machine, then turns off its trigger for five
 * seconds so standing nearby does not report it again straight away.
 */
using UnityEngine;
using System.Collections;

public class VendingMachineScript : MonoBehaviour {

	private void OnTriggerEnter2D(Collider2D other) {
		if (other.name == "TheMan") {
			GameObject.Find("Main Camera").GetComponent<TheGameScript>().FoundVendingMachine();
			gameObject.GetComponent<Collider2D>().enabled = false;
			StartCoroutine(EnableCollider());
		}
	}
	private IEnumerator EnableCollider() {
		yield return new WaitForSeconds(5f);
		gameObject.GetComponent<Collider2D>().enabled = true;
	}

}
