using UnityEngine;

public class TooltipInfo : MonoBehaviour
{
	public string LocalisationTag;
	public GameObject target;

	// NGUI sends OnTooltip to the hovered widget: show the localised text in the target panel, or in NGUI's tooltip.
	void OnTooltip(bool show)
	{
		string text = show && !string.IsNullOrEmpty(LocalisationTag) ? LocalisationManager.Text(LocalisationTag) : null;
		if (target == null)
		{
			UITooltip.ShowText(text);
			return;
		}
		UILabel label = target.GetComponentInChildren<UILabel>(true);
		if (label != null)
			label.text = text;
		target.SetActive(text != null);
	}
}
