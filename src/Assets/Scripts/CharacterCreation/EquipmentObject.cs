/*
 * Base clickable equipment tile. SetData stores the item, sets its title and hooks the button.
 * Each click passes the item and the tile itself to whichever callbacks are set. Subclasses
 * override SetData, the click handler and SetButtonState to add their own display.
 */
using System;
using UnityEngine;

public class EquipmentObject : MonoBehaviour
{
	[SerializeField]
	protected UITexture textureEquipment;
	[SerializeField]
	protected UILabelAutoTranslate autoTitle;
	[SerializeField]
	protected UIButton button;

	internal PlayerEquipment equipment;

	protected Action<PlayerEquipment> callbackEquipment;
	protected Action<EquipmentObject> callbackObject;

	public void SetEquipmentCallback(Action<PlayerEquipment> cbEquip)
	{
		callbackEquipment = cbEquip;
	}

	public void SetObjectCallback(Action<EquipmentObject> cbObject)
	{
		callbackObject = cbObject;
	}

	public virtual void SetData(PlayerEquipment eq)
	{
		equipment = eq;
		autoTitle.SetTag(eq.name);

		// Set replaces any earlier handler, so calling SetData again does not stack clicks.
		EventDelegate.Set(button.onClick, new EventDelegate.Callback(OnButtonClicked));
	}

	public virtual void RemoveCallbacks()
	{
		// The button handler stays hooked, but clicks no longer reach either callback.
		callbackEquipment = null;
		callbackObject = null;
	}

	protected virtual void OnButtonClicked()
	{
		if (callbackEquipment != null)
		{
			callbackEquipment(equipment);
		}
		if (callbackObject != null)
		{
			callbackObject(this);
		}
	}

	public virtual void SetButtonState(bool b)
	{
		button.isEnabled = b;
	}
}
