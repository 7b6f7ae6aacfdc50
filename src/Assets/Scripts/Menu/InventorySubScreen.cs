/*
 * Builds a flat scrolling list of equipment objects with no category sections. The list is rebuilt
 * in a coroutine when SetEquipment is called while the panel is active, and again each time the
 * panel is activated. Normal mode lists every non-hidden item and shows locked ones with a locked
 * look until their unlock stat reaches 1. Hidden mode leaves locked items out and uses the classic
 * display. Clicking an item fills the linked info panel and then runs the owner's callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InventorySubScreen : GameSubScreen
{
	public UILabelAutoTranslate titleAuto;

	public UITable equipmentListTable;
	public UIScrollView scrollView;

	public InfoSubScreen infoSubScreen;

	public EquipmentObjectLarge equipmentObjectPrefab;

	protected Action<PlayerEquipment> callbackEquipment;

	protected List<PlayerEquipment> equipment;

	/// <summary>
	/// Chooses which rebuild coroutine runs; SetEquipment sets it, and reactivation reuses it.
	/// </summary>
	protected bool isHidden = false;

	protected List<EquipmentObjectLarge> equipmentListObjects = new List<EquipmentObjectLarge>();

	public override void SetActive(bool b)
	{
		base.SetActive(b);

		if (b)
		{
			// Stops any running rebuild before starting another, so objects are not added twice.
			StopAllCoroutines();
			if (isHidden)
				StartCoroutine(CoSetEquipmentHidden());
			else
				StartCoroutine(CoSetEquipmentNormal());
		}
	}

	protected virtual void OnEquipmentClicked(PlayerEquipment pe)
	{
		if (infoSubScreen != null)
		{
			infoSubScreen.SetEquipment(pe);
			infoSubScreen.ShowSubScreen();
		}

		if (callbackEquipment != null)
		{
			callbackEquipment(pe);
		}
	}

	public virtual void RemoveCallbacks()
	{
		callbackEquipment = null;
	}

	public void SetEquipmentCallback(Action<PlayerEquipment> cbEquip)
	{
		callbackEquipment = cbEquip;
	}

	public void SetTitle(string titleTag)
	{
		titleAuto.SetTag(titleTag, true);
	}

	public void SetEquipment(List<PlayerEquipment> equipmentList, bool hidden)
	{
		equipment = equipmentList;
		isHidden = hidden;

		Debug.Log(gameObject.activeInHierarchy);

		if (gameObject.activeInHierarchy)
		{
			StopAllCoroutines();
			if (isHidden)
				StartCoroutine(CoSetEquipmentHidden());
			else
				StartCoroutine(CoSetEquipmentNormal());
		}
	}

	protected virtual IEnumerator CoSetEquipmentNormal()
	{
		Debug.Log("///////////////////");

		ClearEquipment();

		// Waits one frame so the destroyed objects are gone before the new ones are created and
		// laid out.
		yield return null;

		if (equipment.Count == 0) yield break;

		foreach (PlayerEquipment pe in equipment)
		{
			if (pe.equipmentData.hidden) continue;


			GameObject go = Instantiate(equipmentObjectPrefab.gameObject) as GameObject;
			EquipmentObjectLarge ob = go.GetComponent<EquipmentObjectLarge>();

			go.transform.parent = equipmentListTable.transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.localScale = Vector3.one;

			ob.SetToggleGroup(2);
			ob.SetEquipmentCallback(OnEquipmentClicked);

			// An item counts as unlocked once its stat, Unlock_ followed by the item name, is at
			// least 1; a value of 0 shows it locked.
			if (pe.locked && BravoVel.StatsAndAchievements.instance.GetIntStat("Unlock_" + pe.name) < 1)
			{
				ob.name = "CC_" + LocalisationManager.Text(pe.name);
				ob.SetDataLocked(pe);
			}
			else
			{
				ob.name = "BB_" + LocalisationManager.Text(pe.name);
				ob.SetData(pe);
			}

			equipmentListObjects.Add(ob);
		}

		Reposition();
	}

	protected virtual IEnumerator CoSetEquipmentHidden()
	{
		ClearEquipment();

		yield return null;

		if (equipment.Count == 0) yield break;

		foreach (PlayerEquipment pe in equipment)
		{
			if (pe.equipmentData.hidden) continue;

			if (pe.locked && BravoVel.StatsAndAchievements.instance.GetIntStat("Unlock_" + pe.name) < 1) continue;

			GameObject go = Instantiate(equipmentObjectPrefab.gameObject) as GameObject;
			EquipmentObjectLarge ob = go.GetComponent<EquipmentObjectLarge>();

			go.transform.parent = equipmentListTable.transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.localScale = Vector3.one;

			ob.SetToggleGroup(2);
			ob.SetEquipmentCallback(OnEquipmentClicked);
			ob.SetDataClassic(pe);

			equipmentListObjects.Add(ob);
		}

		Reposition();
	}

	public void ClearEquipment()
	{
		foreach (EquipmentObjectLarge go in equipmentListObjects)
		{
			Destroy(go.gameObject);
		}
		// The list is emptied so a later clear does not try to destroy objects that are already
		// gone.
		equipmentListObjects.Clear();
	}

	protected void Reposition()
	{
		equipmentListTable.Reposition();

		if (scrollView != null)
		{
			scrollView.UpdateScrollbars();
			scrollView.UpdatePosition();
			// After every rebuild, ResetPosition scrolls the view back to its start.
			scrollView.ResetPosition();
		}
	}
}
