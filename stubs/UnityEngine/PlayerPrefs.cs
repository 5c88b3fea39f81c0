// Stand-in for Unity's engine: PlayerPrefs, kept as JSON in Application.persistentDataPath/playerprefs.json.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		class Entry
		{
			public string Type { get; set; }
			public string Value { get; set; }
		}

		static Dictionary<string, Entry> s_values;

		static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); }
		}

		internal static void Reload()
		{
			s_values = new Dictionary<string, Entry>();
			string path = FilePath;
			if (File.Exists(path))
				s_values = JsonSerializer.Deserialize<Dictionary<string, Entry>>(File.ReadAllText(path)) ?? new Dictionary<string, Entry>();
		}

		static Dictionary<string, Entry> Values
		{
			get
			{
				if (s_values == null)
					Reload();
				return s_values;
			}
		}

		/// <summary>
		/// The whole file is rewritten on every set, while Unity keeps changes in memory until Save
		/// is called or the application quits.
		/// </summary>
		static void Set(string key, string type, string value)
		{
			Values[key] = new Entry { Type = type, Value = value };
			Save();
		}

		static Entry Get(string key, string type)
		{
			Entry e;
			return Values.TryGetValue(key, out e) && e.Type == type ? e : null;
		}

		public static void SetInt(string key, int value)
		{
			Set(key, "int", value.ToString(System.Globalization.CultureInfo.InvariantCulture));
		}

		public static void SetFloat(string key, float value)
		{
			Set(key, "float", value.ToString("R", System.Globalization.CultureInfo.InvariantCulture));
		}

		public static void SetString(string key, string value)
		{
			Set(key, "string", value ?? "");
		}

		public static int GetInt(string key, int defaultValue)
		{
			Entry e = Get(key, "int");
			return e == null ? defaultValue : int.Parse(e.Value, System.Globalization.CultureInfo.InvariantCulture);
		}

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public static float GetFloat(string key, float defaultValue)
		{
			Entry e = Get(key, "float");
			return e == null ? defaultValue : float.Parse(e.Value, System.Globalization.CultureInfo.InvariantCulture);
		}

		public static float GetFloat(string key)
		{
			return GetFloat(key, 0f);
		}

		public static string GetString(string key, string defaultValue)
		{
			Entry e = Get(key, "string");
			return e == null ? defaultValue : e.Value;
		}

		public static string GetString(string key)
		{
			return GetString(key, "");
		}

		public static bool HasKey(string key)
		{
			return Values.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			if (Values.Remove(key))
				Save();
		}

		public static void DeleteAll()
		{
			Values.Clear();
			Save();
		}

		public static void Save()
		{
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Values, new JsonSerializerOptions { WriteIndented = true }));
		}
	}
}
