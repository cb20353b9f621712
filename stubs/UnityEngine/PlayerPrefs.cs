// Part of the stand-in for the Unity engine: PlayerPrefs, kept in memory and written to PlayerPrefs.json in
// persistentDataPath by Save() and when the host quits; read back by EngineHost.Init.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public sealed class PlayerPrefs
	{
		const string kFileName = "PlayerPrefs.json";

		// Each value is an int, a float or a string, as in Unity.
		static Dictionary<string, object> s_values = new Dictionary<string, object>();

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, kFileName); } }

		public static void SetInt(string key, int value) { s_values[key] = value; }
		public static void SetFloat(string key, float value) { s_values[key] = value; }
		public static void SetString(string key, string value) { s_values[key] = value; }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static string GetString(string key) { return GetString(key, ""); }

		public static int GetInt(string key, int defaultValue)
		{
			object value;
			return s_values.TryGetValue(key, out value) && value is int ? (int)value : defaultValue;
		}

		/// <summary>
		/// Unity also has GetFloat(key, defaultValue); this stub has only the one-argument form, so
		/// a missing key or a value that isn't a float always gives 0.
		/// </summary>
		public static float GetFloat(string key)
		{
			object value;
			return s_values.TryGetValue(key, out value) && value is float ? (float)value : 0f;
		}

		public static string GetString(string key, string defaultValue)
		{
			object value;
			return s_values.TryGetValue(key, out value) && value is string ? (string)value : defaultValue;
		}

		public static bool HasKey(string key)
		{
			return s_values.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			s_values.Remove(key);
		}

		public static void DeleteAll()
		{
			s_values.Clear();
		}

		// The file holds key -> [kind, value], kind being "int", "float" or "string".
		public static void Save()
		{
			Dictionary<string, string[]> file = new Dictionary<string, string[]>();
			foreach (KeyValuePair<string, object> pair in s_values)
			{
				if (pair.Value is int)
					file[pair.Key] = new string[] { "int", ((int)pair.Value).ToString(CultureInfo.InvariantCulture) };
				else if (pair.Value is float)
					file[pair.Key] = new string[] { "float", ((float)pair.Value).ToString("R", CultureInfo.InvariantCulture) };
				else
					file[pair.Key] = new string[] { "string", (string)pair.Value };
			}
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(file));
		}

		internal static void Load()
		{
			s_values.Clear();
			if (!File.Exists(FilePath))
				return;
			Dictionary<string, string[]> file = JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(FilePath));
			foreach (KeyValuePair<string, string[]> pair in file)
			{
				if (pair.Value[0] == "int")
					s_values[pair.Key] = int.Parse(pair.Value[1], CultureInfo.InvariantCulture);
				else if (pair.Value[0] == "float")
					s_values[pair.Key] = float.Parse(pair.Value[1], CultureInfo.InvariantCulture);
				else
					s_values[pair.Key] = pair.Value[1];
			}
		}
	}
}
