/*
 * Plays queued presentation steps one at a time. Play stops whatever is running; CoPlay shows the
 * step, waits the time Show returns (one frame when that is zero), hides any effect it turned on,
 * then asks InterfaceManager for the next step. Show handles messages, dice rolls, effects,
 * sounds, stat highlights, achievements and method calls, returning how long each should hold the
 * screen. The effect field holds the effect shown by the step in progress.
 */
using System.Collections;
using UnityEngine;

public class AnimationManager : MonoBehaviour
{
	public static AnimationManager instance;

	const float MessageTime = 0.5f;
	const float DiceTime = 1f;
	const float FastDiceTime = 0.3f;
	const float EffectTime = 1f;
	const float StatTime = 0.5f;

	GameObject effect;

	void Awake()
	{
		instance = this;
	}

	public void Play(Cache cache)
	{
		Stop();
		StartCoroutine(CoPlay(cache));
	}

	public void Stop()
	{
		// Stopping the coroutine also skips its PlayNextAnimation call, so the chain continues
		// only through a later Play.
		StopAllCoroutines();
		if (effect != null)
		{
			effect.SetActive(false);
			effect = null;
		}
	}

	IEnumerator CoPlay(Cache cache)
	{
		float time = Show(cache);
		if (time > 0)
		{
			yield return new WaitForSeconds(time);
		}
		else
		{
			yield return null;
		}

		if (effect != null)
		{
			effect.SetActive(false);
			effect = null;
		}
		InterfaceManager.instance.PlayNextAnimation();
	}

	float Show(Cache cache)
	{
		if (cache is MessageCached)
		{
			MessageCached message = (MessageCached)cache;
			Game.current.AddToMessage(message.text, message.refresh);
			InterfaceManager.instance.ShowMessage();
			// An immediate message holds for a single frame; otherwise it holds for its own delay,
			// or half a second when that delay is not positive.
			return message.immediate ? 0 : message.delay > 0 ? message.delay : MessageTime;
		}
		if (cache is DiceRollCached)
		{
			DiceRollCached dice = (DiceRollCached)cache;
			CDiceManager.instance.ShowRoll(dice.rolls, dice.type);
			if (dice.callback != null)
			{
				dice.callback();
			}
			GameSettings settings = GameSettingsObject.Instance.GameSettings;
			// Fast rolls shorten the hold; when no settings are loaded, the normal time is used.
			return settings != null && settings.fastRolls == EState.On ? FastDiceTime : DiceTime;
		}
		if (cache is AnimationCached)
		{
			AnimationCached animation = (AnimationCached)cache;
			Transform fx = InterfaceManager.instance.ScreenTarget.Find(animation.name);
			if (fx == null)
			{
				fx = InterfaceManager.instance.EffectTarget.Find(animation.name);
			}
			if (fx != null)
			{
				effect = fx.gameObject;
				// Deactivating first restarts an effect that is already showing.
				effect.SetActive(false);
				effect.SetActive(true);
			}
			Debug.Log("FX: " + animation.name + " " + animation.type);
			return animation.duration > 0 ? animation.duration : EffectTime;
		}
		if (cache is SoundCached)
		{
			SoundCached sound = (SoundCached)cache;
			SoundManager.instance.PlaySFX(sound.name, sound.loop, sound.volume);
			return 0;
		}
		if (cache is StatCached)
		{
			InterfaceManager.instance.SetPlayerStats();
			InterfaceManager.instance.hud.PlayStatHighlight(((StatCached)cache).stat);
			return StatTime;
		}
		if (cache is AchievementCached)
		{
			GameAchievement achievement = ((AchievementCached)cache).achievement;
			Game.current.SetAchievement(achievement.name, achievement.amount, achievement.target);
			return 0;
		}
		if (cache is MethodCached)
		{
			((MethodCached)cache).Invoke();
		}
		return 0;
	}
}
