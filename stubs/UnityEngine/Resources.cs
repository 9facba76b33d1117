// Stand-in for UnityEngine.Resources and the assets it loads (engine not available here): reads the output's Resources/ folder
// and the prefabs a host or test registered through EngineHost.RegisterPrefab.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public partial class TextAsset : Object
	{
		public byte[] bytes { get; internal set; }

		public string text
		{
			get { return Encoding.UTF8.GetString(bytes); }
		}
	}

	public partial class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			// Only constructs the object; Unity's CreateInstance also runs Awake and OnEnable.
			return (T)Activator.CreateInstance(typeof(T), true);
		}
	}

	public partial class Texture : Object
	{
		public int width;
		public int height;
	}

	public partial class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}

	public partial class AudioClip : Object
	{
		public int frequency;
		public int channels;
		public int samples;

		public float length
		{
			get { return frequency == 0 ? 0f : (float)samples / frequency; }
		}

		// Reads a PCM .wav header for its rate, channels and sample count.
		internal static AudioClip FromWav(byte[] data)
		{
			AudioClip clip = new AudioClip();
			int pos = 12, bitsPerSample = 16;
			while (pos + 8 <= data.Length)
			{
				string id = Encoding.ASCII.GetString(data, pos, 4);
				int size = BitConverter.ToInt32(data, pos + 4);
				if (id == "fmt ")
				{
					clip.channels = BitConverter.ToInt16(data, pos + 10);
					clip.frequency = BitConverter.ToInt32(data, pos + 12);
					bitsPerSample = BitConverter.ToInt16(data, pos + 22);
				}
				else if (id == "data")
				{
					clip.samples = size / Math.Max(1, clip.channels * bitsPerSample / 8);
					break;
				}
				pos += 8 + size + (size & 1);
			}
			return clip;
		}
	}

	public static class Resources
	{
		public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");

		static readonly string[] extensions = { ".json", ".txt", ".bytes", ".png", ".wav" };

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static Object Load(string path, Type type)
		{
			if (EngineHost.prefabs.TryGetValue(path, out Object registered) && registered && type.IsInstanceOfType(registered))
				return registered;
			foreach (string ext in extensions)
			{
				string file = Path.Combine(root, path + ext);
				if (!File.Exists(file))
					continue;
				// Each call reads the file again and builds a new object, where Unity hands back
				// the same asset for a path it has already loaded.
				Object asset = FromFile(file, ext, type);
				if (asset != null)
				{
					asset.name = Path.GetFileName(path);
					return asset;
				}
			}
			return null;
		}

		static Object FromFile(string file, string ext, Type type)
		{
			byte[] data = File.ReadAllBytes(file);
			if (typeof(ScriptableObject).IsAssignableFrom(type) && type != typeof(ScriptableObject) && ext == ".json")
				return FromJson(Encoding.UTF8.GetString(data), type);
			if (type.IsAssignableFrom(typeof(TextAsset)) && (ext == ".json" || ext == ".txt" || ext == ".bytes"))
				return new TextAsset { bytes = data };
			if (type.IsAssignableFrom(typeof(Texture2D)) && ext == ".png" && data.Length >= 24)
				return new Texture2D(ReadBigEndian(data, 16), ReadBigEndian(data, 20));
			if (type.IsAssignableFrom(typeof(AudioClip)) && ext == ".wav")
				return AudioClip.FromWav(data);
			return null;
		}

		static int ReadBigEndian(byte[] data, int at)
		{
			return data[at] << 24 | data[at + 1] << 16 | data[at + 2] << 8 | data[at + 3];
		}

		// A ScriptableObject asset kept as a .json of its public fields.
		static Object FromJson(string json, Type type)
		{
			Object asset = (Object)Activator.CreateInstance(type, true);
			JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, PropertyNameCaseInsensitive = true };
			options.Converters.Add(new System.Text.Json.Serialization.JsonStringEnumConverter());
			using (JsonDocument doc = JsonDocument.Parse(json))
				foreach (JsonProperty p in doc.RootElement.EnumerateObject())
				{
					FieldInfo f = type.GetField(p.Name, BindingFlags.Instance | BindingFlags.Public);
					if (f != null)
						f.SetValue(asset, p.Value.Deserialize(f.FieldType, options));
				}
			return asset;
		}

		/// <summary>
		/// Frees nothing here; Unity unloads the assets that nothing references.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation();
		}

		/// <summary>
		/// Empty here; Unity frees the asset from memory.
		/// </summary>
		public static void UnloadAsset(Object asset)
		{
		}
	}
}
