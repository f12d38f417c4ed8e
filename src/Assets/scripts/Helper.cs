/*
 * Runs a tutorial of numbered help overlays. ShowStep freezes game time, dims the screen and shows
 * the overlay for a step. Player actions such as moving, jumping, switching gravity or using the
 * specials menu call HideStep, which unfreezes time and records the step as done. Once a step has
 * been hidden, ShowStep ignores it. Only the step currently showing can be hidden, and hiding step
 * 4 chains straight into step 7.
 */
using UnityEngine;
using System.Collections.Generic;

public class Helper : MonoBehaviour {

	private GameObject moveHelp;
	private GameObject gravityHelp;
	private GameObject jumpHelp;
	private GameObject specialsHelp;
	private GameObject specialsCloseHelp;
	private GameObject dimmerCanvas;
	/// <summary>
	/// Holds -1 until the first ShowStep call, so HideStep ignores everything before then.
	/// </summary>
	private int showingStep = -1;
	/// <summary>
	/// Lists steps that have been hidden. ShowStep returns early for any number found here.
	/// </summary>
	private List<int> displayedSteps = new List<int>();

	void Start () {

		// GetComponentsInChildren also returns this object's own transform. Matching is by exact
		// name, and a later child with the same name overwrites an earlier one.
		foreach (Transform child in gameObject.GetComponentsInChildren<Transform>())
		{
			if (child.name == "ChangeGravity") {
				gravityHelp = child.gameObject;
			} 
			if (child.name == "Move") {
				moveHelp = child.gameObject;
			} 
			if (child.name == "JumpHelp") {
				jumpHelp = child.gameObject;
			} 
			if (child.name == "SpecialItems") {
				specialsHelp = child.gameObject;
			} 
			if (child.name == "SpecialItemsClose") {
				specialsCloseHelp = child.gameObject;
			} 
		}

		// GameObject.Find only returns active objects, so the dimmer must be active when the scene
		// starts; it is hidden right after being found.
		dimmerCanvas = GameObject.Find ("DimmerCanvas");

		dimmerCanvas.SetActive (false);
		moveHelp.SetActive (false);
		gravityHelp.SetActive (false);
		jumpHelp.SetActive (false);
		specialsHelp.SetActive (false);
		specialsCloseHelp.SetActive (false);

	}

	public void ShowStep(int stepNumber) {

		if (displayedSteps.IndexOf (stepNumber) != -1) {
			return;
		}

		// A timeScale of 0 freezes time-based motion while the overlay is up. Each HideStep branch
		// sets it back to 1.
		Time.timeScale = 0;
		dimmerCanvas.SetActive (true);
		showingStep = stepNumber;

		GameObject.Find ("TheMan").GetComponent<TheManScript> ().StopLoopingSounds ();

		if (stepNumber == 1) {
			moveHelp.SetActive (true);
		} 

		// Steps 2 and 6 share the gravity overlay, which is why DidSwitchGravity hides both.
		if (stepNumber == 2 || stepNumber == 6) {
			gravityHelp.SetActive (true);
		} 

		if (stepNumber == 3) {
			jumpHelp.SetActive (true);
		} 

		if (stepNumber == 4) {
			specialsHelp.SetActive (true);
		} 

		if (stepNumber == 5) {

		} 

		if (stepNumber == 7) {
			specialsCloseHelp.SetActive (true);
		} 

		if (stepNumber == 8) {
		} 
	}

	public void SpecialsMenuToggled() {

		// If the close hint for step 7 is visible, this toggle is closing the menu. Otherwise it
		// is opening the menu, which completes step 4.
		if (specialsCloseHelp.activeSelf) {
			SpecialsMenuClosed ();
		} else {
			HideStep (4);
		}
	}

	public void SpecialsMenuClosed() {
		HideStep(7);
	}

	public void DidJump() {
		HideStep (3);
	}

	public void DidSwitchGravity() {
		HideStep (2);
		HideStep (6);
	}

	public void DidMove() {
		HideStep (1);
	}

	public void HideStep(int stepNumber) {

		// Calls for any other step do nothing. For example, while step 3 is showing, DidMove's
		// HideStep(1) is ignored.
		if (stepNumber != showingStep) {
			return;
		}

		dimmerCanvas.SetActive (false);
		displayedSteps.Add (stepNumber);

		if (stepNumber == 1) {
			Time.timeScale = 1;
			moveHelp.SetActive (false);
		} 

		if (stepNumber == 2 || stepNumber == 6) {
			Time.timeScale = 1;
			gravityHelp.SetActive (false);
		} 

		if (stepNumber == 3) {
			Time.timeScale = 1;
			jumpHelp.SetActive (false);
		} 

		if (stepNumber == 4) {
			Time.timeScale = 1;
			specialsHelp.SetActive (false);
			// Showing step 7 here re-freezes time and re-dims the screen, undoing what this call
			// just cleared.
			ShowStep (7);
		} 

		if (stepNumber == 5) {
			Time.timeScale = 1;
		} 

		if (stepNumber == 7) {
			Time.timeScale = 1;
			specialsCloseHelp.SetActive (false);
		} 

		if (stepNumber == 8) {
			Time.timeScale = 1;
		} 
	}
}
