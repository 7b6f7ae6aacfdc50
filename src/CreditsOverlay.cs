/*
 * Scrolls a block of credits upward each frame and loops it back to where it started. The close
 * button rewinds it too.
 */
using UnityEngine;

public class CreditsOverlay : GameScreen 
{
	public UIButton closeButton;
	public GameObject mpCreditParent;

	private Vector3 mResetPosition;

	private void Start()
	{
		EventDelegate.Add(closeButton.onClick, CloseOverlay);

		// Captured once at start, so every wrap and every close returns the block to its position
		// as laid out in the scene.
		mResetPosition = mpCreditParent.transform.localPosition;
	}

	private void Update()
	{
		Vector3 dest = mpCreditParent.transform.localPosition;
		// Scaled by frame time, so the block moves 100 units per second at any frame rate. From a
		// start of 0, it wraps after about 18.5 seconds.
		dest.y += Time.deltaTime * 100.0f;
		mpCreditParent.transform.localPosition = dest;

		if(dest.y > 1850.0f)
		{
			mpCreditParent.transform.localPosition = mResetPosition;
		}
	}

	private void CloseOverlay()
	{
		mpCreditParent.transform.localPosition = mResetPosition;
		UIManager.instance.HideOverlay(this);
	}
}
