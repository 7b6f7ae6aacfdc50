/*
 * Fills an equipment info panel with the item's translated name and, when its data names an image,
 * a texture loaded from Resources under Images/Equipment; an empty image name leaves the previous
 * texture in place.
 */
using UnityEngine;

public class EquipmentInfo : MonoBehaviour
{
	[SerializeField]
	protected UITexture textureEquipment;
	[SerializeField]
	protected UILabelAutoTranslate autoTitle;
	[SerializeField]
	protected UILabelAutoTranslate autoHit;
	[SerializeField]
	protected UILabelAutoTranslate autoArp;
	[SerializeField]
	protected UILabelAutoTranslate autoAmmoCurrent;
	[SerializeField]
	protected UILabelAutoTranslate autoAmmoMax;

	public void SetData(PlayerEquipment eq)
	{
		autoTitle.SetTag(eq.name);
		if (!string.IsNullOrEmpty(eq.equipmentData.image))
		{
			textureEquipment.mainTexture = Resources.Load("Images/Equipment/" + eq.equipmentData.image) as Texture;
		}
	}
}
