/*
 * Shows the items that can go in one equipment slot and greys out those already owned or too
 * costly. The owning screen supplies the cost of the item being replaced and the points left, and
 * the "none" button calls back to remove the current item.
 */
using UnityEngine;
using System;
using System.Collections;

public class CharInventorySubScreen : InventorySubScreen
{
	public UIButton noneObject;
	public GameObject buttonObject;

	protected Action callbackRemove;

	private int currentItemCost = 0;
	private int currentPoints = 0;

	public override void Initialise(GameScreen parentScreen)
	{
		base.Initialise(parentScreen);

		EventDelegate.Set(noneObject.onClick, OnNoneClicked);
	}

	public override void SetActive(bool b)
	{
		base.SetActive(b);
		if(b) {
			StartCoroutine(CoSetDisabledStates());
			if(scrollView != null)
				scrollView.ResetPosition();
		}
	}

	public override void RemoveCallbacks()
	{
		callbackEquipment = null;
		callbackRemove = null;
	}

	public void SetRemoveCallback(Action cbRemove)
	{
		this.callbackRemove = cbRemove;
	}

	public void SetButtonState(bool requiresNone)
	{
		buttonObject.SetActive(requiresNone);
	}

	protected void OnNoneClicked()
	{
		if(callbackRemove != null)
			callbackRemove();
	}

	public void SetDisabledStates(int itemCost, int points)
	{
		this.currentItemCost = itemCost;
		this.currentPoints = points;
		// While inactive, only the values are stored; SetActive(true) reapplies them through the
		// same coroutine.
		if(gameObject.activeInHierarchy)
			StartCoroutine(CoSetDisabledStates());
	}

	protected IEnumerator CoSetDisabledStates()
	{
		yield return null;
		foreach(EquipmentObjectLarge eo in equipmentListObjects)
		{
			PlayerEquipment pe = eo.equipment;
			
			if(Player.HasEquipment(pe.name))
			{
				eo.SetButtonState(false);
				continue;
			}
			
			// The cost of the item being replaced counts as credit. With 3 points left and a
			// 2-point item in the slot, a 5-point choice stays enabled (5 - 2 = 3 <= 3) and a
			// 6-point one does not.
			eo.SetButtonState((pe.cost - currentItemCost) <= currentPoints);
		}
	}
}
