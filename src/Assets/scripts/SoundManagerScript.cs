/*
 * Handles UI and menu audio. CheckButtons hooks every Button in the scene to hover and click
 * sounds. Menu music on this object's AudioSource is faded in and out by self-restarting
 * coroutines that change volume by 0.02 per frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


using UnityEngine.UI;

using UnityEngine.EventSystems;
using UnityEngine.Events;

public class SoundManagerScript : MonoBehaviour {

	public AudioClip overClip;
	public AudioClip hoverClip;
	public AudioClip clickClip;

	public void CheckButtons()
	{
		// Each call appends another hover entry and click listener, so repeated calls stack them
		// on buttons already handled.
		Button[] b = GameObject.FindObjectsOfType<Button>();

		foreach (Button bs in b)
		{
			EventTrigger trigger = null;
			if (bs.gameObject.GetComponent<EventTrigger>()==null)
			{
				bs.gameObject.AddComponent<EventTrigger>();
			}

			trigger = bs.gameObject.GetComponent<EventTrigger>();
			EventTrigger.Entry entry = new EventTrigger.Entry();
			entry.eventID = EventTriggerType.PointerEnter;
			entry.callback.AddListener((data)=>{PlayOverClip();}); 
				
				
			// A freshly added trigger may have no entry list yet, so one is created before adding.
			if (trigger.delegates==null)
			{
				trigger.delegates = new List<EventTrigger.Entry>();
			}
			
			trigger.delegates.Add(entry);

			bs.onClick.AddListener(()=>{PlayClickClip();});
			
		}
	}
	
	public void PlayMenuMusic()
	{
		// Returns if already playing, so a running fade-in is not restarted.
		if (GetComponent<AudioSource>().isPlaying)
		{
			return;
		}
		GetComponent<AudioSource>().Play();
		StartCoroutine(FadeInMusic());
	}
	
	public void StopMenuMusic()
	{
		// Stops any running fade-in first so it does not raise the volume while this lowers it.
		StopAllCoroutines();
		StartCoroutine(FadeOutMusic());
	}
	
	/// <summary>
	/// Each step waits one frame, lowers the volume by 0.02 and starts a new copy until volume
	/// reaches 0, then stops the source; from 0.5 that takes about 25 frames.
	/// </summary>
	IEnumerator FadeOutMusic()
	{

		yield return new WaitForEndOfFrame();
	
		GetComponent<AudioSource>().volume-=0.02f;
		
		
		if (GetComponent<AudioSource>().volume>0)
		{
			StartCoroutine(FadeOutMusic());
		}else{
			GetComponent<AudioSource>().Stop();
		}
	
	}
	
	/// <summary>
	/// Rises from the current volume until it reaches at least 0.5; from 0 that is about 25 frames.
	/// </summary>
	IEnumerator FadeInMusic()
	{

		yield return new WaitForEndOfFrame();
		
		GetComponent<AudioSource>().volume+=0.02f;
		
		if (GetComponent<AudioSource>().volume<0.5f)
		{
			StartCoroutine(FadeInMusic());
		}
		
	}
	
	public void PlayLevelSwitchSound(Vector3 atPosition)
	{
		// Uses the hover clip at half volume at the given world position.
		AudioSource.PlayClipAtPoint(hoverClip,atPosition,0.5f);
	}

	public void PlayOverClip()
	{
	}

	public void PlayClickClip()
	{
		AudioSource.PlayClipAtPoint(clickClip,new Vector3(0,0,0),0.5f);
	}
}
