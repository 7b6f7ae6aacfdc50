/*
 * A reusable popup whose labels and button actions are set by the caller. SetUI fills in the text
 * and chooses whether the skip button shows. RegisterClickCallbacks then binds what the buttons
 * do.
 */
using UnityEngine;

public class TutorialPopupOverlay : GameScreen 
{
	[SerializeField]
	private UIButton okButton = null;
	[SerializeField]
	private UILabel okButtonLabel = null;
	
	[SerializeField]
	private UIButton skipButton = null;
	[SerializeField]
	private UILabel skipButtonLabel = null;

	[SerializeField]
	private UILabel titleLabel = null;
	[SerializeField]
	private UILabel descriptionLabel = null;


	public void SetUI(string okButtonLabelText, string titleLabelText, string descriptionLabelText,
		bool showSkipButton = false, string skipButtonLabelText = "")
	{
		this.okButtonLabel.text = okButtonLabelText;
		this.titleLabel.text = titleLabelText;
		this.descriptionLabel.text = descriptionLabelText;
		// The skip label is written even when the button is hidden. With the default argument it
		// becomes an empty string.
		this.skipButtonLabel.text = skipButtonLabelText;
		
		this.skipButton.gameObject.SetActive(showSkipButton);
	}

	public override void Initialise()
	{
		base.Initialise();
	}

	public void RegisterClickCallbacks(EventDelegate.Callback okButtonCallback, EventDelegate.Callback skipButtonCallback = null)
	{
		// EventDelegate.Set replaces any earlier callbacks on the ok button, so the popup can be
		// reused.
		EventDelegate.Set(this.okButton.onClick, okButtonCallback);

		// With no skip callback, whatever was registered before stays bound to the skip button.
		if(skipButtonCallback != null)
		{
			EventDelegate.Set(this.skipButton.onClick, skipButtonCallback);
		}
	}
}
