/*
 * Shows a blessing: icon and background sprites from its image names, its translated name, and a
 * tooltip tagged TT_ plus the name.
 */
using UnityEngine;

public class BlessingValue : MonoBehaviour
{
	public UISprite icon;
	public UISprite background;
	public UILabelAutoTranslate auto;
	public TooltipInfo tooltip;

	public void SetBlessing(Equipment eq)
	{
		icon.spriteName = eq.image;
		background.spriteName = eq.image2;
		auto.SetTag(eq.name);
		tooltip.LocalisationTag = "TT_" + eq.name;
	}
}
