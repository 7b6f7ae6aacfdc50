// Stand-in for UnityEngine (Unity cannot be had here): Animation (clips with a length, played in simulated time) and Animator (parameters recorded).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public float length;
		public AnimationClip() { }
		public AnimationClip(string name, float length) { this.name = name; this.length = length; }
	}

	public class AnimationState
	{
		public AnimationClip clip;
		public string name;
		public float speed = 1f, time;
		public bool enabled;
		public float length { get { return clip == null ? 0f : clip.length; } }
	}

	public class Animation : Behaviour, IEnumerable
	{
		public AnimationClip clip;
		public bool playAutomatically = true;
		readonly List<AnimationState> states = new List<AnimationState>();
		AnimationState playing;
		float endTime;

		public AnimationState this[string name] { get { return states.FirstOrDefault(s => s.name == name); } }
		public IEnumerator GetEnumerator() { return states.ToList().GetEnumerator(); }
		public int GetClipCount() { return states.Count; }
		public void AddClip(AnimationClip c, string newName)
		{
			states.RemoveAll(s => s.name == newName);
			states.Add(new AnimationState { clip = c, name = newName });
			if (clip == null) clip = c;
		}

		public bool Play() { return clip != null && Play(StateFor(clip).name); }
		public bool Play(string animation)
		{
			AnimationState s = this[animation];
			if (s == null || !gameObject.activeInHierarchy) return false;
			if (playing != null) playing.enabled = false;
			playing = s;
			s.enabled = true;
			s.time = 0f;
			endTime = Time.time + s.length / (s.speed == 0f ? 1f : Mathf.Abs(s.speed));
			return true;
		}
		AnimationState StateFor(AnimationClip c)
		{
			AnimationState s = states.FirstOrDefault(x => x.clip == c);
			if (s == null) { AddClip(c, c.name); s = this[c.name]; }
			return s;
		}
		public void Stop() { if (playing != null) playing.enabled = false; playing = null; }
		public void Stop(string name) { if (playing != null && playing.name == name) Stop(); }
		/// <summary>
		/// A clip counts as playing for one pass only: once Time.time reaches the computed end,
		/// playback stops, even where Unity would keep a looping clip going.
		/// </summary>
		public bool isPlaying { get { if (playing != null && Time.time >= endTime) Stop(); return playing != null; } }
		public bool IsPlaying(string name) { return isPlaying && playing.name == name; }

		internal override void Activated() { if (playAutomatically && clip != null && enabled) Play(); }
		internal override void Deactivated() { Stop(); }
	}

	public struct AnimatorStateInfo
	{
		public int shortNameHash;
		public float length, normalizedTime;
		public bool IsName(string n) { return Animator.StringToHash(n) == shortNameHash; }
	}
	public struct AnimationInfo
	{
		public AnimationClip clip;
		public float weight;
	}

	public class Animator : Behaviour
	{
		public string currentState = "";
		int stateHash = StringToHash("");
		public float speed = 1f;
		public readonly List<string> triggers = new List<string>();
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

		public static int StringToHash(string name)
		{
			unchecked { int h = (int)2166136261; foreach (char c in name) h = (h ^ c) * 16777619; return h; }
		}
		// Animation events: the clip a trigger starts calls a function on the receiver after its length, unless another trigger leaves that state
		// first or the animator's object is turned off; the receiver's CancelInvoke does not stop it.
		readonly Dictionary<string, KeyValuePair<float, string>> events = new Dictionary<string, KeyValuePair<float, string>>();
		MonoBehaviour eventReceiver;
		PlayerLoop.Invocation pendingEvent;
		public void AddEvent(string trigger, float time, MonoBehaviour receiver, string function) { events[trigger] = new KeyValuePair<float, string>(time, function); eventReceiver = receiver; }
		public void SetTrigger(string name)
		{
			parameters[name] = true;
			triggers.Add(name);
			Deactivated();
			if (events.TryGetValue(name, out KeyValuePair<float, string> e))
				PlayerLoop.invokes.Add(pendingEvent = new PlayerLoop.Invocation { owner = eventReceiver, methodName = e.Value, time = Time.time + e.Key, animationEvent = true });
		}
		internal override void Deactivated() { PlayerLoop.invokes.Remove(pendingEvent); pendingEvent = null; }
		public void ResetTrigger(string name) { parameters[name] = false; }
		public void SetBool(string name, bool value) { parameters[name] = value; }
		public bool GetBool(string name) { return parameters.TryGetValue(name, out object v) && v is bool b && b; }
		public void SetInteger(string name, int value) { parameters[name] = value; }
		public int GetInteger(string name) { return parameters.TryGetValue(name, out object v) && v is int i ? i : 0; }
		public void SetFloat(string name, float value) { parameters[name] = value; }
		public float GetFloat(string name) { return parameters.TryGetValue(name, out object v) && v is float f ? f : 0f; }
		/// <summary>
		/// Only the state name is kept; layer and normalizedTime are ignored, while Unity uses them
		/// to pick the layer and the starting point.
		/// </summary>
		public void Play(string stateName, int layer = -1, float normalizedTime = 0f) { currentState = stateName; stateHash = StringToHash(stateName); }
		// Hash 0 replays the current state.
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f) { if (stateNameHash != 0 && stateNameHash != stateHash) { currentState = "#" + stateNameHash; stateHash = stateNameHash; } }
		public void StopPlayback() { }
		/// <summary>
		/// Length is fixed at 1 and normalizedTime stays 0, unlike Unity, which reports the real
		/// length and progress of the playing clip.
		/// </summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { shortNameHash = stateHash, length = 1f }; }
		public AnimationInfo[] GetCurrentAnimationClipState(int layerIndex) { return new[] { new AnimationInfo { clip = new AnimationClip(currentState, 1f), weight = 1f } }; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
	}
}
