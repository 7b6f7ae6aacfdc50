/*
 * Converts objects to indented JSON and back, using Json.NET's default settings.
 */
using Newtonsoft.Json;

public static class JsonWrapper
{
	public static string Serialise(object data)
	{
		return JsonConvert.SerializeObject(data, Formatting.Indented);
	}

	public static T Deserialise<T>(string json)
	{
		return JsonConvert.DeserializeObject<T>(json);
	}
}
