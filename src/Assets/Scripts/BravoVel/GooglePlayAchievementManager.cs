/*
 * Maps achievement names to Google Play ids loaded from XML. LoadAchievements replaces the whole
 * map, and GetID falls back to the name itself for any name that has no id.
 */
using System.Collections.Generic;

namespace BravoVel
{
	// Google Play ids of the achievements, read from GooglePlayAchievementData XML (<Achievement name=".." id=".."/>).
	public static class GooglePlayAchievementManager
	{
		private static Dictionary<string, string> ids = new Dictionary<string, string>();

		public static void LoadAchievements(string name, string folder)
		{
			ids.Clear();
			GooglePlayAchievementData data = XMLManager.LoadXMLData<GooglePlayAchievementData>(name, folder);
			if (data != null)
				foreach (GooglePlayAchievement a in data.achievements)
					ids[a.name] = a.id;
		}

		public static string GetID(string achievementName)
		{
			string id;
			return ids.TryGetValue(achievementName, out id) ? id : achievementName;
		}
	}
}
