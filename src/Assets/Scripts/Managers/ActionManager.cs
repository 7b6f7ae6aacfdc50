/*
 * Turns key presses into named actions. Each frame, Update checks a fixed key table and calls the
 * listeners registered for that action, passing Down and then Digital on a press and KeyUp on a
 * release. Each listener is tied to an owner object: listeners whose owner has been destroyed are
 * dropped at the start of every Update, and those whose owner is inactive are skipped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ActionManager : MonoBehaviour
{
	public enum ActionType { Down, KeyUp, Digital }

	class Listener
	{
		public string action;
		public Action<ActionType> callback;
		public GameObject owner;
	}

	public static ActionManager instance;

	static readonly Dictionary<string, KeyCode> keys = new Dictionary<string, KeyCode>
	{
		{ "A_0", KeyCode.Alpha0 }, { "A_1", KeyCode.Alpha1 }, { "A_2", KeyCode.Alpha2 }, { "A_3", KeyCode.Alpha3 },
		{ "A_4", KeyCode.Alpha4 }, { "A_5", KeyCode.Alpha5 }, { "A_6", KeyCode.Alpha6 }, { "A_7", KeyCode.Alpha7 },
		{ "A_8", KeyCode.Alpha8 }, { "A_9", KeyCode.Alpha9 }, { "A_Accept", KeyCode.Return }, { "A_Cancel", KeyCode.Escape },
		{ "A_Inventory", KeyCode.I }, { "A_Flip", KeyCode.F },
	};

	List<Listener> listeners = new List<Listener>();

	void Awake()
	{
		instance = this;
	}

	public void AddListener(string action, Action<ActionType> callback, GameObject owner)
	{
		listeners.Add(new Listener { action = action, callback = callback, owner = owner });
	}

	public void RemoveListener(string action, Action<ActionType> callback, GameObject owner)
	{
		// Removal needs the same action, callback and owner as were added; every matching entry is
		// removed, duplicates included.
		listeners.RemoveAll(l => l.action == action && l.callback == callback && l.owner == owner);
	}

	void Update()
	{
		listeners.RemoveAll(l => l.owner == null);
		foreach (KeyValuePair<string, KeyCode> k in keys)
		{
			if (Input.GetKeyDown(k.Value))
				Fire(k.Key, ActionType.Down, ActionType.Digital);
			if (Input.GetKeyUp(k.Value))
				Fire(k.Key, ActionType.KeyUp);
		}
	}

	// Every listener whose owner is active when the key changes hears of it, unless an earlier one hid or removed it.
	void Fire(string action, params ActionType[] types)
	{
		// FindAll returns a copy, so callbacks can change the listener list while it is being
		// walked.
		foreach (Listener l in listeners.FindAll(l => l.action == action && l.owner.activeInHierarchy))
			foreach (ActionType t in types)
				if (listeners.Contains(l) && l.owner != null && l.owner.activeInHierarchy)
					l.callback(t);
	}
}
