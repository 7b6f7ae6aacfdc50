/*
 * Shows an event popup with a translated title and body, plus either a loaded texture or an atlas
 * sprite. The two Set methods fill it in before it is shown. Callers may set the ResetInterface
 * and SetupInterface flags. When the exit button is clicked, those flags, along with any tutorial
 * module passed in, decide whether the game interface is built, re-enabled and given a tutorial
 * check. After that, all three are cleared.
 */
using BravoVel;
using UnityEngine;
using System;

public class GameEventOverlay : GameScreen
{
	public UILabelAutoTranslate autoTitle;
	public UILabelAutoTranslate autoText;

	public UITexture texture;
	public UISprite sprite;
	public UIButton button;

	private string tutorialModule = null;
	/// <summary>
	/// Both flags are read only in OnClickExit and are reset to false there, so callers must set
	/// them again for each showing.
	/// </summary>
	public bool ResetInterface { get { return resetInterface; } set { resetInterface = value; } }
	public bool SetupInterface { get { return setupInterface; } set { setupInterface = value; } }

	private bool resetInterface = false;
	private bool setupInterface = false;

	public override void AddEventDelegates ()
	{
		base.AddEventDelegates ();
		EventDelegate.Add (this.button.onClick, OnClickExit);
	}

	public override void RemoveEventDelegates ()
	{
		base.RemoveEventDelegates ();
		EventDelegate.Remove (this.button.onClick, OnClickExit);
	}

	public void SetOverlayTexture (string title, string text, string texpath, string tutorial = null)
	{
		this.autoTitle.SetTag (title, true);
		this.autoText.SetTag (text, true);

		this.texture.gameObject.SetActive (true);
		this.sprite.gameObject.SetActive (false);

		this.tutorialModule = tutorial;

		// An `as` cast yields null if the path is missing or the loaded asset is not a Texture,
		// which leaves the texture empty.
		texture.mainTexture = Resources.Load (texpath) as Texture;
	}

	public void SetOverlaySprite (string title, string text, string spritename, string tutorial = null)
	{
		this.autoTitle.SetTag (title, true);
		this.autoText.SetTag (text, true);

		this.sprite.gameObject.SetActive (true);
		this.texture.gameObject.SetActive (false);
		this.tutorialModule = tutorial;
		this.sprite.spriteName = spritename;
	}

	/// <summary>
	/// Swaps only the picture to a sprite. Title, text and the pending tutorial module keep
	/// whatever the last Set call gave them.
	/// </summary>
	public void SetTutorial (string spritename)
	{
		this.sprite.gameObject.SetActive (true);
		this.texture.gameObject.SetActive (false);

		this.sprite.spriteName = spritename;
	}

	private void OnClickExit ()
	{
		UIManager.instance.HideOverlay (this);

		// A setup exit builds the interface and starts the game before the shared step below turns
		// interface objects on.
		if (this.setupInterface)
		{
			InterfaceManager.instance.Initialise ();
			Main.instance.GameSetActive (true);
		}

		if (this.setupInterface || this.resetInterface)
		{
			InterfaceManager.instance.SetInterfaceObjectState (true);

			if (!String.IsNullOrEmpty (this.tutorialModule))
			{
				// The condition always returns true, so the named module is checked whenever one
				// was supplied.
				TutorialSystem.CheckModule (() => true, this.tutorialModule);
			}
		}

		// Clearing here stops the flags and module from carrying over to the next time the popup
		// is reused.
		this.setupInterface = false;
		this.resetInterface = false;
		this.tutorialModule = null;
	}

	public void AddTextParams (string tag, string replacement, bool autoTranslate = true)
	{
		// The autoTranslate argument only decides whether the text is re-translated right away
		// after the parameter is added.
		autoText.AddParams (tag, replacement, true);

		if (autoTranslate)
		{
			autoText.AutoTranslate (true);
		}
	}

}
