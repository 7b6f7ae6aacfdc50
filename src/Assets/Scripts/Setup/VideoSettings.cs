/*
 * Video options with defaults, overridden from the VideoConfig resource on construction and pushed
 * to the screen by Apply. Resolutions are keyed by names such as "1920 x 1080", and the map merges
 * the screen's modes with the current size.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Starts from Data/Config/VideoConfig ("Key=Value" lines: ResolutionWidth, ResolutionHeight, WindowMode (EWindowedType),
// VSync (EVSync), AntiAliasing (EAntiAliasing); other lines are not video settings of this game).
public class VideoSettings
{
	public class Resolution
	{
		public int Width;
		public int Height;
	}

	public int Width = 1280;
	public int Height = 720;
	public EState WindowMode = EState.On;
	public EState VSync = EState.On;
	public EAntiAliasing AntiAliasing = EAntiAliasing.AA_2;

	public VideoSettings()
	{
		TextAsset config = Resources.Load("Data/Config/VideoConfig") as TextAsset;
		if (config == null)
			return;
		foreach (string line in config.text.Split('\n'))
		{
			// Lines that do not split into exactly one key and one value, such as blank lines, are
			// skipped.
			string[] pair = line.Trim().Split('=');
			if (pair.Length != 2)
				continue;
			string value = pair[1].Trim();
			switch (pair[0].Trim())
			{
				case "ResolutionWidth": Width = int.Parse(value); break;
				case "ResolutionHeight": Height = int.Parse(value); break;
				// Only the Windowed name turns windowed mode on; any other value turns it off.
				case "WindowMode": WindowMode = value == EWindowedType.Windowed.ToString() ? EState.On : EState.Off; break;
				// Only VSync_0 turns vsync off; any other value turns it on.
				case "VSync": VSync = value == EVSync.VSync_0.ToString() ? EState.Off : EState.On; break;
				// The name must match the enum exactly, case included; an unknown name throws, as
				// does a non-numeric width or height.
				case "AntiAliasing": AntiAliasing = (EAntiAliasing)Enum.Parse(typeof(EAntiAliasing), value); break;
			}
		}
	}

	private static string Name(int width, int height)
	{
		return width + " x " + height;
	}

	/// <summary>
	/// Derived from Width and Height, so it is left out of the saved JSON.
	/// </summary>
	[Newtonsoft.Json.JsonIgnore]
	public string CurrentResolution
	{
		get { return Name(Width, Height); }
	}

	// The screen's modes and the current one, by name
	public IDictionary<string, Resolution> GetSupportedResolutionMap()
	{
		Dictionary<string, Resolution> map = new Dictionary<string, Resolution>();
		foreach (UnityEngine.Resolution r in Screen.resolutions)
			map[Name(r.width, r.height)] = new Resolution { Width = r.width, Height = r.height };
		// Adding the current size last keeps it selectable even when the screen does not list it;
		// a name that is already present is simply overwritten.
		map[CurrentResolution] = new Resolution { Width = Width, Height = Height };
		return map;
	}

	public IList<string> GetSupportedResolutions()
	{
		return new List<string>(GetSupportedResolutionMap().Keys);
	}

	public void SetResolution(int width, int height)
	{
		Width = width;
		Height = height;
		Apply();
	}

	public void Apply()
	{
		// Fullscreen is the opposite of WindowMode, so On means windowed.
		Screen.SetResolution(Width, Height, WindowMode == EState.Off);
		QualitySettings.vSyncCount = VSync == EState.On ? 1 : 0;
		// The enum's numeric value is passed on as the antialiasing setting.
		QualitySettings.antiAliasing = (int)AntiAliasing;
	}
}
