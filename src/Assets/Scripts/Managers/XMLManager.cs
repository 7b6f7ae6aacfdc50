/*
 * Loads the text asset at folder plus name from Resources and deserialises it as T; a missing
 * asset is logged and yields T's default, which is null for classes.
 */
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

public static class XMLManager
{
	public static T LoadXMLData<T>(string name, string folder)
	{
		TextAsset asset = Resources.Load(folder + name) as TextAsset;
		if (asset == null)
		{
			Debug.LogError("XML not found: " + folder + name);
			return default(T);
		}

		using (StringReader reader = new StringReader(asset.text))
		{
			return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
		}
	}
}
