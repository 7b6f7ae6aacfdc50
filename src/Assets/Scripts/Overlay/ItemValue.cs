/*
 * Sets an icon sprite and, if a label is assigned, the label's text.
 */
using UnityEngine;

public class ItemValue : MonoBehaviour
{
	public UISprite icon;
	public UILabel label;

	public void SetItem(string iconName, string labelVal)
	{
		icon.spriteName = iconName;
		if (label != null)
		{
			label.text = labelVal;
		}
	}
}
