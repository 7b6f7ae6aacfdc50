using System;
using System.Collections.Generic;
using UnityEngine;

// Starts from Data/Config/VideoConfig (lines "Key=Value": Width, Height, WindowMode, VSync, AntiAliasing).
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
			string[] pair = line.Trim().Split('=');
			if (pair.Length != 2)
				continue;
			switch (pair[0].Trim())
			{
				case "Width": Width = int.Parse(pair[1]); break;
				case "Height": Height = int.Parse(pair[1]); break;
				case "WindowMode": WindowMode = (EState)Enum.Parse(typeof(EState), pair[1].Trim()); break;
				case "VSync": VSync = (EState)Enum.Parse(typeof(EState), pair[1].Trim()); break;
				case "AntiAliasing": AntiAliasing = (EAntiAliasing)Enum.Parse(typeof(EAntiAliasing), pair[1].Trim()); break;
			}
		}
	}

	private static string Name(int width, int height)
	{
		return width + " x " + height;
	}

	public string CurrentResolution
	{
		get { return Name(Width, Height); }
	}

	// The screen's modes and the current one, by name
	public IDictionary<string, Resolution> GetSupportedResolutionMap()
	{
		SortedDictionary<string, Resolution> map = new SortedDictionary<string, Resolution>(Comparer<string>.Create(CompareNames));
		foreach (UnityEngine.Resolution r in Screen.resolutions)
			map[Name(r.width, r.height)] = new Resolution { Width = r.width, Height = r.height };
		map[CurrentResolution] = new Resolution { Width = Width, Height = Height };
		return map;
	}

	private static int CompareNames(string a, string b)
	{
		int[] x = Array.ConvertAll(a.Split('x'), int.Parse), y = Array.ConvertAll(b.Split('x'), int.Parse);
		return x[0] != y[0] ? x[0].CompareTo(y[0]) : x[1].CompareTo(y[1]);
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
		Screen.SetResolution(Width, Height, WindowMode == EState.Off);
		QualitySettings.vSyncCount = VSync == EState.On ? 1 : 0;
		QualitySettings.antiAliasing = (int)AntiAliasing;
	}
}
