/*
 * Registers this object's UIPlaySound, if it has one, with the sound manager and sets its volume
 * to the current SFX volume.
 */
using UnityEngine;

public class ButtonSoundHelper : MonoBehaviour
{
	private void Awake()
	{
		UIPlaySound buttonSound = gameObject.GetComponent<UIPlaySound>();
		if (buttonSound != null)
		{
			SoundManager.instance.uiButtonSound.Add(buttonSound);
			buttonSound.volume = SoundManager.instance.SFXVolume;
		}
	}
}
