/*
 * Acts as a hub that opens one of three named sub-overlays. It remembers which one is open so that
 * picking another closes the previous one first. The three handlers differ only in the overlay
 * name, which they pass to UIManager.
 */
using UnityEngine;

public class ExtrasOverlay : GameScreen
{
    public UIButton cinematicsButton;
    public UIButton creditsButton;
    public UIButton socialButton;

    /// <summary>
    /// Holds the overlay name last passed to ShowOverlay. Each handler hides this name, then
    /// replaces it, so at most one sub-panel opened from here is showing.
    /// </summary>
    private string currentOpenOverlay = string.Empty;

    // Use this for initialization
    void Start()
    {
        EventDelegate.Add(this.cinematicsButton.onClick, OpenCinematics);
        EventDelegate.Add(this.creditsButton.onClick, OpenCredits);
        EventDelegate.Add(this.socialButton.onClick, OpenSocial);
    }

    private void OpenCinematics()
    {
        UIManager.instance.HideOverlay(this.currentOpenOverlay);
        // The name is stored before the overlay is shown, so the next button press hides this one.
        this.currentOpenOverlay = "Sub_Cinematics";
        UIManager.instance.ShowOverlay("Sub_Cinematics");
    }

    private void OpenCredits()
    {
        UIManager.instance.HideOverlay(this.currentOpenOverlay);
        this.currentOpenOverlay = "Sub_Credits";
        UIManager.instance.ShowOverlay("Sub_Credits");
    }

    private void OpenSocial()
    {
        UIManager.instance.HideOverlay(this.currentOpenOverlay);
        this.currentOpenOverlay = "Sub_Social";
        UIManager.instance.ShowOverlay("Sub_Social");
    }
}
