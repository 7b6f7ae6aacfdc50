/*
 * Equipment info sub-screen that switches between a normal view with icon and stats and a classic
 * view showing a generic description and the item's category name.
 */
using UnityEngine;

public class CharInfoSubScreen : InfoSubScreen
{
	public GameObject classicObject;
	public GameObject statsObject;

	public override void Initialise(GameScreen parentScreen)
	{
		base.Initialise(parentScreen);
		itemIcon.gameObject.SetActive(true);
		statsObject.SetActive(true);
		classicObject.SetActive(false);

		foreach(UpgradeObject uo in upgradeObjects)
		{
			uo.SetActive(false);
		}
	}

	public override void SetEquipment(PlayerEquipment pe)
	{
		base.SetEquipment(pe);
		itemIcon.gameObject.SetActive(true);
		statsObject.SetActive(true);
		classicObject.SetActive(false);
	}

	public void SetEquipmentClassic(PlayerEquipment pe)
	{
		// Base SetEquipment is not called, so the use and close buttons are hooked here.
		if (useItemButton != null)
		{
			EventDelegate.Set(useItemButton.onClick, new EventDelegate.Callback(OnClickUse));
		}
		if (closeButton != null)
		{
			EventDelegate.Set(closeButton.onClick, new EventDelegate.Callback(OnClickClose));
		}

		equipment = pe;

		descriptionAuto.SetTag("UI_Classic_Equipment_Description");
		// The name tag is UI_ plus the category, for example UI_Gun.
		itemName.SetTag("UI_" + pe.category.ToString());
		classicObject.SetActive(true);
		itemIcon.gameObject.SetActive(false);
		statsObject.SetActive(false);
	}
}
