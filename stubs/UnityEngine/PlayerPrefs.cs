// Stand-in for UnityEngine.PlayerPrefs and Application (engine not available here): prefs in memory, read from the file
// under persistentDataPath on first use and written there on Save.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

	public static class Application
	{
		/// <summary>
		/// A fixed value in this stub, where Unity reports the platform the player actually runs
		/// on.
		/// </summary>
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "GamePersistentData");
		public static string dataPath = AppContext.BaseDirectory;
		public static string streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
		public static bool isEditor = false;
		public static bool isPlaying = true;
		public static int targetFrameRate = -1;
		public static string version = "1.0";

		public static bool isMobilePlatform
		{
			get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; }
		}

		/// <summary>
		/// Only logs in this stub; Unity closes the player outside the editor and writes
		/// PlayerPrefs to disk, and neither happens here.
		/// </summary>
		public static void Quit()
		{
			Debug.Log("Application.Quit");
		}

		/// <summary>
		/// Only logs the address in this stub, unlike Unity, which opens it in the system's
		/// browser.
		/// </summary>
		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL " + url);
		}
	}

	public static class PlayerPrefs
	{
		static readonly Dictionary<string, string> memory = new Dictionary<string, string>();
		static bool loaded;

		// What was saved is read on first use, as the player does when it starts.
		static Dictionary<string, string> values
		{
			get
			{
				if (!loaded)
				{
					loaded = true;
					if (File.Exists(FilePath))
						foreach (KeyValuePair<string, string> pair in JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)))
							memory[pair.Key] = pair.Value;
				}
				return memory;
			}
		}

		static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
		}

		public static void SetInt(string key, int value)
		{
			values[key] = value.ToString(CultureInfo.InvariantCulture);
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			return values.TryGetValue(key, out string v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : defaultValue;
		}

		public static void SetFloat(string key, float value)
		{
			values[key] = value.ToString("R", CultureInfo.InvariantCulture);
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			return values.TryGetValue(key, out string v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : defaultValue;
		}

		public static void SetString(string key, string value)
		{
			values[key] = value;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			return values.TryGetValue(key, out string v) ? v : defaultValue;
		}

		public static bool HasKey(string key)
		{
			return values.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			values.Remove(key);
		}

		public static void DeleteAll()
		{
			memory.Clear();
			loaded = true;
		}

		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
		}

		// Host side: drops what is in memory, as a restart of the player would; what was saved is read on next use.
		public static void Reload()
		{
			memory.Clear();
			loaded = false;
		}
	}
}
