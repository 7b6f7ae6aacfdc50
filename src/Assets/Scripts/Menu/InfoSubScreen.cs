/*
 * Shows the details of one item. SetEquipment rebinds the use and close buttons, then fills the
 * name, stat rows, description, upgrade slots and icon from a PlayerEquipment. Each stat row is
 * shown or hidden on its own and counted, and a no-stats placeholder appears when no row is shown.
 * The owning screen sets what the use button does through SetEquipmentCallback and SetButtonText,
 * and the button passes back the item last shown.
 */
using System;
using UnityEngine;

public class InfoSubScreen : GameSubScreen
{
	public UILabelAutoTranslate itemName;
	public UILabelAutoTranslate useButtonAuto;

	public UILabelAutoTranslate descriptionAuto;
	public UITexture itemIcon;

	public ItemValue armourValue;
	public ItemValue attackValue;
	public TooltipInfo attackTooltip;
	public ItemValue spreadValue;
	public ItemValue usesValue;
	public ItemValue electricalValue;

	public GameObject disabledObject;
	public UILabel disabledText;

	public UpgradeObject[] upgradeObjects;
	public UITable itemTable;

	public GameObject noItemObject;
	public UIButton useItemButton;
	public UIButton closeButton;

	public StatsSubScreen statsSubScreen;

	/// <summary>
	/// Either callback may be null: Use then does nothing, and Close only hides this panel and
	/// reshows the stats panel.
	/// </summary>
	protected Action<PlayerEquipment> callbackEquipment;
	protected Action callbackClose;
	protected PlayerEquipment equipment;

	public void SetEquipmentCallback(Action<PlayerEquipment> cbEquip)
	{
		callbackEquipment = cbEquip;
	}

	public void SetCloseCallback(Action cbClose)
	{
		callbackClose = cbClose;
	}

	public void RemoveCallbacks()
	{
		callbackEquipment = null;
		callbackClose = null;
	}

	protected void OnClickUse()
	{
		if (callbackEquipment != null)
		{
			callbackEquipment(equipment);
		}
	}

	protected void OnClickClose()
	{
		HideSubScreen();

		if (statsSubScreen != null)
		{
			statsSubScreen.ShowSubScreen();
		}

		if (callbackClose != null)
		{
			callbackClose();
		}
	}

	public void SetButtonText(string tag)
	{
		useButtonAuto.SetTag(tag, true);
	}

	public virtual void SetEquipment(PlayerEquipment pe)
	{
		// EventDelegate.Set replaces any earlier handler, so calling SetEquipment again does not
		// stack listeners.
		if (useItemButton != null)
			EventDelegate.Set(useItemButton.onClick, new EventDelegate.Callback(OnClickUse));
		if (closeButton != null)
			EventDelegate.Set(closeButton.onClick, new EventDelegate.Callback(OnClickClose));

		equipment = pe;
		Equipment eq = equipment.equipmentData;

		itemName.SetTag(pe.name, true);

		int values = 0;

		StatModifier sm = null;
		// Armour comes from an Arp stat modifier when the item has one and from apVal otherwise;
		// for example, apVal 0 with an Arp modifier of 2 still shows 2.
		if (pe.statModifiers != null)
		{
			sm = pe.statModifiers.Find(delegate (StatModifier s) { return s.name == EPlayerStat.Arp; });
		}

		if (pe.apVal > 0 || sm != null)
		{
			armourValue.gameObject.SetActive(true);
			armourValue.SetItem("Icon_AP", ((sm != null) ? sm.value : pe.apVal).ToString());
			values++;
		}
		else
		{
			armourValue.gameObject.SetActive(false);
		}

		if (pe.statModifiers != null)
		{
			// Hand-to-hand is preferred over marksmanship. When statModifiers is null, sm is still
			// null from above and the attack row hides.
			sm = pe.statModifiers.Find(delegate (StatModifier s) { return s.name == EPlayerStat.HtH; });
			if (sm == null)
			{
				sm = pe.statModifiers.Find(delegate (StatModifier s) { return s.name == EPlayerStat.Marksmanship; });
			}
		}

		if (sm != null)
		{
			attackValue.gameObject.SetActive(true);
			attackValue.SetItem(InterfaceManager.GetIcon(sm.name), sm.value.ToString());
			attackTooltip.LocalisationTag = InterfaceManager.GetTooltip(sm.name);
			values++;
		}
		else
		{
			attackValue.gameObject.SetActive(false);
		}

		if (pe.equipmentData.usesMax > 0)
		{
			usesValue.gameObject.SetActive(true);

			// Guns, heavy weapons and specials show ammo as uses over max, for example 3/6; other
			// items show only the uses count.
			if (pe.category == EEquipmentCategory.Gun || pe.category == EEquipmentCategory.Heavy || pe.category == EEquipmentCategory.Special)
			{
				usesValue.SetItem("Icon_Ammo", pe.uses.ToString() + "/" + pe.equipmentData.usesMax.ToString());
			}
			else
			{
				usesValue.SetItem("Icon_Uses", pe.uses.ToString());
			}
			values++;
		}
		else
		{
			usesValue.gameObject.SetActive(false);
		}

		if (pe.electric)
		{
			electricalValue.gameObject.SetActive(true);
			electricalValue.SetItem("Icon_Electricity", LocalisationManager.Text("UI_Electric"));
			values++;

			if (disabledObject != null)
			{
				// The disabled marker shows only for electric items, and only while their disabled
				// counter is above zero.
				disabledObject.SetActive(pe.disabled > 0);
				disabledText.text = pe.disabled.ToString();
			}
		}
		else
		{
			electricalValue.gameObject.SetActive(false);

			if (disabledObject != null)
				disabledObject.SetActive(false);
		}

		if (pe.spread)
		{
			spreadValue.gameObject.SetActive(true);
			spreadValue.SetItem("Icon_Spread", LocalisationManager.Text("UI_Spread"));
			values++;
		}
		else
		{
			spreadValue.gameObject.SetActive(false);
		}

		// values counts the stat rows switched on above; when it is zero, the placeholder takes
		// their place.
		noItemObject.SetActive(values == 0);

		descriptionAuto.SetTag(pe.equipmentData.description.GetLocalisedText(), true);


		for (int i = 0; i < upgradeObjects.Length; i++)
		{
			if (i < pe.appliedUpgrades.Count)
			{
				upgradeObjects[i].SetActive(true);
				upgradeObjects[i].SetUpgrade(pe.appliedUpgrades[i]);
			}
			else
			{
				upgradeObjects[i].SetActive(false);
			}
		}
		
		itemIcon.mainTexture = Resources.Load("Images/Equipment/" + eq.image) as Texture;
		// The table is flagged for a new layout because rows were switched on or off above.
		itemTable.repositionNow = true;
	}

	public void SetButtonActive(bool b)
	{
		if (useItemButton != null) useItemButton.gameObject.SetActive(b);
	}
}
