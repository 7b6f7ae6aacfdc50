/*
 * Switches between full screens and stacks overlays on top of them. One screen is current at a
 * time: SetActiveScreen hides the old screen, shows the new one and, unless told not to, appends
 * it to a history that GoBack walks backwards. Overlays are kept in the order shown, and
 * re-showing one moves it to the end. Breadcrumbs store overlays to reopen later, last saved
 * first. Initialise must run before any switching, because it prepares and hides every screen and
 * overlay before opening the splash screen without recording it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIManager : MonoBehaviour
{
	public static UIManager instance;

	public List<GameScreen> screens = new List<GameScreen>();
	public List<GameScreen> overlays = new List<GameScreen>();
	public GameObject menuBackground;
	public Camera uiCamera;

	GameScreen currentScreen;
	List<GameScreen> activeOverlays = new List<GameScreen>();
	List<GameScreen> history = new List<GameScreen>();
	List<GameScreen> breadCrumbs = new List<GameScreen>();

	void Awake()
	{
		instance = this;
	}

	public void Initialise()
	{
		foreach (GameScreen screen in screens)
		{
			screen.Initialise();
			screen.gameObject.SetActive(false);
		}
		foreach (GameScreen overlay in overlays)
		{
			overlay.Initialise();
			overlay.gameObject.SetActive(false);
		}
		menuBackground.SetActive(false);

		SetActiveScreen(screens.Find(s => s is SplashScreen), 0, 0, null, false);
	}

	public GameScreen GetScreen(string name)
	{
		return screens.Find(s => s.name == name);
	}

	public GameScreen GetOverlay(string name)
	{
		return overlays.Find(s => s.name == name);
	}

	public GameScreen GetCurrentScreen()
	{
		return currentScreen;
	}

	public void SetActiveScreen(string name, float fadeOut = -1, float fadeIn = -1, Action callback = null, bool addHistory = true)
	{
		SetActiveScreen(GetScreen(name), fadeOut, fadeIn, callback, addHistory);
	}

	public void SetActiveScreen(GameScreen screen, float fadeOut = -1, float fadeIn = -1, Action callback = null, bool addHistory = true)
	{
		// An unknown screen name resolves to null here, leaving the current screen unchanged.
		if (screen == null)
		{
			return;
		}

		if (currentScreen != null)
		{
			currentScreen.SetActive(false);
		}
		currentScreen = screen;
		// The same screen shown twice in a row is recorded once.
		if (addHistory && (history.Count == 0 || history[history.Count - 1] != screen))
		{
			history.Add(screen);
		}
		screen.SetActive(true);

		if (callback != null)
		{
			callback();
		}
	}

	public void GoBack()
	{
		// The current screen is popped first, so the entry before it reopens; going back records
		// no new history.
		if (history.Count > 0 && history[history.Count - 1] == currentScreen)
		{
			history.RemoveAt(history.Count - 1);
		}
		if (history.Count > 0)
		{
			SetActiveScreen(history[history.Count - 1], -1, -1, null, false);
		}
	}

	public void ShowOverlay(string name, float fadeIn = -1)
	{
		ShowOverlay(GetOverlay(name), fadeIn);
	}

	public void ShowOverlay(GameScreen overlay, float fadeIn = -1)
	{
		if (overlay == null)
		{
			return;
		}

		// Removing first keeps each overlay in the list only once and moves it to the top.
		activeOverlays.Remove(overlay);
		activeOverlays.Add(overlay);
		overlay.SetActive(true);
	}

	public void HideOverlay(string name, float fadeOut = -1)
	{
		HideOverlay(GetOverlay(name), fadeOut);
	}

	public void HideOverlay(GameScreen overlay, float fadeOut = -1)
	{
		// Only an overlay that was open is deactivated.
		if (overlay != null && activeOverlays.Remove(overlay))
		{
			overlay.SetActive(false);
		}
	}

	public void HideAllOverlays()
	{
		// A copy is walked because HideOverlay removes entries from the list.
		foreach (GameScreen overlay in activeOverlays.ToArray())
		{
			HideOverlay(overlay);
		}
		breadCrumbs.Clear();
	}

	public bool IsActiveOverlay(string name)
	{
		return activeOverlays.Exists(o => o.name == name);
	}

	public int GetNumAvtiveOverlays()
	{
		return activeOverlays.Count;
	}

	public void SaveOverlayBreadCrumb(GameScreen overlay)
	{
		breadCrumbs.Add(overlay);
	}

	public void ReloadBreadCrumb()
	{
		if (breadCrumbs.Count == 0)
		{
			return;
		}

		GameScreen overlay = breadCrumbs[breadCrumbs.Count - 1];
		breadCrumbs.RemoveAt(breadCrumbs.Count - 1);
		ShowOverlay(overlay);
	}

	public void ClearBreadCrumbs()
	{
		breadCrumbs.Clear();
	}

	public Ray GetScreenRay()
	{
		return uiCamera.ScreenPointToRay(Input.mousePosition);
	}
}
