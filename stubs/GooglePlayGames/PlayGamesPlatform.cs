// Stand-in for Google Play Games (PlayGamesPlatform, PlayGamesClientConfiguration): a local platform that records in memory.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
	public struct PlayGamesClientConfiguration
	{
		public class Builder
		{
			public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(); }
		}
	}
}

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform
	{
		static PlayGamesPlatform sInstance;

		public static bool DebugLogEnabled;

		public static PlayGamesPlatform Instance
		{
			get { if (sInstance == null) InitializeInstance(new BasicApi.PlayGamesClientConfiguration()); return sInstance; }
		}

		// Sign-in and achievements are kept in memory, as the Unity stand-in's local platform does.
		readonly Local local = new Local();
		public BasicApi.PlayGamesClientConfiguration configuration { get; private set; }
		public Dictionary<string, int> achievementSteps = new Dictionary<string, int>();

		public ILocalUser localUser { get { return local.localUser; } }
		public void ReportProgress(string achievementID, double progress, Action<bool> callback) { local.ReportProgress(achievementID, progress, callback); }
		public void LoadAchievements(Action<IAchievement[]> callback) { local.LoadAchievements(callback); }
		public IAchievement CreateAchievement() { return local.CreateAchievement(); }
		public void ShowAchievementsUI() { local.ShowAchievementsUI(); }

		public static void InitializeInstance(BasicApi.PlayGamesClientConfiguration config)
		{
			if (sInstance == null) sInstance = new PlayGamesPlatform { configuration = config };
		}

		public static PlayGamesPlatform Activate()
		{
			Social.Active = Instance;
			if (DebugLogEnabled) Debug.Log("PlayGamesPlatform activated");
			return sInstance;
		}

		/// <summary>
		/// Unlike Google Play Games, which sends the increment to its servers, this stub only adds
		/// the steps to an in-memory total per ID. It reports false with no change when the local
		/// user is not signed in.
		/// </summary>
		public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
		{
			if (!localUser.authenticated) { if (callback != null) callback(false); return; }
			achievementSteps.TryGetValue(achievementID, out int total);
			achievementSteps[achievementID] = total + steps;
			if (DebugLogEnabled) Debug.Log("PlayGamesPlatform: " + achievementID + " +" + steps + " = " + (total + steps));
			if (callback != null) callback(true);
		}
	}
}
