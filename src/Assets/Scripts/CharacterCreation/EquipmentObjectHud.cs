/*
 * HUD variant of the equipment tile that adds a tooltip, a sprite or texture icon, and ammo or
 * uses and clip counters built from the item's data.
 */
using UnityEngine;

public class EquipmentObjectHud : EquipmentObject
{
	[SerializeField]
	protected ItemValue itemAmmo;
	[SerializeField]
	protected ItemValue itemClips;
	[SerializeField]
	protected UISprite spriteEquipment;
	[SerializeField]
	protected TooltipInfo tooltip;

	public override void SetData(PlayerEquipment eq)
	{
		base.SetData(eq);

		if (tooltip != null)
		{
			tooltip.LocalisationTag = "TT_" + eq.name;
		}

		// Blessings draw a sprite by name from the atlas, while every other category loads a
		// texture from Resources, so only one of the two objects is active.
		if (eq.category == EEquipmentCategory.Blessing)
		{
			textureEquipment.gameObject.SetActive(false);
			spriteEquipment.gameObject.SetActive(true);
			spriteEquipment.spriteName = eq.equipmentData.image;
			spriteEquipment.MarkAsChanged();
		}
		else
		{
			textureEquipment.mainTexture = Resources.Load("Images/Equipment/" + eq.equipmentData.image) as Texture;
			spriteEquipment.gameObject.SetActive(false);
			textureEquipment.gameObject.SetActive(true);
		}

		// Counters show only for positive values: usesMax 0 hides the ammo item, and clips 0 hides
		// the clip item.
		itemAmmo.gameObject.SetActive(eq.equipmentData.usesMax > 0);
		if (eq.equipmentData.usesMax > 0)
		{
			// Gun, Heavy and Special show an ammo icon; any other category with uses shows a uses
			// icon.
			if (eq.equipmentData.category == EEquipmentCategory.Gun || eq.equipmentData.category == EEquipmentCategory.Heavy || eq.equipmentData.category == EEquipmentCategory.Special)
			{
				itemAmmo.SetItem("Icon_Ammo", eq.uses.ToString());
			}
			else
			{
				itemAmmo.SetItem("Icon_Uses", eq.uses.ToString());
			}
		}

		itemClips.gameObject.SetActive(eq.clips > 0);
		if (eq.clips > 0)
		{
			itemClips.SetItem("Weapon_Selection_Clip_Icon", eq.clips.ToString());
		}
	}

	protected override void OnButtonClicked()
	{
		base.OnButtonClicked();
		// Runs after the base callbacks have been invoked for this click.
		InterfaceManager.instance.PlayNextAnimation();
	}

	public override void SetButtonState(bool b)
	{
		// Turns off the collider and the UIButton component directly rather than isEnabled, so the
		// tile takes no clicks.
		collider.enabled = b;
		button.enabled = b;
	}
}
