/*
 * Base class for a platform's stats and achievements service, declaring the stat, achievement and
 * display operations each platform implements. The constructor registers every new object as the
 * shared instance. Initialize optionally requests the local user's stats with no user id, then
 * calls the given callback as soon as that request returns.
 */
namespace BravoVel
{
	// The platform's stats and achievements service; the one made last is the instance.
	public abstract class StatsAndAchievements
	{
		public static StatsAndAchievements instance;

		/// <summary>
		/// Only subclasses can set this.
		/// </summary>
		public bool LoggedIn { get; protected set; }

		protected StatsAndAchievements()
		{
			instance = this;
		}

		public virtual void Initialize(bool requestLocalUserStats = false, System.Action delegateStatsRecieved = null)
		{
			if (requestLocalUserStats)
				RequestUserStats(null);
			if (delegateStatsRecieved != null)
				delegateStatsRecieved();
		}

		public abstract void ShowAchievements();
		public abstract void Terminate();
		public abstract void RequestUserStats(object forUserID);
		public abstract void StoreStats();
		public abstract void ResetStats(bool includeAchievements = false);
		public abstract int GetIntStat(string statName);
		public abstract float GetFloatStat(string statName);
		public abstract void SetIntStat(string statName, int value);
		public abstract void SetFloatStat(string statName, float value);
		public abstract void IncrementAchievementStat(string achievementStatName, string achievementName, int amount, int target, bool manualUpdate = false);
		public abstract bool DidGetAchievement(string achievementName);
		public abstract void SetAchievement(string achievementName);
	}
}
