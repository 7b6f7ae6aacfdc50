using System;
using UnityEngine;

// Keeps its object only on the platforms listed (none listed: every platform).
public class PlatformSpecifics : MonoBehaviour
{
	public Platform[] restrictPlatforms = new Platform[0];

	public void ApplySpecifics(Platform platform)
	{
		gameObject.SetActive(restrictPlatforms.Length == 0 || Array.IndexOf(restrictPlatforms, platform) >= 0);
	}
}
