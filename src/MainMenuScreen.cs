/*
 * Drives the main menu. Most buttons close every open overlay, then either show a named sub-panel
 * or leave the game. Handlers are attached and detached in matched pairs through the GameScreen
 * hooks. Showing or hiding the screen also shows or hides the shared menu background. Filling the
 * UI from data restarts the front-end music.
 */
using UnityEngine;

public class MainMenuScreen : GameScreen
{
    public UIButton newGameButton;
    public UIButton LoadButton;
    public UIButton settingsButton;
    public UIButton extrasButton;
    public UIButton buyCWButton;
    public UIButton quitButton;

    public override void  Initialise()
    {
        base.Initialise();
    }

    public override void  AddEventDelegates()
    {
        base.AddEventDelegates();

        EventDelegate.Add(newGameButton.onClick, OpenNewGame);
        EventDelegate.Add(LoadButton.onClick, OpenLoadGame);
        EventDelegate.Add(settingsButton.onClick, OpenSettings);
        EventDelegate.Add(extrasButton.onClick, OpenExtras);
        EventDelegate.Add(buyCWButton.onClick, BuyChainsawWarriorClicked);

        // The quit button is optional. It is null-checked here and again on removal, so a layout
        // without one still works.
        if(this.quitButton != null)
        {
            EventDelegate.Add(quitButton.onClick, QuitGame);
        }
    }
    
    public override void RemoveEventDelegates()
    {
        base.RemoveEventDelegates();

        // Each Remove mirrors an Add above, so the screen can be wired and unwired repeatedly
        // without stacking duplicate handlers.
        EventDelegate.Remove(newGameButton.onClick, OpenNewGame);
        EventDelegate.Remove(LoadButton.onClick, OpenLoadGame);
        EventDelegate.Remove(settingsButton.onClick, OpenSettings);
        EventDelegate.Remove(extrasButton.onClick, OpenExtras);
        EventDelegate.Remove(buyCWButton.onClick, BuyChainsawWarriorClicked);

        if(this.quitButton != null)
        {
            EventDelegate.Remove(quitButton.onClick, QuitGame);
        }
    }

    public override void InitialiseUIFromData()
    {
        // All sounds are stopped first, so only the front-end track plays when the menu is filled
        // in.
        SoundManager.instance.StopAll();
        SoundManager.instance.PlayMusic("CW2_Frontend", true);
    }

    public override void SetActive(bool b)
    {
        base.SetActive(b);
        // The background follows this screen's visibility in both directions.
        UIManager.instance.menuBackground.SetActive(b);
    }

    private void OpenNewGame()
    {
        Debug.Log("START GAME");
        // Every menu action closes all overlays first, so only the newly chosen sub-panel is left
        // open.
        UIManager.instance.HideAllOverlays();
        UIManager.instance.ShowOverlay("Sub_Play");
    }

    private void OpenLoadGame()
    {
        Debug.Log("LOAD GAME");

        UIManager.instance.HideAllOverlays();
        UIManager.instance.ShowOverlay("Sub_Load");
    }

    private void OpenSettings()
    {
        Debug.Log("SETTINGS");

        UIManager.instance.HideAllOverlays();
        UIManager.instance.ShowOverlay("Sub_Settings");
    }

    private void OpenExtras()
    {
        Debug.Log("EXTRAS");
        UIManager.instance.HideAllOverlays();
        UIManager.instance.ShowOverlay("Sub_Extra");
    }

    private void BuyChainsawWarriorClicked()
    {
        UIManager.instance.HideAllOverlays();
        // Opens an external purchase page in the browser. The menu itself stays active.
        Application.OpenURL("http://bit.ly/examplestudio-play");
    }

    private void QuitGame()
    {
        // Application.Quit has no effect in the editor.
        Application.Quit();
    }
}
