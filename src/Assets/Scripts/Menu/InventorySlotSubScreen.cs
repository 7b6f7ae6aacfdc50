/*
 * Builds a scrolling equipment list grouped into one section per category, with one item object
 * per PlayerEquipment. SetEquipment stores the list and rebuilds it in a coroutine when the panel
 * is active, and activating the panel rebuilds it too, so a list set while hidden appears once
 * shown. Clicking an item fills the linked info panel and then runs the owner's callback.
 * AddEquipment and RemoveEquipment change single items, creating or destroying the matching
 * section as needed and laying out the table again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InventorySlotSubScreen : GameSubScreen
{
	public UILabelAutoTranslate titleAuto;

	public UITable equipmentListTable;
	public UIScrollView scrollView;

	public InfoSubScreen infoSubScreen;

	public EquipmentObjectLarge equipmentObjectPrefab;
	public EquipmentSection equipmentSectionPrefab;

	protected Action<PlayerEquipment> callbackEquipment;

	protected List<PlayerEquipment> equipment;

	protected Dictionary<EEquipmentCategory, EquipmentSection> equipmentSectionObjects = new Dictionary<EEquipmentCategory, EquipmentSection>();

	protected bool usePointValues = false;
	/// <summary>
	/// Items costing more than this get their button turned off; the default of 100 applies when
	/// SetEquipment is given no points.
	/// </summary>
	protected int pointsRemaining = 100;

	public override void SetActive(bool b)
	{
		base.SetActive(b);

		if (b && gameObject.activeInHierarchy)
		{
			// Stops any rebuild already in progress so two rebuilds never add objects at the same
			// time.
			StopAllCoroutines();
			StartCoroutine(CoSetEquipment());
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

	public void SetEquipment(List<PlayerEquipment> playerEquipment, bool showPointValues = false, int points = 100)
	{
		equipment = playerEquipment;
		usePointValues = showPointValues;
		pointsRemaining = points;

		if (gameObject.activeInHierarchy)
		{
			StopAllCoroutines();
			StartCoroutine(CoSetEquipment());
		}
	}

	protected virtual IEnumerator CoSetEquipment()
	{
		ClearEquipment();

		// Waits one frame after destroying the old sections, since Unity's Destroy only takes
		// effect at the end of the frame.
		yield return null;

		if (equipment.Count == 0) yield break;

		foreach (PlayerEquipment pe in equipment)
		{
			// Hidden, broken and blessing items are never listed.
			if (pe.equipmentData.hidden) continue;
			if (pe.broken) continue;

			if (pe.category == EEquipmentCategory.Blessing) continue;

			AddEquipment(pe, false);
		}

		StartCoroutine(CoReposition());
	}

	private IEnumerator CoReposition(bool requireYield = false)
	{
		if (requireYield)
			yield return null;

		// Each section lays out its own items first; after a frame, the outer table stacks the
		// sections using their new sizes.
		foreach (EquipmentSection section in equipmentSectionObjects.Values)
		{
			section.Reposition();
		}

		yield return null;

		equipmentListTable.Reposition();

		if (scrollView != null)
		{
			scrollView.UpdateScrollbars();
			scrollView.UpdatePosition();
		}
	}

	public void ClearEquipment()
	{
		foreach (EquipmentSection section in equipmentSectionObjects.Values)
		{
			Destroy(section.gameObject);
		}
		equipmentSectionObjects.Clear();
	}

	public void AddEquipment(PlayerEquipment pe, bool reposition)
	{
		EquipmentSection section;
		if (!equipmentSectionObjects.ContainsKey(pe.category))
		{
			GameObject go = Instantiate(equipmentSectionPrefab.gameObject) as GameObject;
			section = go.GetComponent<EquipmentSection>();

			section.SetHeader(pe.category, usePointValues, Game.GetCategoryPointValue(pe.category));

			equipmentSectionObjects[pe.category] = section;

			go.transform.parent = equipmentListTable.transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.localScale = Vector3.one;
			// The name carries the fixed category order, for example Section_2 for guns, so a
			// name-sorted table lists HtH, Gun, Heavy, Device, Clothing, Special and then the
			// rest.
			go.name = "Section_" + GetCategoryPosition(pe.category);
		}
		else
		{
			section = equipmentSectionObjects[pe.category];
		}

		EquipmentObjectLarge ob = Instantiate(equipmentObjectPrefab.gameObject).GetComponent<EquipmentObjectLarge>();
		ob.SetToggleGroup(2);
		ob.SetData(pe);
		ob.SetEquipmentCallback(OnEquipmentClicked);
		ob.SetButtonState(pointsRemaining >= pe.cost);

		section.AddEquipmentObject(ob);

		if (reposition)
			StartCoroutine(CoReposition());
	}

	public void RemoveEquipment(PlayerEquipment pe, bool reposition)
	{
		if (!equipmentSectionObjects.ContainsKey(pe.category)) return;
		EquipmentSection section = equipmentSectionObjects[pe.category];
		section.RemoveEquipment(pe);
		// An emptied section is removed and destroyed, so a later AddEquipment for that category
		// builds a fresh one.
		if (section.GetEquipmentObjects().Count == 0)
		{
			equipmentSectionObjects.Remove(section.sectionCategory);
			Destroy(section.gameObject);
		}

		if (reposition)
			StartCoroutine(CoReposition(true));
	}

	public List<EquipmentObjectLarge> GetEquipmentObjects()
	{
		List<EquipmentObjectLarge> objects = new List<EquipmentObjectLarge>();
		foreach (EquipmentSection section in equipmentSectionObjects.Values)
		{
			objects.AddRange(section.GetEquipmentObjects());
		}

		return objects;
	}

	public static int GetCategoryPosition(EEquipmentCategory category)
	{
		switch (category)
		{
			case EEquipmentCategory.HtH: return 1;
			case EEquipmentCategory.Gun: return 2;
			case EEquipmentCategory.Heavy: return 3;
			case EEquipmentCategory.Device: return 4;
			case EEquipmentCategory.Clothing: return 5;
			case EEquipmentCategory.Special: return 6;
		}
		// Every other category sorts last.
		return 7;
	}
}
