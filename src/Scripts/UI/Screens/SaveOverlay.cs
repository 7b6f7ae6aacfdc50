/*
 * Lists slotNum save slots, named "Save 1", "Save 2" and so on, each with its stored metadata, on
 * every activation. It remembers the slot last clicked and saves to it or deletes it, asking for
 * confirmation where needed. Cancel, escape and a finished save all close the overlay and reload
 * the stored breadcrumb.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SaveOverlay : GameScreen
{
	public int slotNum = 5;
	public UITable table;
	public UIButton buttonCancel;
	public UIButton buttonDelete;
	public UIButton buttonAccept;

	public SaveButton prefabSaveButton;
	/// <summary>
	/// Slot last clicked, set through the SetSaveSlot callback; Accept and Delete do nothing while
	/// it is null.
	/// </summary>
	protected SaveButton saveButton;

	protected List<SaveButton> saveObjects = new List<SaveButton>();

	public override void AddEventDelegates()
	{
		EventDelegate.Add(buttonAccept.onClick, OnClickedAccept);
		EventDelegate.Add(buttonCancel.onClick, OnClickedCancel);
		EventDelegate.Add(buttonDelete.onClick, OnClickedDelete);
		ActionManager.instance.AddListener("A_Cancel", OnEscapeButtonClick, gameObject);
	}

	public override void RemoveEventDelegates()
	{
		EventDelegate.Remove(buttonAccept.onClick, OnClickedAccept);
		EventDelegate.Remove(buttonCancel.onClick, OnClickedCancel);
		EventDelegate.Remove(buttonDelete.onClick, OnClickedDelete);
		ActionManager.instance.RemoveListener("A_Cancel", OnEscapeButtonClick, gameObject);
	}

	public override void SetActive(bool b)
	{
		base.SetActive(b);

		if(b)
		{
			// Buttons are created only for slots not yet built and are reused on later openings,
			// so opening twice with slotNum 5 keeps five buttons.
			for (int i=0; i<slotNum; i++)
			{
				SaveButton sb = null;
				if(i>=saveObjects.Count)
				{
					sb = NGUITools.AddChild(table.gameObject, prefabSaveButton.gameObject).GetComponent<SaveButton>();
					saveObjects.Add(sb);
				}
				else
				{
					sb = saveObjects[i];	
				}
				string slotName = "Save " + (i+1);
				sb.SetSaveData(slotName, Game.LoadMeta(slotName), SetSaveSlot);
			}
			table.Reposition();
		}
	}

	protected void SetSaveSlot(SaveButton btn)
	{
		saveButton = btn;
	}

	protected virtual void OnClickedAccept()
	{
		if(saveButton == null)
			return;

		// A slot without a valid save is written at once; an existing save first asks for
		// confirmation to overwrite.
		if(!SaveLoad.IsValid(saveButton.saveName))
		{
			DoSave();
		}
		else
		{
			ConfirmSubScreen screen = (ConfirmSubScreen)UIManager.instance.GetOverlay("Sub_Confirm_Standard");
			screen.SetCallbacks(DoSave, null);
			screen.ShowLocalised("Menu_SaveGame_Title", "Menu_Overwrite_Confirm", "Menu_Confirm_No", "Menu_Confirm_Yes");
		}
	}

	void DoSave()
	{
		Debug.Log(saveButton.saveName);
		// The date stamp uses the current culture's short date format.
		Game.SaveGame(saveButton.saveName, DateTime.Now.ToShortDateString(), Game.saveStateGame, Game.saveStatePlayer);
		UIManager.instance.HideOverlay(this, -1);
		UIManager.instance.ReloadBreadCrumb();
	}

	void OnEscapeButtonClick(ActionManager.ActionType type)
	{
		if(type == ActionManager.ActionType.KeyUp)
			OnClickedCancel();
	}

	protected void OnClickedCancel()
	{
		UIManager.instance.HideOverlay(this, -1);
		UIManager.instance.ReloadBreadCrumb();
	}

	protected void OnClickedDelete()
	{
		if(saveButton == null)
			return;

		ConfirmSubScreen screen = (ConfirmSubScreen)UIManager.instance.GetOverlay("Sub_Confirm_Standard");
		screen.SetCallbacks(DoDelete, null);
		screen.ShowLocalised("Menu_Delete", "Menu_Delete_Confirm", "Menu_Confirm_No", "Menu_Confirm_Yes");
	}

	void DoDelete()
	{
		Game.DeleteGame (saveButton.saveName);
		// Null metadata redraws the button as an empty slot, and the same button stays selected.
		saveButton.SetSaveData(saveButton.saveName, null, SetSaveSlot);
	}
}
