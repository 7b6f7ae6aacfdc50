// Stand-in for UnityEngine (Unity cannot be had here): Input, fed by the host (keys, mouse button, pointer, touches).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete = 127,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9, KeypadEnter = 271,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
		Mouse0 = 323, Mouse1, Mouse2
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		static List<KeyValuePair<KeyCode, bool>> next = new List<KeyValuePair<KeyCode, bool>>(), later = new List<KeyValuePair<KeyCode, bool>>();
		// The pointer position in screen pixels (set by the host). Touches stay empty unless the host adds some.
		public static Vector3 mousePosition;
		/// <summary>
		/// This is one shared list that Clear empties. In Unity, touches is an array built afresh
		/// on each read.
		/// </summary>
		public static readonly List<Touch> touches = new List<Touch>();

		// Host side: a press is seen as down during the next frame and held until released; a release as up during the frame after.
		public static void PressKey(KeyCode key) { next.Add(new KeyValuePair<KeyCode, bool>(key, true)); }
		public static void ReleaseKey(KeyCode key) { next.Add(new KeyValuePair<KeyCode, bool>(key, false)); }
		public static void TapKey(KeyCode key) { PressKey(key); later.Add(new KeyValuePair<KeyCode, bool>(key, false)); }
		public static void ClickMouse(Vector3 position) { mousePosition = position; TapKey(KeyCode.Mouse0); }

		internal static void BeginFrame()
		{
			foreach (var e in next)
			{
				if (e.Value) { down.Add(e.Key); held.Add(e.Key); }
				else if (held.Remove(e.Key)) up.Add(e.Key);
			}
			next = later;
			later = new List<KeyValuePair<KeyCode, bool>>();
		}
		internal static void EndFrame() { down.Clear(); up.Clear(); }
		internal static void Clear()
		{
			held.Clear(); down.Clear(); up.Clear(); next.Clear(); later.Clear(); touches.Clear();
			mousePosition = Vector3.zero;
		}

		static KeyCode Parse(string name)
		{
			if (name.Length == 1 && char.IsDigit(name[0])) return KeyCode.Alpha0 + (name[0] - '0');
			if (Enum.TryParse(name.Replace(" ", ""), true, out KeyCode k)) return k;
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}
		public static bool GetKey(KeyCode key) { return held.Contains(key) || down.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
		public static bool GetKey(string name) { return GetKey(Parse(name)); }
		public static bool GetKeyDown(string name) { return GetKeyDown(Parse(name)); }
		public static bool GetKeyUp(string name) { return GetKeyUp(Parse(name)); }
		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
		public static bool anyKey { get { return held.Count > 0 || down.Count > 0; } }
		public static bool anyKeyDown { get { return down.Count > 0; } }
		public static int touchCount { get { return touches.Count; } }
		public static Touch GetTouch(int index) { return touches[index]; }
	}
}
