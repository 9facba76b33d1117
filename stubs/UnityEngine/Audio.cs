// Stand-in for UnityEngine's AudioSource and AssetBundle (engine not available here): a source plays nothing and is
// "playing" until its clip's length has passed; a bundle is a zip file whose entries are "set/.../clip.wav".
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public partial class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		// Unscaled time the clip starts (after any delay); negative when stopped.
		float startTime = -1f;

		// From Play until the clip's length has passed on the unscaled clock (a delayed clip counts as playing).
		public bool isPlaying
		{
			get
			{
				if (startTime < 0f || clip == null || clip.length <= 0f)
					return false;
				return loop || Time.unscaledTime < startTime + clip.length;
			}
		}

		public void Play()
		{
			PlayDelayed(0f);
		}

		public void PlayDelayed(float delay)
		{
			startTime = Time.unscaledTime + delay;
		}

		public void Stop()
		{
			startTime = -1f;
		}
	}

	public partial class AssetBundle : Object
	{
		// Entry data by lower-cased entry name, as Unity lower-cases a bundle's asset names.
		readonly Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>();

		// A zip archive's bytes; null (with an error) when they are not one.
		public static AssetBundle LoadFromMemory(byte[] binary)
		{
			AssetBundle bundle = new AssetBundle();
			try
			{
				using (ZipArchive zip = new ZipArchive(new MemoryStream(binary), ZipArchiveMode.Read))
					foreach (ZipArchiveEntry entry in zip.Entries)
					{
						if (entry.FullName.EndsWith("/"))
							continue;
						MemoryStream data = new MemoryStream();
						using (Stream s = entry.Open())
							s.CopyTo(data);
						bundle.entries[entry.FullName.ToLowerInvariant()] = data.ToArray();
					}
			}
			catch (InvalidDataException)
			{
				Debug.LogError("Failed to decompress data for the AssetBundle 'Memory'.");
				return null;
			}
			return bundle;
		}

		public string[] GetAllAssetNames()
		{
			return new List<string>(entries.Keys).ToArray();
		}

		public T LoadAsset<T>(string name) where T : Object
		{
			byte[] data;
			if (!entries.TryGetValue(name.ToLowerInvariant(), out data))
				return null;
			Object asset = null;
			if (typeof(T).IsAssignableFrom(typeof(AudioClip)) && name.EndsWith(".wav", StringComparison.OrdinalIgnoreCase))
				asset = AudioClip.FromWav(data);
			if (asset != null)
				asset.name = Path.GetFileNameWithoutExtension(name);
			return asset as T;
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			entries.Clear();
		}
	}
}
