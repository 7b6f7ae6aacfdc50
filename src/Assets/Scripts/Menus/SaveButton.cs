/*
 * Shows one save slot on a button, either as empty or with the save's stats taken from its
 * metadata, and passes itself to the callback when clicked.
 */
using System;
using UnityEngine;

public class SaveButton : MonoBehaviour
{
	public UIButton button;
	public UILabel labelSlot;
	public UILabel labelCardNumber;
	public UILabel labelDeckNumber;
	public UILabel labelHealth;
	public UILabel labelGameTime;
	public UILabel labelSaveTime;
	public GameObject emptyObject;
	public GameObject statsObject;

	protected Action<SaveButton> callback;
	public string saveName;

	public void SetSaveData(string slotName, SaveMeta meta, Action<SaveButton> cb)
	{
		callback = cb;
		saveName = slotName;
		labelSlot.text = saveName;
		EventDelegate.Set(button.onClick, new EventDelegate.Callback(OnSaveClicked));

		// A null meta marks an empty slot; the slot name and click handler are already set, so
		// empty slots stay clickable.
		if (meta == null)
		{
			emptyObject.SetActive(true);
			statsObject.SetActive(false);
			return;
		}
		emptyObject.SetActive(false);
		statsObject.SetActive(true);

		labelCardNumber.text = meta.cardsRemaining;
		labelDeckNumber.text = meta.deckIndex;
		labelHealth.text = meta.currentWounds;
		labelSaveTime.text = meta.saveDate;
		labelGameTime.text = meta.timeRemaining;
	}

	private void OnSaveClicked()
	{
		if (callback != null)
		{
			callback(this);
		}
	}
}
