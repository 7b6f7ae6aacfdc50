using UnityEngine;
using System;
using BravoVel;

/// <summary>
/// A two-button confirm overlay. Each button or key action first hides the overlay and then runs
/// the callback given to SetCallbacks.
/// </summary>
public class ConfirmOverlay : GameScreen {
	// Inspector references
	public UIButton buttonCancel;                               // Inspector variable
	public UIButton buttonConfirm;                              // Inspector variable
	public UILabelAutoTranslate buttonCancelText;               // Inspector variable
	public UILabelAutoTranslate buttonConfirmText;              // Inspector variable
	public UILabelAutoTranslate msgTitle;                       // Inspector variable
	public UILabelAutoTranslate msgText;                        // Inspector variable
	
	// Private members
	protected System.Action onClickAccept = null;			// Action to call when Accept selected
	protected System.Action onClickCancel = null;			// Action to call when Cancel selected
	
	/// <summary>
	/// Add event delegates to the UI view elements in the inspector to call
	/// this class's functions on event
	/// </summary>
	
	public override void AddEventDelegates()
	{
		base.AddEventDelegates();
		
		// Add delegate to call OnClickAccept function on button Confirm click
		EventDelegate.Add(buttonConfirm.onClick, OnClickAccept);
		
		// Add delegate to call OnClickCancel function on button Cancel click
		EventDelegate.Add(buttonCancel.onClick, OnClickCancel);
		
		// These listeners are tied to this gameObject, and RemoveEventDelegates must remove them
		// with the same action name, handler and object.
		ActionManager.instance.AddListener ("A_Accept", OnKeyAccept, this.gameObject);
		ActionManager.instance.AddListener ("A_Cancel", OnKeyCancel, this.gameObject);
	}

	public override void RemoveEventDelegates () {
		base.RemoveEventDelegates ();

		EventDelegate.Remove (buttonConfirm.onClick, OnClickAccept);
		EventDelegate.Remove (buttonCancel.onClick, OnClickCancel);
		
		ActionManager.instance.RemoveListener ("A_Accept", OnKeyAccept, this.gameObject);
		ActionManager.instance.RemoveListener ("A_Cancel", OnKeyCancel, this.gameObject);
	}

	/// <summary>
	/// A label reference left empty in the inspector is skipped, so an overlay without a title or
	/// body text still shows.
	/// </summary>
	public void ShowLocalised(string title, string body, string buttonCancel, string buttonConfirm) {
		if (msgTitle != null) {
			msgTitle.SetTag (title, true);
		}
		if (msgText != null) {
			msgText.SetTag (body, true);
		}
		if (buttonCancelText != null) {
			buttonCancelText.SetTag (buttonCancel, true);
		}
		if (buttonConfirmText != null) {
			buttonConfirmText.SetTag (buttonConfirm, true);
		}

		UIManager.instance.ShowOverlay (this);
	}
	
	/// <summary>
	/// Either callback may be null, and its button then only hides the overlay. Callbacks stay set
	/// for later showings until they are replaced here.
	/// </summary>
	public void SetCallbacks (Action cbAccept, Action cbCancel) {
		onClickAccept = cbAccept;
		onClickCancel = cbCancel;
	}
	
	// Handle events
	
	protected void OnClickAccept() {
		// The overlay is hidden before the callback runs, so a callback that shows this overlay
		// again is not hidden straight away.
		UIManager.instance.HideOverlay (this);
		if (onClickAccept != null) {
			onClickAccept ();
		}
	}
	
	protected void OnClickCancel() {
		UIManager.instance.HideOverlay (this);
		if (onClickCancel != null) {
			onClickCancel();
		}
	}
	
	protected void OnKeyAccept(ActionManager.ActionType type){
		// Only the down phase counts, so holding or releasing the key does not accept a second
		// time.
		if (type == ActionManager.ActionType.Down) {
			OnClickAccept ();
		}
	}
	
	protected void OnKeyCancel(ActionManager.ActionType type){
		if (type == ActionManager.ActionType.Down) {
			OnClickCancel ();
		}
	}
}
