/*
 * Records music and sound effects as log lines: PlayMusic stores the current track name, which
 * StopMusicAll clears. Volumes are held as fractions from 0 to 1, taken at Start from the saved
 * percentages.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
	public static SoundManager instance;

	public List<UIPlaySound> uiButtonSound = new List<UIPlaySound>();
	public string currentMusic;
	public float musicVolume = 1f;

	float sfxVolume = 1f;

	public float SFXVolume { get { return sfxVolume; } }

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		GameSettings settings = GameSettingsObject.Instance.GameSettings;
		if (settings != null)
		{
			SetVolumeMusic(settings.AudioSettings.MusicVolume / 100f);
			SetVolumeSFX(settings.AudioSettings.SFXVolume / 100f);
		}
	}

	public void PlayMusic(string name, bool loop)
	{
		currentMusic = name;
		Debug.Log("Music: " + name + (loop ? " (loop)" : string.Empty) + " volume " + musicVolume);
	}

	public void PlaySFX(string name, bool loop = false, float volume = 1f)
	{
		// The logged volume is the call's volume scaled by the effect volume, e.g. 0.5 at 0.8 logs
		// 0.4.
		Debug.Log("SFX: " + name + (loop ? " (loop)" : string.Empty) + " volume " + volume * sfxVolume);
	}

	public void StopMusicAll()
	{
		currentMusic = null;
	}

	public void StopAll()
	{
		StopMusicAll();
	}

	public void SetVolumeMusic(float volume)
	{
		musicVolume = volume;
	}

	public void SetVolumeSFX(float volume)
	{
		sfxVolume = volume;
		// UI button sounds follow the effect volume.
		foreach (UIPlaySound sound in uiButtonSound)
		{
			sound.volume = volume;
		}
	}
}
