/*
 * Manages one equipment category's list of slots on the character creation screen, plus an add
 * button. Initialise must run first to hook the add button. Clicks on that button, or on any slot
 * added through AddEquipment, go to the creator screen's SetInventory along with this section's
 * category. Slots are kept in the slots list and parented under the table, and both ClearEquipment
 * and Reset destroy them.
 */
using System.Collections.Generic;
using UnityEngine;

public class AddInventorySection : MonoBehaviour
{
	public EEquipmentCategory sectionCategory;
	public GameObject buttonObject;
	public UIButton addButton;
	public GameObject addButtonPlusObject;
	public UILabelAutoTranslate addButtonAuto;

	public UITable table;

	private CharacterCreatorScreen charScreen;

	private List<EquipmentObjectLarge> slots = new List<EquipmentObjectLarge>();
	/// <summary>
	/// Feeds the GameObject names in AddEquipment; only Reset sets it back to zero.
	/// </summary>
	private int numSlots = 0;

	private CharacterCreatorScreen CharScreen
	{
		get
		{
			if (charScreen != null)
			{
				return charScreen;
			}
			// Looked up by screen name on first use and cached, so later reads reuse the field.
			charScreen = (CharacterCreatorScreen)UIManager.instance.GetScreen("CharacterCreation_PC_Panel");
			return charScreen;
		}
	}

	public void Initialise()
	{
		EventDelegate.Add(addButton.onClick, new EventDelegate.Callback(OnAddClicked));
	}

	private void OnAddClicked()
	{
		// Null means the add button was clicked, not an existing slot.
		CharScreen.SetInventory(sectionCategory, null);
	}

	private void OnEquipmentClicked(EquipmentObject ob)
	{
		// The cast yields null if the clicked object is not an EquipmentObjectLarge.
		CharScreen.SetInventory(sectionCategory, ob as EquipmentObjectLarge);
	}

	public void AddEquipment(EquipmentObjectLarge ob)
	{
		// The counter goes down, so the first slot is named ZZ_0000, the next ZZ_-0001, then
		// ZZ_-0002.
		ob.gameObject.name = "ZZ_" + numSlots.ToString("0000");
		numSlots--;
		ob.SetObjectCallback(OnEquipmentClicked);
		ob.transform.parent = table.transform;
		ob.transform.localPosition = Vector3.zero;
		ob.transform.localScale = Vector3.one;
		slots.Add(ob);
	}

	public void RemoveEquipment(EquipmentObjectLarge ob)
	{
		// The GameObject is not destroyed here and stays under the table; only its callbacks and
		// its list entry are removed.
		ob.RemoveCallbacks();
		slots.Remove(ob);
	}

	public void ClearEquipment()
	{
		foreach (EquipmentObjectLarge item in slots)
		{
			item.RemoveCallbacks();
			Destroy(item.gameObject);
		}
		slots.Clear();
	}

	public int GetSlots()
	{
		return slots.Count;
	}

	public void SetButtonActive(bool b)
	{
		addButton.isEnabled = b;
		addButtonPlusObject.SetActive(b);
		if (b)
		{
			addButtonAuto.SetTag("UI_Empty_Slot");
		}
		else
		{
			addButtonAuto.SetTag("UI_SlotUnavailable");
		}
		Reposition();
	}

	public void DisableButton(bool b)
	{
		buttonObject.SetActive(b);
	}

	public void Reset()
	{
		numSlots = 0;
		foreach (EquipmentObjectLarge slot in slots)
		{
			Destroy(slot.gameObject);
		}
		slots.Clear();
		SetButtonActive(true);
	}

	public void Reposition()
	{
		// Only sets a flag; the table lays itself out on its next update.
		table.repositionNow = true;
	}
}
