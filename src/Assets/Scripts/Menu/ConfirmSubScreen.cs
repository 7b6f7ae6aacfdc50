/*
 * A yes/no dialog. ShowLocalised fills the title, body and both button labels from localisation
 * tags and shows the dialog as an overlay. SetCallbacks stores what to run for each answer. A
 * button click and a press of the accept or cancel action lead to the same handlers: each hides
 * the overlay first and then runs its stored callback if one is set.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class ConfirmSubScreen : GameScreen
{
	public UIButton buttonCancel;
	public UIButton buttonConfirm;
	public UILabelAutoTranslate buttonCancelText;
	public UILabelAutoTranslate buttonConfirmText;

	public UILabelAutoTranslate msgTitle;
	public UILabelAutoTranslate msgText;

	protected Action onClickAccept;
	protected Action onClickCancel;


	public override void AddEventDelegates()
	{
		base.AddEventDelegates();

		EventDelegate.Add(buttonConfirm.onClick, OnClickAccept);
		EventDelegate.Add(buttonCancel.onClick, OnClickCancel);

		// These listeners are tied to this gameObject, so RemoveEventDelegates must remove them
		// with the same action name, handler and object.
		ActionManager.instance.AddListener("A_Accept", OnKeyAccept, gameObject);
		ActionManager.instance.AddListener("A_Cancel", OnKeyCancel, gameObject);
	}

	public override void RemoveEventDelegates()
	{
		base.RemoveEventDelegates();

		EventDelegate.Remove(buttonConfirm.onClick, OnClickAccept);
		EventDelegate.Remove(buttonCancel.onClick, OnClickCancel);

		ActionManager.instance.RemoveListener("A_Accept", OnKeyAccept, gameObject);
		ActionManager.instance.RemoveListener("A_Cancel", OnKeyCancel, gameObject);
	}

	public void ShowLocalised(string title, string body, string buttonCancel, string buttonConfirm)
	{
		if (msgTitle != null) msgTitle.SetTag(title, true);
		if (msgText != null) msgText.SetTag(body, true);

		if (buttonCancelText != null) buttonCancelText.SetTag(buttonCancel, true);
		if (buttonConfirmText != null) buttonConfirmText.SetTag(buttonConfirm, true);

		UIManager.instance.ShowOverlay(this);
	}

	public void SetCallbacks(Action cbAccept, Action cbCancel)
	{
		onClickAccept = cbAccept;
		onClickCancel = cbCancel;
	}

	protected void OnClickAccept()
	{
		// The overlay is hidden before the callback runs, so a callback that shows this same
		// dialog again is not undone straight afterwards.
		UIManager.instance.HideOverlay(this);

		if (onClickAccept != null)
		{
			onClickAccept();
		}
	}

	protected void OnClickCancel()
	{
		UIManager.instance.HideOverlay(this);

		if (onClickCancel != null)
		{
			onClickCancel();
		}
	}

	protected void OnKeyAccept(ActionManager.ActionType type)
	{
		// Only the press-down phase answers the dialog, so one key press triggers one answer and
		// not one for each phase.
		if (type == ActionManager.ActionType.Down)
		{
			OnClickAccept();
		}
	}

	protected void OnKeyCancel(ActionManager.ActionType type)
	{
		if (type == ActionManager.ActionType.Down)
		{
			OnClickCancel();
		}
	}
}
