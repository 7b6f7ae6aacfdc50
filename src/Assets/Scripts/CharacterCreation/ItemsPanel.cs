/*
 * Lists the player's usable equipment as HUD tiles in a scrolling table. SetEquipment rebuilds the
 * tiles from a list. Enabling the panel, or calling RefreshEquipment while it is active, lays the
 * table out again and resets the scroll position over the next two frames.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ItemsPanel : MonoBehaviour
{
	public EquipmentObjectHud prefabItem;
	public EquipmentObjectHud prefabItemMobile;
	public UIPanel panel;
	public UITable tableItems;
	public UIScrollView scrollView;
	
	public Action<PlayerEquipment> onEquipmentSelected;

	private List<EquipmentObjectHud> listItems = new List<EquipmentObjectHud>();

	void OnEnable()
	{
		RefreshEquipment();
	}

	public void SetEquipment(List<PlayerEquipment> equipment, Action<PlayerEquipment> callback)
	{
		ClearEquipment();
		foreach(PlayerEquipment eq in equipment)
		{
			// Disabled or broken items get no tile, so GetEquipment indexes the filtered tiles,
			// not the input list.
			if (eq.disabled > 0 || eq.broken)
			{
				continue;
			}
			EquipmentObjectHud eoh = NGUITools.AddChild(tableItems.gameObject, prefabItemMobile.gameObject).GetComponent<EquipmentObjectHud>();
			eoh.SetData(eq);
			eoh.SetEquipmentCallback(callback);
			listItems.Add(eoh);
			// Tiles start with their collider and button turned off.
			eoh.SetButtonState(false);
		}
	}

	public void ClearEquipment()
	{
		foreach(EquipmentObjectHud eoh in listItems)
		{
			Destroy(eoh.gameObject);
		}
		listItems.Clear();
	}

	public void RefreshEquipment()
	{
		// A coroutine cannot start on an inactive object; OnEnable refreshes once the object
		// becomes active.
		if (gameObject.activeInHierarchy) {
			StartCoroutine(CoRefresh());
		}
	}

	public PlayerEquipment GetEquipment(int i)
	{
		if (i < 0 || i >= listItems.Count)
		{
			return null;
		}
		return listItems[i].equipment;
	}

	private IEnumerator CoRefresh()
	{
		// Destroy takes effect at the end of the frame, so waiting keeps removed tiles out of the
		// layout.
		yield return null;
		panel.SetDirty();
		tableItems.Reposition();
		// The scroll view is reset only after the table's reposition has been applied.
		yield return null;
		scrollView.ResetPosition();
	}
}
