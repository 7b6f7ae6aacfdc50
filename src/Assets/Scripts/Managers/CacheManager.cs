/// <summary>
/// Stores strings in the current game's cacheData, lowercasing keys so lookups ignore case; Get
/// returns an empty string for a missing key or when there is no game.
/// </summary>
public static class CacheManager
{
	public static void Set(string key, string value)
	{
		Game.current.cacheData[key.ToLower()] = value;
	}

	public static string Get(string key)
	{
		return Exists(key) ? Game.current.cacheData[key.ToLower()] : string.Empty;
	}

	public static bool Exists(string key)
	{
		return key != null && Game.current != null && Game.current.cacheData != null && Game.current.cacheData.ContainsKey(key.ToLower());
	}
}
