/*
 * Shows a translated header label and collects equipment objects under its table, re-parenting
 * each with zeroed position and unit scale.
 */
using System.Collections.Generic;
using UnityEngine;

public class EquipmentHeader : MonoBehaviour
{
	[SerializeField]
	protected UITable tableEquipment;
	[SerializeField]
	protected UILabelAutoTranslate autoHeader;

	public List<EquipmentObject> equipment = new List<EquipmentObject>();

	public void SetData(string headerName)
	{
		autoHeader.SetTag(headerName);
	}

	public void AddEquipment(EquipmentObject eo, bool reposition = false)
	{
		equipment.Add(eo);
		eo.transform.parent = tableEquipment.transform;
		eo.transform.localPosition = Vector3.zero;
		eo.transform.localScale = Vector3.one;
		// Pass false while adding many items, then call Reposition once at the end.
		if (reposition)
		{
			Reposition();
		}
	}

	public void Reposition()
	{
		tableEquipment.Reposition();
	}
}
