/*
 * Button for one game action that reports its type to the interface manager when clicked.
 */
using UnityEngine;

public class UIOptionButton : MonoBehaviour
{
	public EGameAction type;
	public UILabel label;
	public UIButton button;
	public UISprite icon;
	public UISprite background;
	public TooltipInfo tooltip;

	private bool canInteract;

	public void SetButton(UIButtonData data, GameObject tooltipObject = null)
	{
		type = data.type;
		icon.spriteName = data.icon;
		label.text = LocalisationManager.Text(data.name);
		tooltip.LocalisationTag = data.tooltip;
		tooltip.target = tooltipObject;

		EventDelegate.Add(button.onClick, new EventDelegate.Callback(OnButtonClick));
		button.isEnabled = true;
	}

	public void Enable()
	{
		// The click handler is attached only while the button is enabled; this check stops Enable
		// and Disable from adding or removing it twice.
		if (!button.isEnabled)
		{
			EventDelegate.Add(button.onClick, new EventDelegate.Callback(OnButtonClick));
			button.isEnabled = true;
		}
	}

	public void Disable()
	{
		if (button.isEnabled)
		{
			EventDelegate.Remove(button.onClick, new EventDelegate.Callback(OnButtonClick));
			button.isEnabled = false;
		}
	}

	private void OnButtonClick()
	{
		InterfaceManager.instance.ButtonClicked(type);
	}
}
