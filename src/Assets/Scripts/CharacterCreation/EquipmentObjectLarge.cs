/*
 * Large equipment tile with three display modes. SetData shows the item with up to items.Length
 * stat icons. SetDataClassic shows a mystery item labelled by its category. SetDataLocked shows
 * the item behind a lock with its button disabled. Each mode sets the locked overlay itself, and
 * SetData and SetDataClassic also set the classic overlay. The toggle can join a group so that
 * only one tile in the group stays selected.
 */
using System;
using UnityEngine;

public class EquipmentObjectLarge : EquipmentObject
{
	[SerializeField]
	protected ItemValue[] items;
	[SerializeField]
	protected UIToggle toggle;
	[SerializeField]
	protected GameObject lockedObject;
	[SerializeField]
	protected GameObject classicObject;
	[SerializeField]
	protected GameObject dragObject;

	protected Action<PlayerEquipment, bool> callbackToggled;

	public void SetToggleCallback(Action<PlayerEquipment, bool> cbToggled)
	{
		callbackToggled = cbToggled;
	}

	public override void SetData(PlayerEquipment eq)
	{
		base.SetData(eq);
		// Icons fill items in a fixed order (uses or ammo, positive stat modifiers, AP, spread)
		// and stop once the array is full. For example, with 3 items, an ammo gun with two
		// positive modifiers and AP 1 shows ammo and both modifiers, and AP is dropped.
		int index = 0;

		classicObject.SetActive(false);

		if (index < items.Length && eq.equipmentData.usesMax > 0)
		{
			if (eq.category == EEquipmentCategory.Gun || eq.category == EEquipmentCategory.Heavy || eq.category == EEquipmentCategory.Special)
			{
				items[index].SetItem("Icon_Ammo", eq.uses.ToString());
			}
			else
			{
				items[index].SetItem("Icon_Uses", eq.uses.ToString());
			}
			index++;
		}

		foreach (StatModifier sm in eq.statModifiers)
		{
			// Modifiers with a value of 0 or below get no icon.
			if (index < items.Length && eq.statModifiers.Count > 0 && sm.value > 0)
			{
				items[index].SetItem(InterfaceManager.GetIcon(sm.name), sm.value.ToString());
				index++;
			}
		}

		if (index < items.Length && eq.apVal > 0)
		{
			items[index].SetItem("Icon_AP", eq.apVal.ToString());
			index++;
		}

		if (index < items.Length && eq.spread)
		{
			items[index].SetItem("Icon_Spread2", string.Empty);
			index++;
		}

		// Hides every item past the filled ones, so leftovers from an earlier SetData are not
		// shown.
		for(int i = 0; i < items.Length; i++)
		{
			items[i].gameObject.SetActive(i < index);
		}

		if (!string.IsNullOrEmpty(eq.equipmentData.image))
		{
			textureEquipment.gameObject.SetActive(true);
			textureEquipment.mainTexture = Resources.Load("Images/Equipment/" + eq.equipmentData.image) as Texture;
		}

		lockedObject.SetActive(false);
	}

	public void SetDataClassic(PlayerEquipment eq)
	{
		equipment = eq;
		autoTitle.SetTag("UI_" + eq.category.ToString());

		classicObject.SetActive(true);
		foreach(ItemValue iv in items)
		{
			iv.gameObject.SetActive(false);
		}
		textureEquipment.gameObject.SetActive(true);
		textureEquipment.mainTexture = Resources.Load("Images/Equipment/Item_Mystery") as Texture;
		lockedObject.SetActive(false);

		// Base SetData is not called here, so the click handler is hooked separately.
		EventDelegate.Set(button.onClick, new EventDelegate.Callback(OnButtonClicked));
	}

	public void SetDataLocked(PlayerEquipment eq)
	{
		equipment = eq;
		autoTitle.SetTag(eq.name);

		if (!string.IsNullOrEmpty(eq.equipmentData.image))
		{
			textureEquipment.gameObject.SetActive(true);
			textureEquipment.mainTexture = Resources.Load("Images/Equipment/" + eq.equipmentData.image) as Texture;
		}

		foreach(ItemValue iv in items)
		{
			iv.gameObject.SetActive(false);
		}
		// No click handler is hooked and the button is disabled, so a locked tile cannot be
		// picked.
		button.isEnabled = false;
		lockedObject.SetActive(true);
	}

	public void SetToggleGroup(int gid)
	{
		toggle.group = gid;
	}

	public bool IsToggled()
	{
		return toggle.value;
	}

	public override void SetButtonState(bool b)
	{
		base.SetButtonState(b);
		if (dragObject != null)
		{
			// The drag object shows while the button is disabled and hides while it is enabled.
			dragObject.SetActive(!b);
		}
	}
}
