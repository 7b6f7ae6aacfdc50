/*
 * Button that, when clicked, activates the screen named by open, shows the overlay of the same
 * name and hides the overlay named by close.
 */
using UnityEngine;

public class UIButtonOpenScreen : MonoBehaviour
{
	[SerializeField]
	protected string open;
	[SerializeField]
	protected string close;

	private UIButton button;

	private void Awake()
	{
		button = GetComponent<UIButton>();
		// Without a UIButton on this object, no click is handled.
		if (button != null)
		{
			EventDelegate.Set(button.onClick, new EventDelegate.Callback(OnButtonClick));
		}
	}

	private void OnButtonClick()
	{
		UIManager.instance.SetActiveScreen(open, 0f, 0f, null);
		UIManager.instance.ShowOverlay(open);
		UIManager.instance.HideOverlay(close);
	}
}
