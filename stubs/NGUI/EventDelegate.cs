// Stand-in for NGUI (EventDelegate, NGUITools): callbacks run by reflection or delegate, hierarchy helpers.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class EventDelegate
{
	public delegate void Callback();

	public MonoBehaviour target;
	public string methodName;
	public bool oneShot;
	Callback mCallback;

	public EventDelegate(Callback call) { mCallback = call; }
	public EventDelegate(MonoBehaviour target, string methodName) { this.target = target; this.methodName = methodName; }

	public bool isValid { get { return mCallback != null || (target != null && !string.IsNullOrEmpty(methodName)); } }

	public bool Execute()
	{
		if (mCallback != null) { mCallback(); return true; }
		if (target == null || string.IsNullOrEmpty(methodName)) return false;
		// Only methods without parameters are found here, so a target method that takes arguments
		// logs an error instead; NGUI's EventDelegate can also pass parameters.
		MethodInfo method = NGUITools.FindMethod(target.GetType(), methodName);
		if (method == null) { Debug.LogError("EventDelegate: no method " + methodName + " on " + target.GetType().Name); return false; }
		method.Invoke(target, null);
		return true;
	}

	bool Matches(Callback call) { return mCallback != null && mCallback.Equals(call); }

	public static EventDelegate Add(List<EventDelegate> list, Callback callback) { return Add(list, callback, false); }

	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
	{
		if (list == null) return null;
		foreach (EventDelegate ed in list) if (ed != null && ed.Matches(callback)) return ed;
		EventDelegate del = new EventDelegate(callback) { oneShot = oneShot };
		list.Add(del);
		return del;
	}

	public static void Set(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return;
		list.Clear();
		list.Add(new EventDelegate(callback));
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return false;
		int i = list.FindIndex(ed => ed != null && ed.Matches(callback));
		if (i < 0) return false;
		list.RemoveAt(i);
		return true;
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		for (int i = 0; i < list.Count; )
		{
			EventDelegate del = list[i];
			if (del != null)
			{
				del.Execute();
				if (i >= list.Count) break;
				if (list[i] != del) continue;
				if (del.oneShot) { list.RemoveAt(i); continue; }
			}
			++i;
		}
	}

	public static bool IsValid(List<EventDelegate> list) { return list != null && list.Exists(ed => ed != null && ed.isValid); }
}

public static class NGUITools
{
	public static void SetActive(GameObject go, bool state)
	{
		if (go == null) return;
		if (state) Activate(go.transform);
		else go.SetActive(false);
	}

	// As NGUI's compatibility mode: when every child is inactive, the children are activated too.
	static void Activate(Transform t)
	{
		t.gameObject.SetActive(true);
		for (int i = 0; i < t.childCount; ++i) if (t.GetChild(i).gameObject.activeSelf) return;
		for (int i = 0; i < t.childCount; ++i) Activate(t.GetChild(i));
	}

	/// <summary>
	/// Unlike NGUI, whose AddChild also resets the clone's local rotation, this stub keeps the
	/// prefab's rotation.
	/// </summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab);
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	internal static MethodInfo FindMethod(Type type, string name)
	{
		for (; type != null; type = type.BaseType)
		{
			MethodInfo m = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			if (m != null) return m;
		}
		return null;
	}

	// Sends a message as UICamera does: every enabled behaviour of the object that has the method gets it.
	internal static void Notify(GameObject go, string name, MonoBehaviour skip)
	{
		foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
		{
			if (mb == skip || !mb.enabled) continue;
			MethodInfo m = FindMethod(mb.GetType(), name);
			if (m != null) m.Invoke(mb, null);
		}
	}

	// Active children ordered by name, placed one under the other.
	internal static void Arrange(Transform t, float step)
	{
		List<Transform> children = new List<Transform>();
		for (int i = 0; i < t.childCount; ++i) if (t.GetChild(i).gameObject.activeSelf) children.Add(t.GetChild(i));
		children.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		for (int i = 0; i < children.Count; ++i) children[i].localPosition = new Vector3(0f, -i * step, 0f);
	}
}
