/*
 * Holds the player's settings and loads them lazily. Instance reads the JSON file, or creates
 * defaults when the file is absent, the first time it is used and again whenever
 * persistentDataPath has changed, applying the video settings on each load. Save applies the video
 * settings again and writes the file, creating the folder first.
 */
using System.IO;
using UnityEngine;

// The player's settings, kept as JSON in GameSettings.json under Application.persistentDataPath.
public class GameSettingsObject
{
	private static GameSettingsObject instance;
	private static string loadedFrom;

	public GameSettings GameSettings;

	private static string FilePath
	{
		get { return Path.Combine(Application.persistentDataPath, "GameSettings.json"); }
	}

	public static GameSettingsObject Instance
	{
		get
		{
			// Comparing the path makes a changed data folder reload its own settings.
			if (instance == null || loadedFrom != FilePath)
			{
				loadedFrom = FilePath;
				instance = new GameSettingsObject();
				instance.GameSettings = File.Exists(FilePath) ? JsonWrapper.Deserialise<GameSettings>(File.ReadAllText(FilePath)) : new GameSettings();
				instance.GameSettings.VideoSettings.Apply();
			}
			return instance;
		}
	}

	public static void Save()
	{
		GameSettings settings = Instance.GameSettings;
		settings.VideoSettings.Apply();
		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllText(FilePath, JsonWrapper.Serialise(settings));
	}
}

public class GameSettings
{
	public SoundSettings AudioSettings = new SoundSettings();
	public VideoSettings VideoSettings = new VideoSettings();
	/// <summary>
	/// Fast dice rolls, off by default.
	/// </summary>
	public EState fastRolls = EState.Off;
}

// Volumes in percent
public class SoundSettings
{
	public int SFXVolume = 100;
	public int MusicVolume = 100;
}
