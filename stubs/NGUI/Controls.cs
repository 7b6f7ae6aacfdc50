// Stand-in for NGUI (buttons, toggles, sliders, popup lists, button sounds): Click() and value are what the host drives.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();
	bool mIsEnabled = true;

	public bool isEnabled { get { return enabled && mIsEnabled; } set { mIsEnabled = value; } }

	public void Click()
	{
		if (!isEnabled || !gameObject.activeInHierarchy || current != null) return;
		current = this;
		try
		{
			NGUITools.Notify(gameObject, "OnClick", this);
			EventDelegate.Execute(onClick);
		}
		finally { current = null; }
	}
}

public class UIToggle : MonoBehaviour
{
	static List<UIToggle> list = new List<UIToggle>();
	public static UIToggle current;

	public int group;
	public bool startsActive;
	public bool optionCanBeNone;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	bool mIsActive = true;
	bool mStarted;

	public bool value
	{
		get { return mStarted ? mIsActive : startsActive; }
		set
		{
			if (!mStarted) startsActive = value;
			else if (group == 0 || value || optionCanBeNone) Set(value);
		}
	}

	void OnEnable() { list.Add(this); }
	void OnDisable() { list.Remove(this); }

	void Start()
	{
		if (mStarted) return;
		mIsActive = !startsActive;
		mStarted = true;
		Set(startsActive);
	}

	public void Click()
	{
		if (!enabled || !gameObject.activeInHierarchy) return;
		Start();
		NGUITools.Notify(gameObject, "OnClick", this);
		value = !value;
	}

	public void Set(bool state)
	{
		if (!mStarted) { mIsActive = state; startsActive = state; return; }
		if (mIsActive == state) return;
		if (group != 0 && state)
		{
			foreach (UIToggle t in list.ToArray()) if (t != this && t.group == group) t.Set(false);
		}
		mIsActive = state;
		if (current != null) return;
		current = this;
		try { EventDelegate.Execute(onChange); }
		finally { current = null; }
	}
}

public class UISlider : MonoBehaviour
{
	public static UISlider current;

	public List<EventDelegate> onChange = new List<EventDelegate>();
	float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (mValue == v) return;
			mValue = v;
			if (current != null || !enabled || !gameObject.activeInHierarchy) return;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = null; }
		}
	}
}

public class UIPopupList : MonoBehaviour
{
	public static UIPopupList current;

	public List<string> items = new List<string>();
	public List<EventDelegate> onChange = new List<EventDelegate>();
	string mSelectedItem;

	public string value
	{
		get { return mSelectedItem; }
		set
		{
			mSelectedItem = value;
			if (mSelectedItem == null || current == this) return;
			UIPopupList old = current;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = old; }
		}
	}
}

public class UIPlaySound : MonoBehaviour
{
	public enum Trigger { OnClick, Custom }

	public AudioClip audioClip;
	public Trigger trigger = Trigger.OnClick;
	public float volume = 1f;

	void OnClick() { if (trigger == Trigger.OnClick) Play(); }

	/// <summary>
	/// Unlike NGUI, which plays the clip through NGUITools.PlaySound at this volume, this stub only
	/// writes the clip's name to the error stream, and only when a clip is set and volume is above
	/// 0.01.
	/// </summary>
	public void Play()
	{
		if (audioClip != null && volume > 0.01f) Console.Error.WriteLine("SFX: " + audioClip.name);
	}
}
