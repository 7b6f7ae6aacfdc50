/*
 * Shows an error screen whose only button quits the application.
 */
using UnityEngine;

public class SteamErrorOverlay : GameScreen
{
    public UIButton closeButton;

    private void Start()
    {
        EventDelegate.Add(closeButton.onClick, CloseOverlay);
    }

    private void CloseOverlay()
    {
        Application.Quit();
    }
}
