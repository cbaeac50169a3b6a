// Stand-in for the Unity engine (UnityEngine): Resources (loads TextAssets from the game's shipped Resources folder;
// anything not shipped is null) and TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] m_Bytes;

		internal TextAsset(string name, byte[] bytes)
		{
			this.name = name;
			m_Bytes = bytes;
		}

		public byte[] bytes
		{
			get { return (byte[])m_Bytes.Clone(); }
		}

		public string text
		{
			get
			{
				int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
			}
		}

		public override string ToString()
		{
			return text;
		}
	}

	public static class Resources
	{
		static readonly string[] s_Extensions = { ".csv", ".txt", ".bytes", ".json", ".xml" };
		static readonly Dictionary<string, TextAsset> s_Loaded = new Dictionary<string, TextAsset>(StringComparer.OrdinalIgnoreCase);

		internal static void ClearCache()
		{
			s_Loaded.Clear();
		}

		static string Folder()
		{
			if (!string.IsNullOrEmpty(StandIn.ResourcesFolder))
				return StandIn.ResourcesFolder;
			foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
			{
				for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
				{
					string candidate = Path.Combine(d.FullName, "Resources");
					if (Directory.Exists(candidate))
						return candidate;
				}
			}
			return null;
		}

		static TextAsset LoadText(string path)
		{
			if (string.IsNullOrEmpty(path))
				return null;
			TextAsset asset;
			if (s_Loaded.TryGetValue(path, out asset) && asset != null)
				return asset;
			string folder = Folder();
			if (folder == null)
				return null;
			foreach (string ext in s_Extensions)
			{
				string file = FindFile(folder, path.Replace('\\', '/') + ext);
				if (file != null)
				{
					asset = new TextAsset(Path.GetFileName(path), File.ReadAllBytes(file));
					s_Loaded[path] = asset;
					return asset;
				}
			}
			return null;
		}

		static string FindFile(string folder, string relative)
		{
			string exact = Path.Combine(folder, relative);
			if (File.Exists(exact))
				return exact;
			string dir = folder;
			string[] parts = relative.Split('/');
			for (int i = 0; i < parts.Length; i++)
			{
				if (!Directory.Exists(dir))
					return null;
				string next = null;
				IEnumerable<string> entries = i == parts.Length - 1 ? Directory.EnumerateFiles(dir) : Directory.EnumerateDirectories(dir);
				foreach (string e in entries)
				{
					if (string.Equals(Path.GetFileName(e), parts[i], StringComparison.OrdinalIgnoreCase))
					{
						next = e;
						break;
					}
				}
				if (next == null)
					return null;
				dir = next;
			}
			return dir;
		}

		public static Object Load(string path)
		{
			return LoadText(path);
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			// Any type that a TextAsset cannot satisfy gives null here, unlike Unity, which also
			// loads prefabs, textures and other asset kinds.
			if (systemTypeInstance != null && !systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
				return null;
			return LoadText(path);
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Engine.AllGameObjects())
			{
				if (type.IsInstanceOfType(go))
					found.Add(go);
				foreach (Component c in go.m_Components)
				{
					if (type.IsInstanceOfType(c))
						found.Add(c);
				}
			}
			foreach (TextAsset t in s_Loaded.Values)
			{
				if (type.IsInstanceOfType(t))
					found.Add(t);
			}
			return found.ToArray();
		}

		/// <summary>
		/// Does nothing here, so the asset stays cached, unlike Unity, which frees the asset's
		/// loaded data.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload)
		{
		}

		public static void UnloadUnusedAssets()
		{
		}
	}

	public static class PlayerPrefs
	{
		/// <summary>
		/// Values live only in this in-memory dictionary for the life of the process, unlike Unity,
		/// which persists PlayerPrefs between runs.
		/// </summary>
		static readonly Dictionary<string, string> s_Values = new Dictionary<string, string>();

		internal static void Clear()
		{
			lock (s_Values)
				s_Values.Clear();
		}

		public static bool HasKey(string key)
		{
			lock (s_Values)
				return s_Values.ContainsKey(key);
		}

		public static string GetString(string key, string defaultValue)
		{
			string value;
			lock (s_Values)
				return s_Values.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static void SetString(string key, string value)
		{
			lock (s_Values)
				s_Values[key] = value;
		}

		/// <summary>
		/// Empty here, unlike Unity, which writes modified preferences to disk.
		/// </summary>
		public static void Save()
		{
		}
	}
}
