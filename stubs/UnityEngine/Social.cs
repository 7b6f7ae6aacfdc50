// Stand-in for UnityEngine.SocialPlatforms (Unity cannot be had here): a local social platform, sign-in succeeds, achievements kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
	}
	public interface ILocalUser : IUserProfile
	{
		void Authenticate(Action<bool> callback);
		bool authenticated { get; }
	}
	public interface IAchievement
	{
		string id { get; set; }
		double percentCompleted { get; set; }
		bool completed { get; }
		DateTime lastReportedDate { get; }
		void ReportProgress(Action<bool> callback);
	}
	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
		void LoadAchievements(Action<IAchievement[]> callback);
		IAchievement CreateAchievement();
		void ShowAchievementsUI();
	}

	public class Local : ISocialPlatform
	{
		class User : ILocalUser
		{
			public string userName { get { return "Player"; } }
			public string id { get { return "0"; } }
			public bool authenticated { get; private set; }
			public void Authenticate(Action<bool> callback) { authenticated = true; callback?.Invoke(true); }
		}
		class Achievement : IAchievement
		{
			internal Local platform;
			public string id { get; set; }
			public double percentCompleted { get; set; }
			public bool completed { get { return percentCompleted >= 100.0; } }
			public DateTime lastReportedDate { get; internal set; }
			public void ReportProgress(Action<bool> callback) { platform.ReportProgress(id, percentCompleted, callback); }
		}

		readonly User user = new User();
		public readonly Dictionary<string, IAchievement> achievements = new Dictionary<string, IAchievement>();
		public ILocalUser localUser { get { return user; } }
		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (!user.authenticated) { callback?.Invoke(false); return; }
			var a = (Achievement)(achievements.TryGetValue(achievementID, out IAchievement found) ? found : CreateAchievement());
			a.id = achievementID;
			a.percentCompleted = Math.Max(a.percentCompleted, progress);
			a.lastReportedDate = DateTime.Now;
			achievements[achievementID] = a;
			callback?.Invoke(true);
		}
		public void LoadAchievements(Action<IAchievement[]> callback) { callback?.Invoke(achievements.Values.ToArray()); }
		public IAchievement CreateAchievement() { return new Achievement { platform = this }; }
		public void ShowAchievementsUI() { Console.WriteLine("Achievements: " + string.Join(", ", achievements.Values.Select(a => a.id + " " + a.percentCompleted + "%"))); }
	}
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
	/// <summary>
	/// Unlike Unity's GameCenterPlatform, which talks to Game Center, this one is the in-memory
	/// Local platform unchanged.
	/// </summary>
	public class GameCenterPlatform : Local
	{
		/// <summary>
		/// The setting is ignored here, unlike Unity, where on iOS it sets whether Game Center
		/// shows a banner when an achievement is completed.
		/// </summary>
		public static void ShowDefaultAchievementCompletionBanner(bool value) { }
	}
}

namespace UnityEngine
{
	public static class Social
	{
		// The active platform (a Google Play stand-in may set itself here).
		public static ISocialPlatform Active = new Local();
		public static ILocalUser localUser { get { return Active.localUser; } }
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
		public static void LoadAchievements(Action<IAchievement[]> callback) { Active.LoadAchievements(callback); }
		public static IAchievement CreateAchievement() { return Active.CreateAchievement(); }
		public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
	}
}
