/*
 * Each time the object is enabled, waits splashScreenTime seconds and then switches to the
 * front-end panel.
 */
using UnityEngine;
using System.Collections;

public class SplashScreen : GameScreen {

	public int splashScreenTime = 2;

	void OnEnable()
	{
		StartCoroutine(EndSplashScreen());
	}

	protected IEnumerator EndSplashScreen()
	{
		yield return new WaitForSeconds(splashScreenTime);
		UIManager.instance.SetActiveScreen("Frontend_PC_Panel", 0.0f, 0.0f, null);
	}
}
