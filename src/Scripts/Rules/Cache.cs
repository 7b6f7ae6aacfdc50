/*
 * Holds data records for messages, animations, sounds, achievements, dice rolls, stats and method
 * calls, all deriving from the empty Cache base so they can be held as one type and told apart by
 * their runtime type. Only MethodCached acts on its own: it looks up its method by name when
 * Invoke runs, not when it is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public class Cache
{
}

public class MessageCached : Cache
{
	public string text;
	public bool refresh;
	public float delay;
	public bool immediate;

	public MessageCached(string text, bool refresh = false, float delay = 0)
	{
		this.text = text;
		this.refresh = refresh;
		this.delay = delay;
	}

	/// <summary>
	/// Chains to the first constructor, so delay stays 0 in this form.
	/// </summary>
	public MessageCached(string text, bool refresh, bool immediate) : this(text, refresh)
	{
		this.immediate = immediate;
	}
}

public class AnimationCached : Cache
{
	public string name;
	public EAnimationType type;
	public float duration;

	public AnimationCached(string name, EAnimationType type, float duration = 0)
	{
		this.name = name;
		this.type = type;
		this.duration = duration;
	}
}

public class SoundCached : Cache
{
	public string name;
	public bool loop;
	public float volume;

	public SoundCached(string name, bool loop, float volume)
	{
		this.name = name;
		this.loop = loop;
		this.volume = volume;
	}
}

public class AchievementCached : Cache
{
	public GameAchievement achievement;

	public AchievementCached(GameAchievement achievement)
	{
		this.achievement = achievement;
	}
}

public class DiceRollCached : Cache
{
	public List<int> rolls;
	public EDiceType type;
	public Action callback;

	public DiceRollCached(List<int> rolls, EDiceType type, Action callback = null)
	{
		this.rolls = rolls;
		this.type = type;
		this.callback = callback;
	}
}

public class StatCached : Cache
{
	public EPlayerStat stat;

	public StatCached(EPlayerStat stat)
	{
		this.stat = stat;
	}
}

public class MethodCached : Cache
{
	public object target;
	public Type type;
	public string methodName;
	public object[] args;

	/// <summary>
	/// target must not be null, because its runtime type is read before this body runs; the method
	/// is then looked up on that type.
	/// </summary>
	public MethodCached(object target, string methodName, params object[] args) : this(target.GetType(), methodName, args)
	{
		this.target = target;
	}

	/// <summary>
	/// This form leaves target null, so it is meant for static methods.
	/// </summary>
	public MethodCached(Type type, string methodName, params object[] args)
	{
		this.type = type;
		this.methodName = methodName;
		this.args = args;
	}

	public void Invoke()
	{
		// Matches on name and argument count only. When overloads share that count, the first one
		// GetMethods returns is used, and MethodInfo.Invoke checks the argument types only at call
		// time. For example, a methodName of "Roll" with two args skips a Roll that takes one
		// parameter.
		MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static)
			.FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length);
		if (method == null)
		{
			Debug.LogError("MethodCached: " + type + "." + methodName + " with " + args.Length + " arguments not found");
			return;
		}
		method.Invoke(target, args);
	}
}
