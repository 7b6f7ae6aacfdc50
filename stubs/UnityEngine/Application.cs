// Stand-in for UnityEngine (Unity cannot be had here): Application, Screen, QualitySettings, PlayerPrefs (kept in a JSON file).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	public static class Application
	{
		static string _persistentDataPath = Path.Combine(
			Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) is string local && local != "" ? local : Path.GetTempPath(), "ExampleStudio", "Game");
		public static string persistentDataPath
		{
			get { Directory.CreateDirectory(_persistentDataPath); return _persistentDataPath; }
			set { _persistentDataPath = value; Directory.CreateDirectory(value); }
		}
		public static string dataPath { get { return AppContext.BaseDirectory; } }
		public static RuntimePlatform platform = RuntimePlatform.WindowsPlayer;
		/// <summary>
		/// isEditor is fixed at false in this stub. In Unity it is true while running inside the
		/// editor.
		/// </summary>
		public static bool isEditor { get { return false; } }
		public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
		public static int targetFrameRate = -1;
		public static string version = "1.0";

		// Set by Quit; the host ends the run when it reads it.
		public static bool quitRequested;
		public static void Quit() { quitRequested = true; }

		/// <summary>
		/// This stub only prints the URL, while Unity opens it in the system browser.
		/// </summary>
		public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }

		// No frame is rendered: the screenshot is a blank 1x1 PNG.
		public static void CaptureScreenshot(string filename, int superSize = 0) { File.WriteAllBytes(filename, Texture2D.BlankPng); }
	}

	public struct Resolution
	{
		public int width, height, refreshRate;
		public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
	}
	public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }

	public static class Screen
	{
		public static int width = 1920, height = 1080;
		public static FullScreenMode fullScreenMode = FullScreenMode.FullScreenWindow;
		public static bool fullScreen { get { return fullScreenMode != FullScreenMode.Windowed; } set { fullScreenMode = value ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed; } }
		public static Resolution[] resolutions =
		{
			new Resolution { width = 1024, height = 768, refreshRate = 60 }, new Resolution { width = 1280, height = 720, refreshRate = 60 },
			new Resolution { width = 1366, height = 768, refreshRate = 60 }, new Resolution { width = 1600, height = 900, refreshRate = 60 },
			new Resolution { width = 1920, height = 1080, refreshRate = 60 }
		};
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
		public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; fullScreen = fullscreen; }
	}

	public enum AnisotropicFiltering { Disable, Enable, ForceEnable }
	public static class QualitySettings
	{
		public static int vSyncCount = 1, antiAliasing;
		public static AnisotropicFiltering anisotropicFiltering = AnisotropicFiltering.Enable;
	}

	public static class PlayerPrefs
	{
		public class Data
		{
			public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
			public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
		}
		static Data data;
		static string loadedFrom;
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

		// Loaded lazily, and again whenever persistentDataPath names another folder.
		static Data Prefs
		{
			get
			{
				string path = FilePath;
				if (data == null || loadedFrom != path)
				{
					loadedFrom = path;
					data = File.Exists(path) ? JsonSerializer.Deserialize<Data>(File.ReadAllText(path)) ?? new Data() : new Data();
				}
				return data;
			}
		}
		/// <summary>
		/// Every set writes the file at once here. Unity keeps changes in memory until Save is
		/// called or the application quits.
		/// </summary>
		static void Set<T>(Dictionary<string, T> into, string key, T value)
		{
			Data d = Prefs;
			d.ints.Remove(key); d.floats.Remove(key); d.strings.Remove(key);
			into[key] = value;
			Save();
		}

		public static void SetInt(string key, int value) { Set(Prefs.ints, key, value); }
		public static void SetFloat(string key, float value) { Set(Prefs.floats, key, value); }
		public static void SetString(string key, string value) { Set(Prefs.strings, key, value); }
		public static int GetInt(string key, int defaultValue = 0) { return Prefs.ints.TryGetValue(key, out int v) ? v : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0f) { return Prefs.floats.TryGetValue(key, out float v) ? v : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return Prefs.strings.TryGetValue(key, out string v) ? v : defaultValue; }
		public static bool HasKey(string key) { Data d = Prefs; return d.ints.ContainsKey(key) || d.floats.ContainsKey(key) || d.strings.ContainsKey(key); }
		public static void DeleteKey(string key) { Data d = Prefs; d.ints.Remove(key); d.floats.Remove(key); d.strings.Remove(key); Save(); }
		public static void DeleteAll() { data = new Data(); loadedFrom = FilePath; Save(); }
		public static void Save() { if (data != null) File.WriteAllText(loadedFrom, JsonSerializer.Serialize(data)); }
	}
}
