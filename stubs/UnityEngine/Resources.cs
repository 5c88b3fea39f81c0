// Stand-in for Unity's engine: Resources, reading files under <app dir>/Resources.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly string[] s_text = { ".xml", ".txt", ".json", ".bytes", ".csv" };
		static readonly string[] s_image = { ".png", ".jpg", ".jpeg" };
		static readonly string[] s_audio = { ".mp3", ".ogg", ".wav" };

		static string Root
		{
			get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		static Object Load(string path, Type type)
		{
			GameObject prefab = EngineHost.GetPrefab(path);
			if (prefab != null && type.IsAssignableFrom(typeof(GameObject)))
				return prefab;
			string[] parts = path.Replace('\\', '/').Split('/');
			string dir = FindDir(parts, parts.Length - 1);
			if (dir == null)
				return null;
			foreach (string file in Sorted(Directory.GetFiles(dir)))
			{
				if (!string.Equals(Path.GetFileNameWithoutExtension(file), parts[parts.Length - 1], StringComparison.OrdinalIgnoreCase))
					continue;
				Object o = Make(file, type);
				if (o != null)
					return o;
			}
			return null;
		}

		// Resources paths are case-insensitive, as in Unity.
		static string FindDir(string[] parts, int count)
		{
			string dir = Root;
			if (!Directory.Exists(dir))
				return null;
			for (int i = 0; i < count; i++)
			{
				if (parts[i].Length == 0)
					continue;
				string next = null;
				foreach (string d in Sorted(Directory.GetDirectories(dir)))
				{
					if (string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase))
					{
						next = d;
						break;
					}
				}
				if (next == null)
					return null;
				dir = next;
			}
			return dir;
		}

		static List<string> Sorted(string[] paths)
		{
			List<string> list = new List<string>(paths);
			list.Sort(StringComparer.Ordinal);
			return list;
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			List<T> list = new List<T>();
			string[] parts = path.Replace('\\', '/').Split('/');
			string dir = FindDir(parts, parts.Length);
			if (dir == null)
				return list.ToArray();
			foreach (string file in Sorted(Directory.GetFiles(dir, "*", SearchOption.AllDirectories)))
			{
				if (Make(file, typeof(T)) is T o)
					list.Add(o);
			}
			return list.ToArray();
		}

		static Object Make(string file, Type type)
		{
			string ext = Path.GetExtension(file).ToLowerInvariant();
			string name = Path.GetFileNameWithoutExtension(file);
			Object o = null;
			if (Array.IndexOf(s_text, ext) >= 0)
				o = new TextAsset(File.ReadAllText(file));
			else if (Array.IndexOf(s_image, ext) >= 0)
			{
				// Image files are never decoded here: each becomes a 100 by 100 texture, while
				// Unity gives the image's real size and pixels.
				Texture2D tex = new Texture2D(100, 100) { m_name = name };
				o = type != typeof(Sprite) ? tex : Sprite.Create(tex, new Rect(0f, 0f, 100f, 100f), new Vector2(0.5f, 0.5f));
			}
			else if (Array.IndexOf(s_audio, ext) >= 0)
				o = new AudioClip();
			if (o == null || !type.IsInstanceOfType(o))
				return null;
			o.m_name = name;
			return o;
		}
	}
}
