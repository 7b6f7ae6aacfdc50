/*
 * Shows one buff's icon, remaining duration and tooltip; UpdateStatus refreshes the duration
 * alone.
 */
using UnityEngine;

public class PlayerStatusObject : MonoBehaviour
{
	public string buffName;
	public UISprite icon;
	public UILabel duration;
	public TooltipInfo tooltip;

	public void SetStatus(PlayerBuff buff, GameObject overrideTooltip = null)
	{
		buffName = buff.name;
		icon.spriteName = buff.buff.buffDisplay.ToString();
		// A negative duration shows no number, so -1 leaves the label empty.
		duration.text = buff.durationRemaining < 0 ? string.Empty : buff.durationRemaining.ToString();
		tooltip.LocalisationTag = buff.buff.tooltip;
		tooltip.target = overrideTooltip;
	}

	public void UpdateStatus(int timeLeft)
	{
		duration.text = timeLeft < 0 ? string.Empty : timeLeft.ToString();
	}
	
}
