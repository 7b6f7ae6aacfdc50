/*
 * Plays one of the animated objects in comics at a time. Initialise must run first; it sets the
 * static instance and hides everything. PlayComic shows the chosen comic and the skip button and
 * starts a timer for the clip's length. ComicEnded, reached through the timer or the skip button,
 * hides everything, runs the caller's callback, updates the HUD and may open the region overlay.
 */
using System;
using System.Collections;
using UnityEngine;

public class MotionComicManager : MonoBehaviour
{
	public static MotionComicManager instance;

	public GameObject root;
	public GameObject buttonParent;
	public UIButton buttonSkip;

	public GameObject[] comics;

	/// <summary>
	/// -1 means no comic is playing; PlayComic ignores calls until it is back to -1.
	/// </summary>
	public int currentComicID = -1;

	private Action callbackComic;

	private bool showPopupAfterComic = false;

	public bool IsComicPlaying { get; private set; }

	public void Initialise()
	{
		instance = this;

		foreach(GameObject go in comics)
		{
			go.SetActive(false);
		}

		buttonParent.SetActive(false);
		root.SetActive(false);
		gameObject.SetActive(false);
	}

	public void PlayComic(int i, Action callback, bool showPopup = true)
	{
		if (currentComicID != -1)
		{
			return;
		}

		InterfaceManager.instance.SetComicShowing(true);
		currentComicID = i;
		callbackComic = callback;
		showPopupAfterComic = showPopup;

		// Audio
		Main.instance.ChangeMusic();

		comics[currentComicID].SetActive(true);
		buttonParent.SetActive(true);
		// The object must be active before StartCoroutine below, or the coroutine could not start.
		gameObject.SetActive(true);
		EventDelegate.Add(buttonSkip.onClick, new EventDelegate.Callback(ComicEnded));

		// Started by name so ComicEnded can stop it by name when the skip button ends the comic
		// first.
		StartCoroutine("CoComicEnded");

		IsComicPlaying = true;
	}

	private IEnumerator CoComicEnded()
	{
		yield return new WaitForSeconds(comics[currentComicID].GetComponent<Animation>().clip.length);
		ComicEnded();
	}

	public void ComicEnded()
	{
		StopCoroutine("CoComicEnded");

		// Kept because currentComicID is reset to -1 before the region check below.
		int endedComicID = currentComicID;
		comics[currentComicID].SetActive(false);
		buttonParent.SetActive(false);
		gameObject.SetActive(false);
		root.SetActive(false);
		currentComicID = -1;

		EventDelegate.Remove(buttonSkip.onClick, new EventDelegate.Callback(ComicEnded));
		if (callbackComic != null)
		{
			callbackComic();
		}
		
		// Interface cleanup
		InterfaceManager.instance.UpdateHUD();
		InterfaceManager.instance.SetComicShowing(false);

		// start region stuff if needed
		if (showPopupAfterComic && endedComicID < 3)
		{
			InterfaceManager.instance.SetOverlayType(EOverlayType.Region);
			InterfaceManager.instance.ShowOverlay(EOverlayType.Region);
			showPopupAfterComic = false;
		}

		IsComicPlaying = false;
	}
}
