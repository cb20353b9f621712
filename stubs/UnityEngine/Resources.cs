// Part of the stand-in for the Unity engine: Resources and TextAsset. Text assets are the files of the host's
// Resources folder (name without extension, any of .txt .csv .xml .json .bytes; found regardless of case).
// Art the code asks for by type (textures, fonts, materials, audio, ...) that isn't there is a blank
// placeholder; prefabs and scenes are not written, so a missing GameObject (or untyped) load is null.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		byte[] m_bytes = new byte[0];
		string m_sText;

		public TextAsset()
		{
		}

		internal TextAsset(string name, byte[] bytes)
		{
			this.name = name;
			m_bytes = bytes;
		}

		// Decoded as UTF-8, or as the byte order mark says.
		public string text
		{
			get
			{
				if (m_sText == null)
				{
					using (StreamReader reader = new StreamReader(new MemoryStream(m_bytes), System.Text.Encoding.UTF8, true))
						m_sText = reader.ReadToEnd();
				}
				return m_sText;
			}
		}

		public override string ToString()
		{
			return text;
		}
	}

	public sealed class Resources
	{
		static readonly string[] s_textExtensions = { ".txt", ".csv", ".xml", ".json", ".bytes" };

		// Lower-cased name with '/' separators and no extension -> file.
		static Dictionary<string, string> s_files = new Dictionary<string, string>();
		static Dictionary<(string, Type), Object> s_loaded = new Dictionary<(string, Type), Object>();

		internal static void Init(string resourcesFolder)
		{
			s_files.Clear();
			s_loaded.Clear();
			if (resourcesFolder == null || !Directory.Exists(resourcesFolder))
				return;
			foreach (string file in Directory.GetFiles(resourcesFolder, "*", SearchOption.AllDirectories))
			{
				if (Array.IndexOf(s_textExtensions, Path.GetExtension(file).ToLowerInvariant()) < 0)
					continue;
				string relative = Path.GetRelativePath(resourcesFolder, file).Replace('\\', '/');
				string key = relative.Substring(0, relative.Length - Path.GetExtension(file).Length).ToLowerInvariant();
				if (!s_files.ContainsKey(key))
					s_files.Add(key, file);
			}
		}

		// A prefab the host built (EngineHost.Prefab), loaded untyped or as a GameObject (or as a component of its root).
		internal static void AddPrefab(string path, GameObject prefab)
		{
			string key = path.Replace('\\', '/').ToLowerInvariant();
			s_loaded[(key, typeof(Object))] = prefab;
			s_loaded[(key, typeof(GameObject))] = prefab;
		}

		internal static IEnumerable<Object> LoadedAssets { get { return s_loaded.Values; } }

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			string key = path.Replace('\\', '/').ToLowerInvariant();
			Object asset;
			if (s_loaded.TryGetValue((key, systemTypeInstance), out asset))
				return asset;

			string file;
			if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)) && s_files.TryGetValue(key, out file))
				asset = new TextAsset(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file));
			else if (typeof(Component).IsAssignableFrom(systemTypeInstance) && s_loaded.TryGetValue((key, typeof(GameObject)), out asset))
				asset = ((GameObject)asset).GetComponent(systemTypeInstance);     // a host prefab, as a component of its root
			else
				asset = Placeholder(Path.GetFileName(path), systemTypeInstance);

			if (asset != null)
				s_loaded[(key, systemTypeInstance)] = asset;
			return asset;
		}

		// A blank asset of the asked type; null for what only a prefab or a data file could give.
		static Object Placeholder(string name, Type type)
		{
			if (type == typeof(Object) || type == typeof(GameObject) || type == typeof(Transform) || type == typeof(TextAsset))
				return null;
			if (typeof(Component).IsAssignableFrom(type))
				return new GameObject(name, true).AddComponent(type);
			if (type == typeof(Texture))
				type = typeof(Texture2D);     // a texture asset is a Texture2D
			try
			{
				Object asset = (Object)Activator.CreateInstance(type);
				asset.name = name;
				return asset;
			}
			catch (MissingMethodException)
			{
				return null;
			}
		}

		// The text assets in a folder and its subfolders; there are no other kinds of assets to list.
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			List<Object> found = new List<Object>();
			string prefix = path.Replace('\\', '/').Trim('/').ToLowerInvariant();
			if (prefix.Length > 0)
				prefix += "/";
			if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
			{
				List<string> keys = new List<string>(s_files.Keys);
				keys.Sort(StringComparer.Ordinal);
				foreach (string key in keys)
				{
					if (key.StartsWith(prefix, StringComparison.Ordinal))
						found.Add(Load(key, typeof(TextAsset)));
				}
			}
			Object[] array = (Object[])Array.CreateInstance(systemTypeInstance, found.Count);
			found.CopyTo(array);
			return array;
		}

		public static void UnloadAsset(Object assetToUnload)
		{
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation op = new AsyncOperation();
			op.isDone = true;
			return op;
		}

		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			return Object.FindObjectsOfTypeAll(type);
		}
	}
}
