/*
 * Keeps each save as two text files named after it under Unity's persistent data path:
 * saveName.sav holds the data and saveName.meta holds its summary. A save counts as present when
 * its .sav file exists, and the .meta file is read on its own.
 */
using System.IO;
using UnityEngine;

public static class SaveLoad
{
	static string PathOf(string saveName, string extension)
	{
		return Path.Combine(Application.persistentDataPath, saveName + extension);
	}

	public static void Save(string saveName, string json, string metaJson)
	{
		// CreateDirectory does nothing when the folder already exists, and it makes sure the
		// folder is there before the two writes below.
		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllText(PathOf(saveName, ".sav"), json);
		File.WriteAllText(PathOf(saveName, ".meta"), metaJson);
	}

	public static string Load(string saveName)
	{
		return IsValid(saveName) ? File.ReadAllText(PathOf(saveName, ".sav")) : null;
	}

	public static string LoadMeta(string saveName)
	{
		string path = PathOf(saveName, ".meta");
		return File.Exists(path) ? File.ReadAllText(path) : null;
	}

	public static void Delete(string saveName)
	{
		File.Delete(PathOf(saveName, ".sav"));
		File.Delete(PathOf(saveName, ".meta"));
	}

	public static bool IsValid(string saveName)
	{
		return File.Exists(PathOf(saveName, ".sav"));
	}
}
