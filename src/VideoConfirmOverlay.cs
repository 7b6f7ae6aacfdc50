/*
 * Asks the player to keep a new resolution within ten seconds. Showing it starts a once-per-second
 * countdown, and hiding it stops the countdown. Accept keeps the change; cancel or timeout reverts
 * it through SettingsOverlay.UpdateResolution. All three paths then hide the overlay and reload
 * the breadcrumb back to settings.
 */
using UnityEngine;

public class VideoConfirmOverlay : GameScreen
{
	[SerializeField]
	private UILabel countdownLabel = null;
	[SerializeField]
	private UIButton acceptButton = null;
	[SerializeField]
	private UIButton cancelButton = null;

	private uint countDownValue = 0;

	public override void SetActive(bool b)
	{
		if (b)
		{
			// The first tick comes after 1 second and then one per second. From 10, the tenth tick
			// reaches 0, so the revert happens after about 10 seconds.
			countDownValue = 10;
			countdownLabel.text = countDownValue.ToString();
			InvokeRepeating("UpdateCountdown", 1.0f, 1.0f);
		}
		else
		{
			// Hiding by any path stops the ticks, so no revert fires after accept or cancel.
			CancelInvoke("UpdateCountdown");
		}

		base.SetActive(b);
	}

	private void UpdateCountdown()
    {
        // The check keeps the unsigned counter from wrapping below zero.
        if(countDownValue > 0)
        {
            countDownValue--;     
        }
        
        this.countdownLabel.text = countDownValue.ToString();

        if(this.countDownValue == 0)
        {
			// The repeat is stopped before reverting, so the timeout path runs only once.
			CancelInvoke("UpdateCountdown");

			SettingsOverlay.UpdateResolution(true);

			UIManager.instance.HideOverlay(this);
            UIManager.instance.ReloadBreadCrumb();
        }
    }

	public override void AddEventDelegates()
	{
		// Set replaces earlier handlers, so showing the overlay repeatedly does not stack
		// callbacks.
		EventDelegate.Set(this.acceptButton.onClick, OnOKButtonClick);
		EventDelegate.Set(this.cancelButton.onClick, OnCancelButtonClick);
	}

	public override void RemoveEventDelegates()
	{
		EventDelegate.Remove(this.acceptButton.onClick, OnOKButtonClick);
		EventDelegate.Remove(this.cancelButton.onClick, OnCancelButtonClick);
	}

	private void OnOKButtonClick()
	{
		// Passing false keeps the new resolution. UpdateResolution still relayouts the table and
		// saves the settings.
		SettingsOverlay.UpdateResolution(false);

		UIManager.instance.HideOverlay(this);
		UIManager.instance.ReloadBreadCrumb();
	}

	private void OnCancelButtonClick()
	{
		// Reverts to the resolution that SettingsOverlay stored before the change.
		SettingsOverlay.UpdateResolution(true);

		UIManager.instance.HideOverlay(this);
		UIManager.instance.ReloadBreadCrumb();
	}
}
