// Stand-in for UnityEngine (Unity cannot be had here): the player loop the host drives, and the simulated clock.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		public static float frameTime = 1f / 30f;
		internal static readonly List<GameObject> gameObjects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();

		internal class Invocation
		{
			public MonoBehaviour owner;
			public string methodName;
			public float time, repeatRate;
			public bool animationEvent;
		}

		public static void RunFrame()
		{
			Time.frameCount++;
			// Unity measures frame times from the real clock. Here every frame lasts exactly
			// frameTime seconds, scaled by timeScale for deltaTime and time. realtimeSinceStartup
			// also just advances by frameTime, so no clock follows real time.
			Time.unscaledDeltaTime = frameTime;
			Time.deltaTime = frameTime * Time.timeScale;
			Time.time += Time.deltaTime;
			Time.unscaledTime += frameTime;
			Time.realtimeSinceStartup += frameTime;
			Input.BeginFrame();

			MonoBehaviour[] list = behaviours.ToArray();
			foreach (MonoBehaviour b in list) StartIfNeeded(b);
			foreach (MonoBehaviour b in list) if (StartIfNeeded(b)) b.Message("Update");
			foreach (Invocation i in invokes.ToArray())
			{
				if (!invokes.Contains(i) || i.time > Time.time || i.owner.destroyed) continue;
				if (i.repeatRate > 0f) i.time += i.repeatRate; else invokes.Remove(i);
				if (!i.owner.Message(i.methodName)) Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.methodName + " couldn't be called.");
			}
			foreach (Coroutine c in coroutines.ToArray()) if (c.Ready(false)) c.Step();
			foreach (MonoBehaviour b in list) if (StartIfNeeded(b)) b.Message("LateUpdate");
			foreach (MonoBehaviour b in list) if (StartIfNeeded(b)) b.Message("OnGUI");
			foreach (Coroutine c in coroutines.ToArray()) if (c.Ready(true)) c.Step();

			var due = destroyQueue.FindAll(d => d.Value <= Time.time);
			destroyQueue.RemoveAll(d => d.Value <= Time.time);
			foreach (var d in due) Object.DestroyImmediate(d.Key);
			Input.EndFrame();
		}

		// Start runs once, before the first Update of an active and enabled behaviour.
		static bool StartIfNeeded(MonoBehaviour b)
		{
			if (b.destroyed || !b.awoken || !b.isActiveAndEnabled) return false;
			if (!b.started) { b.started = true; b.Message("Start"); }
			return !b.destroyed && b.isActiveAndEnabled;
		}

		public static void Run(float seconds)
		{
			for (float t = 0f; t < seconds - 1e-5f; t += frameTime) RunFrame();
		}

		// Old objects count as destroyed (== null), as after a scene change, but get no messages.
		public static void Reset()
		{
			foreach (GameObject go in gameObjects)
			{
				go.destroyed = true;
				foreach (Component c in go.components) c.destroyed = true;
			}
			gameObjects.Clear();
			behaviours.Clear();
			coroutines.Clear();
			invokes.Clear();
			destroyQueue.Clear();
			Time.time = Time.unscaledTime = Time.realtimeSinceStartup = Time.deltaTime = Time.unscaledDeltaTime = 0f;
			Time.frameCount = 0;
			Time.timeScale = 1f;
			Input.Clear();
			Physics.pointerTarget = null;
			Application.quitRequested = false;
			Social.Active = new SocialPlatforms.Local();
		}
	}

	public static class Time
	{
		public static float time, deltaTime, unscaledTime, unscaledDeltaTime, realtimeSinceStartup, timeScale = 1f;
		public static int frameCount;
	}
}
