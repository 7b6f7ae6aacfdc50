/*
 * Holds the character's equipped items as EquipmentObjectLarge entries, grouped into one
 * AddInventorySection per category, and switches each section's add button from the points left.
 * Initialise builds the category-to-section map that the other methods index, so it has to run
 * first. Adding either rewrites an existing entry or clones the prefab into the category's
 * section, and removing destroys the entry. Refresh re-lays out the sections, the table and the
 * scroll view over two frames while the container is hidden.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class CharSlotSubScreen : GameSubScreen
{
	public UITable table;
	public UIScrollView scrollView;
	public EquipmentObjectLarge equipmentObjectPrefab;
	public List<AddInventorySection> equipmentSectionTables;

	private UIWidget container;

	protected Dictionary<EEquipmentCategory,AddInventorySection> equipmentSectionMap = new Dictionary<EEquipmentCategory,AddInventorySection>();

	public override void Initialise(GameScreen parentScreen)
	{
		base.Initialise(parentScreen);

		container = GetComponent<UIWidget>();

		foreach(AddInventorySection section in equipmentSectionTables)
		{
			// If two sections share a category, the later one wins in the map. Both are still
			// initialised, and both are cleared, because ClearEquipment walks the list and not the
			// map.
			equipmentSectionMap[section.sectionCategory] = section;
			section.Initialise();
		}
	}

	public override void SetActive(bool b)
	{
		base.SetActive(b);

		if(b) {
			Refresh();
		}
	}

	public override void Refresh()
	{
		// Coroutines cannot start on an inactive object, so a hidden screen lays out later, when
		// SetActive(true) calls Refresh.
		if(gameObject.activeInHierarchy)
			StartCoroutine(CoReposition());
	}

	private IEnumerator CoReposition()
	{
		// Alpha 0 keeps the half-arranged layout from being seen between frames; alpha is restored
		// once everything is repositioned.
		if(container != null)
			container.alpha = 0f;

		yield return null;
		foreach(AddInventorySection section in equipmentSectionMap.Values)
		{
			section.Reposition();
		}
		// Sections are repositioned one frame before the outer table, so the table arranges them
		// at their new sizes.
		yield return null;
		table.Reposition();
		scrollView.UpdateScrollbars();
		scrollView.UpdatePosition();

		if(container != null)
			container.alpha = 1f;
	}

	public void AddEquipment(PlayerEquipment equipment, EEquipmentCategory category, EquipmentObjectLarge selectedEquipment)
	{
		EquipmentObjectLarge newEquipment;
		if(selectedEquipment != null)
		{
			// Reusing an entry drops its old item from the player through Player.RemoveEquipment.
			// Adding the new item to the player is left to the caller.
			Player.RemoveEquipment(selectedEquipment.equipment);
			newEquipment = selectedEquipment;
		}
		else
		{
			GameObject clone = UnityEngine.Object.Instantiate(equipmentObjectPrefab.gameObject) as GameObject;
			newEquipment = clone.GetComponent<EquipmentObjectLarge>();

			// A category with no registered section throws KeyNotFoundException here.
			equipmentSectionMap[category].AddEquipment(newEquipment);
		}
		newEquipment.SetToggleGroup(1);
		if(Game.current.gameDifficulty == EDifficultyLevel.Classic) {
			newEquipment.SetDataClassic(equipment);
		}
		else {
			newEquipment.SetData(equipment);
		}
		selectedEquipment = null;
	}

	public void RemoveEquipment(EEquipmentCategory category, EquipmentObjectLarge selectedEquipment)
	{
		if(selectedEquipment != null)
		{
			equipmentSectionMap[category].RemoveEquipment(selectedEquipment);
			GameObject.Destroy(selectedEquipment.gameObject);
			selectedEquipment = null;
		}
	}

	public void ClearEquipment()
	{
		foreach(AddInventorySection section in equipmentSectionTables)
		{
			section.ClearEquipment();
		}
	}

	public void OnEquipmentSelected(PlayerEquipment equipment, EEquipmentCategory? category)
	{
		EEquipmentCategory index;
		string title = string.Empty;
		if(equipment.equipmentData.name.Contains("Chainsaw"))
		{
			index = equipment.category;
			title = "UI_Chainsaw";
		}
		else
		{
			if(category != null)
			{
				index = (EEquipmentCategory)category;
				title = "UI_" + ((EEquipmentCategory)category).ToString();
			}
			else
			{
				index = equipment.category;
				title = "UI_" + equipment.category.ToString();
			}
		}
	}

	private int EquipmentCategoryCount(List<PlayerEquipment> all, EEquipmentCategory cat)
	{
		int count = 0;
		foreach(PlayerEquipment e in all)
		{
			if(e.category == cat)
				count++;
		}
		return count;
	}

	public void UpdateAddButtons(int points)
	{
		List<PlayerEquipment> currentEquipment = Player.current.currentEquipment;
		List<PlayerEquipment> allEquipment = new List<PlayerEquipment>(Game.current.allEquipment);

		// Remove Chainsaw from list
		allEquipment.RemoveAll(e => e.equipmentData.name.Contains("Chainsaw"));
		// Remove already equipped from card
		allEquipment.RemoveAll(e => Player.HasEquipment(e.name));

		// These counts cover only items still available to add. A category whose items are all
		// equipped, or that holds only chainsaws, gets no active add button.
		int heavyCount = allEquipment.FindAll(e => e.category == EEquipmentCategory.Heavy).Count;
		int gunCount = allEquipment.FindAll(e => e.category == EEquipmentCategory.Gun).Count;
		int htHCount = allEquipment.FindAll(e => e.category == EEquipmentCategory.HtH).Count;
		int deviceCount = allEquipment.FindAll(e => e.category == EEquipmentCategory.Device).Count;
		int clothingCount = allEquipment.FindAll(e => e.category == EEquipmentCategory.Clothing).Count;

		// Heavy and Gun offer their add button only while GetSlots() is 0. Once filled, only
		// DisableButton(false) is called and SetButtonActive is left untouched.
		bool slotHeavy = equipmentSectionMap[EEquipmentCategory.Heavy].GetSlots() > 0;
		bool slotGun = equipmentSectionMap[EEquipmentCategory.Gun].GetSlots() > 0;

		if(slotHeavy == false)
		{
			equipmentSectionMap[EEquipmentCategory.Heavy].DisableButton(true);
			// Example: with 2 points left, an empty Heavy section stays inactive because it needs
			// 3, while an empty Gun section with unequipped guns becomes active (2 >= 2).
			equipmentSectionMap[EEquipmentCategory.Heavy].SetButtonActive(
				(points >= 3 && heavyCount > 0 && slotHeavy == false));
		}
		else
		{
			// Just keep it visible.
			equipmentSectionMap[EEquipmentCategory.Heavy].DisableButton(false);
		}

		if(slotGun == false)
		{
			equipmentSectionMap[EEquipmentCategory.Gun].DisableButton(true);
			equipmentSectionMap[EEquipmentCategory.Gun].SetButtonActive(
				(points >= 2 && gunCount > 0 && slotGun == false));
		}
		else
		{
			equipmentSectionMap[EEquipmentCategory.Gun].DisableButton(false);
		}
		
		// Hand-to-hand, Device and Clothing need just one point and one unequipped item, whatever
		// their sections already hold.
		equipmentSectionMap[EEquipmentCategory.HtH].SetButtonActive(points > 0 && htHCount > 0);
		equipmentSectionMap[EEquipmentCategory.Device].SetButtonActive(points > 0 && deviceCount > 0);
		equipmentSectionMap[EEquipmentCategory.Clothing].SetButtonActive(points > 0 && clothingCount > 0);
		equipmentSectionMap[EEquipmentCategory.Special].DisableButton(false);
		// Re-lays out the sections after the button states change.
		Refresh();
	}
}
