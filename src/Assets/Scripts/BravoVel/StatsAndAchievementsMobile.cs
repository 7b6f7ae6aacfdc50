/*
 * Mobile version of the stats and achievements service: numeric stats are kept in PlayerPrefs, and
 * achievements go through Google Play Games via Unity's Social API. Initialize activates the
 * platform and starts authentication. The authentication callback sets LoggedIn and then loads the
 * achievement list into a cache. Achievement calls do nothing online until LoggedIn is true, and
 * achievement names are first mapped through GooglePlayAchievementManager.GetID. Incremented
 * progress is still saved locally while offline.
 */
#define LOCALSTATS

using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;

namespace BravoVel
{
	public class StatsAndAchievementsMobile : StatsAndAchievements
	{
		/// <summary>
		/// Cached achievement list from the platform; stays null until a successful login returns a
		/// non-empty list, and lookups fall back to creating a new achievement object or returning
		/// false while it is null.
		/// </summary>
		IAchievement[] achievements = null;

		public StatsAndAchievementsMobile() { }

		public override void Initialize(bool requestLocalUserStats = false, System.Action delegateStatsRecieved = null)
		{
			base.Initialize(requestLocalUserStats, delegateStatsRecieved);

			// The platform is configured and activated before Social.localUser.Authenticate below,
			// since Activate installs Play Games as the active Social platform that the Social
			// calls in this class use.
			GooglePlayGames.BasicApi.PlayGamesClientConfiguration config = new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder().Build();
			GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);
			// recommended for debugging:
			GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
			// Activate the Google Play Games platform
			GooglePlayGames.PlayGamesPlatform.Activate();

			// Loads the name-to-ID table that GetID uses in every achievement method here.
			GooglePlayAchievementManager.LoadAchievements("achievements", "Data/GooglePlay/");

			// authenticate user:
			Social.localUser.Authenticate(ProcessAuthentication);
		}

		public override void ShowAchievements()
		{
			if (!LoggedIn)
			{
				return;
			}

			Debug.Log("Trying to show achievements");
			Social.ShowAchievementsUI();
		}

		public override void Terminate()
		{
		}

		// Statistics:
		public override void RequestUserStats(object forUserID)
		{
		}

		public override void StoreStats() { }

		public override void ResetStats(bool includeAchievements = false)
		{
		}

		public override int GetIntStat(string statName)
		{
			// A missing key yields 0, so unset stats read as zero.
			if (PlayerPrefs.HasKey(statName)) {
				return PlayerPrefs.GetInt(statName);
			}

			return 0;
		}

		public override float GetFloatStat(string statName)
		{
			if (PlayerPrefs.HasKey(statName)) {
				return PlayerPrefs.GetFloat(statName);
			}

			return 0f;
		}

		public override void SetIntStat(string statName, int value)
		{
			PlayerPrefs.SetInt(statName, value);
			// Save writes to disk on every set, so each stat change persists immediately at the
			// cost of a write per call.
			PlayerPrefs.Save();
		}

		public override void SetFloatStat(string statName, float value)
		{
			PlayerPrefs.SetFloat(statName, value);
			PlayerPrefs.Save();
		}

		// Achievements:
		public override void IncrementAchievementStat(string achievementStatName, string achievementName, int amount, int target, bool manualUpdate=false)
		{
			// Converts the step to a percentage of target: amount 1 of target 4 adds 25; a zero
			// target with a positive amount gives infinity, which the clamp below caps at 100.
			float percent = (float)amount/target * 100f;
			double before = GetFloatStat(achievementStatName);
			double progress = before + percent;
			progress = Mathf.Clamp((float)progress,0,100);
			Debug.Log(achievementName + " " + percent + " to " + progress + " percent");
			// Local progress is stored before the login check, so offline progress still
			// accumulates.
			SetFloatStat(achievementStatName, (float)progress);
			if (!LoggedIn)
				return;

			achievementName = GooglePlayAchievementManager.GetID(achievementName);
			IAchievement achievement = null;
			// Matches by substring, so the first cached achievement whose ID contains the mapped
			// name is used.
			if (achievements != null)
				achievement = System.Linq.Enumerable.FirstOrDefault(achievements, a => a.id.Contains(achievementName));

			// if the achievement is not found:
			if (achievement == null)
			{
				// create a dummy:
				achievement = Social.CreateAchievement();
				achievement.id = achievementName;
			}

			// before becomes the higher of local and platform progress, and when the platform is
			// ahead the local stat is overwritten with its value; example: local 25, gain 25,
			// platform 20 gives before 25, percentCompleted 50 and an increment of 25.
			before = Math.Max(before, achievement.percentCompleted);
			if (achievement.percentCompleted < progress)
			{
				achievement.percentCompleted = progress;
			} else {
				SetFloatStat(achievementStatName, (float)achievement.percentCompleted);
			}

			// An achievement already at 100 is not reported again.
			if (before >= 100)
			{
				return;
			}

			// Report progress
			Debug.Log("Trying to Increment achievement " + achievementName + " "  + percent + " to " + progress + " percent");
			// The increment is the difference of truncated percentages, so going from 0 to 33.3
			// reports 33 steps.
			GooglePlayGames.PlayGamesPlatform.Instance.IncrementAchievement(achievementName, (int)achievement.percentCompleted - (int)before, (bool success) => {
				// handle success or failure
				if (success)
				{
					Debug.Log("Successfully reported achievement progress:" + achievement.id);
				}
				else
				{
					Debug.Log("Failed to report Increment achievement " + achievement.id);
				}
			});
		}

		public override bool DidGetAchievement(string achievementName)
		{
			// Returns false when offline, when the list hasn't loaded, or when no ID matches.
			if (!LoggedIn)
				return false;

			if (achievements != null)
			{
				achievementName = GooglePlayAchievementManager.GetID(achievementName);

				IAchievement achievement = System.Linq.Enumerable.FirstOrDefault(achievements, a => a.id.Contains(achievementName));

				if (achievement != null)
				{
					return achievement.completed;
				}
			}

			return false;
		}

		public override void SetAchievement(string achievementName)
		{
			if (!LoggedIn)
				return;

			achievementName = GooglePlayAchievementManager.GetID(achievementName);

			// Reports full completion; the lambda captures the mapped ID for its log messages.
			Social.ReportProgress(achievementName, 100f, success => {
				// handle success or failure
				if (success)
				{
					Debug.Log("Successfully reported achievement: " + achievementName);
				}
				else
				{
					Debug.Log("Failed to report achievement " + achievementName);
				}
			});
		}

		private void ProcessAuthentication(bool success)
		{
			// LoggedIn gates the achievement calls, and the list is loaded only after a successful
			// login.
			LoggedIn = success;

			if (success)
			{
				Debug.Log("Authenticated, checking achievements");
				UnityEngine.Social.LoadAchievements(ProcessLoadedAchievements);
			}
			else {
				Debug.Log("Failed to authenticate");
			}
		}

		private void ProcessLoadedAchievements(IAchievement[] achievements)
		{
			// An empty result leaves the previous cache, possibly null, unchanged.
			if (achievements.Length == 0)
				Debug.Log("Error: no achievements found");
			else
			{
				Debug.Log("Got " + achievements.Length + " achievements");
				this.achievements = achievements;
			}
		}
	}
}
