// Stand-in for UnityEngine (Unity cannot be had here): Resources (data files as TextAsset, blank placeholders for art), textures, audio clips.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] data;
		public TextAsset(string name, byte[] data) { this.name = name; this.data = data; }
		public TextAsset() : this("", new byte[0]) { }
		public byte[] bytes { get { return data; } }
		public string text { get { return new UTF8Encoding(false).GetString(data).TrimStart('\uFEFF'); } }
	}

	public class Texture : Object
	{
		public int width = 1, height = 1;
	}
	public class Texture2D : Texture
	{
		// A valid 1x1 transparent PNG.
		internal static readonly byte[] BlankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");
		public Texture2D() { }
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		// Reads the size from the PNG header; the pixels are not kept.
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
			width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
			height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
			return true;
		}
		public byte[] EncodeToPNG() { return BlankPng; }
	}
	public class AudioClip : Object
	{
		public float length;
	}

	public static class Resources
	{
		// Where data files are looked up: <root>/<path>.<xml|txt|json|bytes>.
		public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");
		static readonly string[] extensions = { "", ".xml", ".txt", ".json", ".bytes" };

		static TextAsset LoadText(string path)
		{
			foreach (string ext in extensions)
			{
				string file = Path.Combine(root, path + ext);
				if (File.Exists(file)) return new TextAsset(Path.GetFileNameWithoutExtension(path), File.ReadAllBytes(file));
			}
			return null;
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		// No art is shipped: art comes back as a blank object of the requested kind (a texture by default), prefabs as null.
		public static Object Load(string path, Type type)
		{
			if (type.IsAssignableFrom(typeof(TextAsset)) && LoadText(path) is TextAsset text) return text;
			Object blank = null;
			if (type.IsAssignableFrom(typeof(Texture2D))) blank = new Texture2D();
			else if (!type.IsAbstract && type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)
				blank = (Object)Activator.CreateInstance(type);
			if (blank != null) blank.name = Path.GetFileName(path);
			return blank;
		}
	}
}
