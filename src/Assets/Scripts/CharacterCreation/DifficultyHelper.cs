/*
 * Binds one difficulty to a toggle and tells the play overlay to select it when that toggle turns
 * on; the overlay is fetched by name on first use and cached.
 */
using UnityEngine;

public class DifficultyHelper : MonoBehaviour
{
	public EDifficultyLevel difficulty;
	public UIToggle toggle;

	private PlayOverlay overlay;

	public PlayOverlay Overlay
	{
		get
		{
			if (overlay != null)
			{
				return overlay;
			}
			overlay = (PlayOverlay)UIManager.instance.GetOverlay("Sub_Play");
			return overlay;
		}
	}

	private void Awake()
	{
		EventDelegate.Set(toggle.onChange, new EventDelegate.Callback(OnToggleClicked));
	}

	private void OnToggleClicked()
	{
		if (UIToggle.current.value)
		{
			Overlay.SelectDifficulty(difficulty);
		}
	}
}
