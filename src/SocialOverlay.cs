/*
 * Offers buttons that open external social and contact pages in the system browser, plus a close
 * button. Handlers are attached and detached in matched pairs through the GameScreen hooks.
 */
using UnityEngine;

public class SocialOverlay : GameScreen
{
    public UIButton facebookButton;
    public UIButton twitterButton;
    public UIButton redditButton;
    public UIButton emailButton;
    public UIButton closeButton;

    public override void AddEventDelegates()
    {
        EventDelegate.Add(facebookButton.onClick, FacebookClicked);
        EventDelegate.Add(twitterButton.onClick, TwitterClicked);
        EventDelegate.Add(redditButton.onClick, RedditClicked);
        EventDelegate.Add(emailButton.onClick, EmailClicked);
        EventDelegate.Add(closeButton.onClick, ClosedClicked);
    }

    public override void RemoveEventDelegates()
    {
        EventDelegate.Remove(facebookButton.onClick, FacebookClicked);
        EventDelegate.Remove(twitterButton.onClick, TwitterClicked);
        EventDelegate.Remove(redditButton.onClick, RedditClicked);
        EventDelegate.Remove(emailButton.onClick, EmailClicked);
        EventDelegate.Remove(closeButton.onClick, ClosedClicked);
    }

    /// <summary>
    /// Each link handler only calls Application.OpenURL with a fixed address. The overlay stays
    /// open afterwards.
    /// </summary>
    private void FacebookClicked()
    {
        Application.OpenURL("https://www.facebook.com/ExampleStudio");
    }

    private void TwitterClicked()
    {
        Application.OpenURL("https://twitter.com/examplestudio");
    }

    private void RedditClicked()
    {
        Application.OpenURL("http://www.reddit.com/r/ExampleStudioGame/");
    }

    private void EmailClicked()
    {
        Application.OpenURL("http://bit.ly/examplestudio-mail");
    }

    private void ClosedClicked()
    {
        // Closing only hides the overlay. No state is kept between showings.
        UIManager.instance.HideOverlay(this);
    }
}
