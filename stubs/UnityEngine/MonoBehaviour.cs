// Stand-in for UnityEngine (Unity cannot be had here): Behaviour, MonoBehaviour (messages found by reflection), coroutines, Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Behaviour : Component
	{
		bool _enabled = true;
		public bool enabled
		{
			get { return _enabled; }
			set { if (_enabled == value) return; _enabled = value; EnabledChanged(); }
		}
		internal void SetEnabledSilently(bool value) { _enabled = value; }
		internal virtual void EnabledChanged() { }
		public bool isActiveAndEnabled { get { return _enabled && !destroyed && gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, enabledCalled;

		internal override void Activated()
		{
			if (!awoken) { awoken = true; Message("Awake"); }
			if (enabled && !enabledCalled && !destroyed && gameObject.activeInHierarchy) { enabledCalled = true; Message("OnEnable"); }
		}
		internal override void Deactivated()
		{
			if (enabledCalled) { enabledCalled = false; Message("OnDisable"); }
			StopAllCoroutines();
		}
		internal override void EnabledChanged()
		{
			if (!awoken || !gameObject.activeState) return;
			if (enabled && !enabledCalled) { enabledCalled = true; Message("OnEnable"); }
			else if (!enabled && enabledCalled) { enabledCalled = false; Message("OnDisable"); }
		}
		internal override void DestroyComponent(bool alone)
		{
			if (destroyed) return;
			if (enabledCalled) { enabledCalled = false; Message("OnDisable"); }
			if (awoken) Message("OnDestroy");
			StopAllCoroutines();
			CancelInvoke();
			base.DestroyComponent(alone);
		}

		static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();
		internal static MethodInfo FindMethod(Type type, string name, bool withArg)
		{
			if (methods.TryGetValue((type, name, withArg), out MethodInfo found)) return found;
			for (Type t = type; found == null && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
			{
				MethodInfo[] all = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == name && m.GetParameters().Length <= 1).OrderBy(m => m.GetParameters().Length == (withArg ? 1 : 0) ? 0 : 1).ToArray();
				found = all.FirstOrDefault();
			}
			return methods[(type, name, withArg)] = found;
		}

		// Calls a message method if the type has it; errors are logged and swallowed, as Unity does.
		internal bool Message(string name, object arg = null)
		{
			MethodInfo m = FindMethod(GetType(), name, arg != null);
			if (m == null) return false;
			object result = null;
			try { result = m.Invoke(this, m.GetParameters().Length == 1 ? new[] { arg } : null); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			if (result is IEnumerator routine) StartCoroutine(routine);
			return true;
		}

		public Coroutine StartCoroutine(IEnumerator routine) { return StartCoroutine(routine, null); }
		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			MethodInfo m = FindMethod(GetType(), methodName, value != null);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			IEnumerator routine;
			try { routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
			return StartCoroutine(routine, methodName);
		}
		Coroutine StartCoroutine(IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = this, root = routine, methodName = methodName };
			c.stack.Push(routine);
			PlayerLoop.coroutines.Add(c);
			c.Step();
			return c;
		}
		public void StopCoroutine(IEnumerator routine) { StopWhere(c => c.root == routine); }
		public void StopCoroutine(Coroutine routine) { StopWhere(c => c == routine); }
		public void StopCoroutine(string methodName) { StopWhere(c => c.methodName == methodName); }
		public void StopAllCoroutines() { StopWhere(c => true); }
		void StopWhere(Func<Coroutine, bool> match)
		{
			foreach (Coroutine c in PlayerLoop.coroutines.ToArray())
				if (c.owner == (object)this && match(c)) c.Finish();
		}

		public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, 0f); }
		/// <summary>
		/// There is no check on repeatRate, so zero or negative rates are queued as given, and
		/// Invoke itself passes 0. Unity's InvokeRepeating throws when the rate is not above
		/// 0.00001.
		/// </summary>
		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			PlayerLoop.invokes.Add(new PlayerLoop.Invocation { owner = this, methodName = methodName, time = Time.time + time, repeatRate = repeatRate });
		}
		public void CancelInvoke() { PlayerLoop.invokes.RemoveAll(i => i.owner == (object)this && !i.animationEvent); }
		public void CancelInvoke(string methodName) { PlayerLoop.invokes.RemoveAll(i => i.owner == (object)this && !i.animationEvent && i.methodName == methodName); }
		public bool IsInvoking() { return PlayerLoop.invokes.Any(i => i.owner == (object)this); }
		public bool IsInvoking(string methodName) { return PlayerLoop.invokes.Any(i => i.owner == (object)this && i.methodName == methodName); }
	}

	public class YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator root;
		internal string methodName;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		internal object waiting;
		internal float resumeAt;
		internal int frame;

		internal void Finish() { done = true; PlayerLoop.coroutines.Remove(this); }

		internal bool Ready(bool endOfFrame)
		{
			if (done || owner.destroyed) return false;
			if (waiting is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame || frame == Time.frameCount) return false;
			if (waiting is WaitForSeconds) return Time.time >= resumeAt;
			if (waiting is Coroutine c) return c.done;
			// Any other yielded value, including null and WaitForFixedUpdate, resumes at the first
			// check in a later frame. Unity resumes WaitForFixedUpdate after the next physics step
			// instead, and physics steps can come more or less often than frames.
			return true;
		}

		// Runs the routine (and the routines it waits on) until its next yield.
		internal void Step()
		{
			frame = Time.frameCount;
			while (!done)
			{
				IEnumerator top = stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); Finish(); return; }
				if (done) return;
				if (!moved)
				{
					stack.Pop();
					if (stack.Count == 0) Finish();
					continue;
				}
				waiting = top.Current;
				if (waiting is IEnumerator nested) { stack.Push(nested); continue; }
				if (waiting is WaitForSeconds w) resumeAt = Time.time + w.seconds;
				return;
			}
		}
	}
}
