/*
 * Holds one category's equipment tiles under a table, with a translated header and an optional
 * points figure. Tiles come in through AddEquipmentObject and leave through RemoveEquipmentObject,
 * RemoveEquipment or Clear, each of which destroys the GameObject.
 */
using System.Collections.Generic;
using UnityEngine;

public class EquipmentSection : MonoBehaviour
{
	[SerializeField]
	protected UILabelAutoTranslate autoHeader;
	[SerializeField]
	protected UITable table;
	[SerializeField]
	protected UILabel pointsLabel;
	[SerializeField]
	protected GameObject pointsObject;

	public EEquipmentCategory sectionCategory;

	private List<EquipmentObjectLarge> slots = new List<EquipmentObjectLarge>();

	public void SetHeader(EEquipmentCategory category, bool usePoints, int pointValue = 0)
	{
		sectionCategory = category;
		// The header tag is UI_ plus the category name, for example UI_Gun for Gun.
		autoHeader.SetTag("UI_" + category.ToString());
		pointsObject.SetActive(usePoints);
		if (usePoints)
		{
			pointsLabel.text = pointValue.ToString();
		}
	}

	public void AddEquipmentObject(EquipmentObjectLarge ob)
	{
		ob.transform.parent = table.transform;
		ob.transform.localPosition = Vector3.zero;
		ob.transform.localScale = Vector3.one;
		slots.Add(ob);
	}

	public void RemoveEquipmentObject(EquipmentObjectLarge ob)
	{
		slots.Remove(ob);
		Destroy(ob.gameObject);
	}

	public void RemoveEquipment(PlayerEquipment pe)
	{
		// Matches on equipment name and removes only the first tile with that name.
		EquipmentObjectLarge ob = slots.Find(e => e.equipment.name == pe.name);
		RemoveEquipmentObject(ob);
	}

	public int GetSlots()
	{
		return slots.Count;
	}

	public void Clear()
	{
		foreach(EquipmentObjectLarge ob in slots)
		{
			Destroy(ob.gameObject);
		}
		slots.Clear();
	}

	public void Reposition()
	{
		table.Reposition();
	}

	public List<EquipmentObjectLarge> GetEquipmentObjects()
	{
		// This is the live list, so any change the caller makes changes the section's slots.
		return slots;
	}
}
