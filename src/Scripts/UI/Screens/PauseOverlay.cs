/*
 * Pause menu overlay opened by the HUD's PauseGame. Continue unfreezes the game through
 * HudScreen.ContinueGame. Save, load and settings store this overlay as a breadcrumb before
 * opening their sub-overlay, so the sub-overlay can return here. Quit takes the session back to
 * the front end.
 */
using UnityEngine;
using System.Collections.Generic;

public class PauseOverlay : GameScreen
{
	public UIButton continueButton;
	public UIButton saveButton;
	public UIButton loadButton;
	public UIButton settingsButton;
	public UIButton quitButton;

	public override void AddEventDelegates()
	{
		EventDelegate.Add(continueButton.onClick, ContinueClicked);
		EventDelegate.Add(saveButton.onClick, SaveClicked);
		EventDelegate.Add(loadButton.onClick, LoadClicked);
		EventDelegate.Add(settingsButton.onClick, SettingsClicked);
		EventDelegate.Add(quitButton.onClick, QuitClicked);
	}

	public override void RemoveEventDelegates()
	{
		EventDelegate.Remove(continueButton.onClick, ContinueClicked);
		EventDelegate.Remove(saveButton.onClick, SaveClicked);
		EventDelegate.Remove(loadButton.onClick, LoadClicked);
		EventDelegate.Remove(settingsButton.onClick, SettingsClicked);
		EventDelegate.Remove(quitButton.onClick, QuitClicked);
	}

	private void ContinueClicked()
	{
		// Hides itself first; ContinueGame then hides any remaining overlays and restores time.
		UIManager.instance.HideOverlay(this, -1);
		((HudScreen)UIManager.instance.GetScreen ("HudScreen")).ContinueGame();
	}

	private void SaveClicked()
	{
		// The breadcrumb is saved before hiding so that the sub-overlay's ReloadBreadCrumb reopens
		// the pause menu.
		UIManager.instance.SaveOverlayBreadCrumb(this);
		UIManager.instance.HideOverlay(this, -1);
		UIManager.instance.ShowOverlay("Sub_Save", -1);
	}

	private void LoadClicked()
	{
		UIManager.instance.SaveOverlayBreadCrumb(this);
		UIManager.instance.HideOverlay(this, -1);
		UIManager.instance.ShowOverlay("Sub_Load", -1);
	}

	private void SettingsClicked()
	{
		UIManager.instance.SaveOverlayBreadCrumb(this);
		UIManager.instance.HideOverlay(this, -1);
		UIManager.instance.ShowOverlay("Sub_Settings_Game", -1);
	}

	private void QuitClicked()
	{
		// Breadcrumbs are cleared so that nothing leads back into the ended session.
		UIManager.instance.ClearBreadCrumbs();
		if(BravoVel.TutorialSystem.Instance != null)
			BravoVel.TutorialSystem.Instance.ResetAndRewind();
		UIManager.instance.HideAllOverlays();
		UIManager.instance.SetActiveScreen("Frontend_PC_Panel", 0, 0, null);
		Game.current.Reset();
		// Restores normal time, because PauseGame froze it at zero.
		Time.timeScale = 1;
	}
}
