using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The game's audio manager: plays voice lines (VO) one at a time and sound effects (SFX) from the audio asset
/// bundle, whose entries are "set/.../clip.ext" ("vo/room_hub/intro_01.wav", "sfx/game_tunes/songs/x.wav").
/// A clip the bundle lacks plays as silence of no length. Persistent: created by the bootstrap.
/// </summary>
public class BraviRix : MonoBehaviour
{
	public static BraviRix instance;

	public event Action<string> OnVOComplete;
	public event Action<string> OnVOChainComplete;
	public event Action<float> OnAssetBundleProgress;
	public event Action<bool> OnAssetBundleComplete;

	// Id the next OnVOComplete passes: the clip's name, or what SetID gives right after PlayVO.
	public string CurrentVOID;

	AssetBundle bundle;
	List<string> assetNames = new List<string>();
	Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();

	AudioSource voSource;
	BraviRixTrackInstance currentVO;
	int voFrame;
	float voStartTime;
	string[] chainClips;
	BraviRixVO[] chainSets;
	int chainIndex;
	float chainVolume;
	float chainDelay;

	class Sound
	{
		public AudioSource source;
		public string key;
		public string id;
	}

	List<Sound> sounds = new List<Sound>();
	Sound lastSound;
	string currentSFXID;

	// The id of the sound last played (SetID tags it), read by IsSoundIDPlaying.
	public string CurrentSFXID
	{
		get { return currentSFXID; }
		set
		{
			currentSFXID = value;
			if (lastSound != null)
			{
				lastSound.id = value;
			}
		}
	}

	void Awake()
	{
		instance = this;
		voSource = gameObject.AddComponent<AudioSource>();
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	// VO runs on unscaled time, so it also completes while content is paused.
	void Update()
	{
		if (currentVO == null || Time.frameCount <= voFrame || Time.unscaledTime < voStartTime || voSource.isPlaying)
		{
			return;
		}
		currentVO = null;
		string id = CurrentVOID;
		if (OnVOComplete != null)
		{
			OnVOComplete(id);
		}
		// A handler that played or stopped VO has ended the chain.
		if (chainClips == null || currentVO != null)
		{
			return;
		}
		chainIndex++;
		if (chainIndex < chainClips.Length)
		{
			Play(chainClips[chainIndex], chainSets[Math.Min(chainIndex, chainSets.Length - 1)], chainVolume, chainDelay);
			return;
		}
		chainClips = null;
		if (OnVOChainComplete != null)
		{
			OnVOChainComplete(id);
		}
	}

	// ASSET BUNDLE
	// Reads the bundle from the path in Resources/BraviRixSettings.json (relative to the game's folder).
	public IEnumerator DownloadAssetBundle()
	{
		yield return null;
		TextAsset settings = Resources.Load<TextAsset>("BraviRixSettings");
		string path = Path.Combine(Application.dataPath, JSON.Parse(settings.text)["assetBundlePath"].Value);
		AssetBundle loaded = null;
		if (File.Exists(path))
		{
			byte[] data;
			using (FileStream file = File.OpenRead(path))
			{
				data = new byte[file.Length];
				int read = 0;
				while (read < data.Length)
				{
					read += file.Read(data, read, Math.Min(65536, data.Length - read));
					if (OnAssetBundleProgress != null)
					{
						OnAssetBundleProgress((float)read / data.Length);
					}
					yield return null;
				}
			}
			loaded = AssetBundle.LoadFromMemory(data);
		}
		if (loaded != null)
		{
			if (bundle != null)
			{
				bundle.Unload(false);
			}
			bundle = loaded;
			assetNames = new List<string>(bundle.GetAllAssetNames());
			clips.Clear();
		}
		else
		{
			Debug.LogWarning("No audio asset bundle at " + path);
		}
		if (OnAssetBundleComplete != null)
		{
			OnAssetBundleComplete(loaded != null);
		}
	}

	// CLIPS
	static string SetPath(BraviRixVO set)
	{
		return set == BraviRixVO.All ? "vo" : "vo/" + set.ToString().ToLowerInvariant().Replace("__", "/");
	}

	static string SetPath(BraviRixSFX set)
	{
		return set == BraviRixSFX.All ? "sfx" : "sfx/" + set.ToString().ToLowerInvariant().Replace("__", "/");
	}

	List<string> AssetsInSet(string setPath)
	{
		return assetNames.FindAll(a => a.Substring(0, a.LastIndexOf("/")) == setPath);
	}

	// The clip from the cache or the bundle; null when the bundle lacks it.
	AudioClip GetClip(string clipName, string setPath)
	{
		string key = setPath + "/" + clipName.ToLowerInvariant();
		AudioClip clip;
		if (clips.TryGetValue(key, out clip))
		{
			return clip;
		}
		string fileName = AssetsInSet(setPath).CheckFileExists(clipName.ToLowerInvariant());
		if (fileName == null)
		{
			return null;
		}
		clip = bundle.LoadAsset<AudioClip>(setPath + "/" + fileName);
		clips[key] = clip;
		return clip;
	}

	void UnloadClip(string clipName, string setPath)
	{
		clips.Remove(setPath + "/" + clipName.ToLowerInvariant());
	}

	public void LoadVOClips(string clipName, BraviRixVO set)
	{
		GetClip(clipName, SetPath(set));
	}

	public void LoadVOClips(string[] clipNames, BraviRixVO set)
	{
		foreach (string clipName in clipNames)
		{
			LoadVOClips(clipName, set);
		}
	}

	public void UnloadVOClips(string clipName, BraviRixVO set)
	{
		UnloadClip(clipName, SetPath(set));
	}

	public void UnloadVOClips(string[] clipNames, BraviRixVO set)
	{
		foreach (string clipName in clipNames)
		{
			UnloadVOClips(clipName, set);
		}
	}

	public void LoadSFXClips(string clipName, BraviRixSFX set)
	{
		GetClip(clipName, SetPath(set));
	}

	public void LoadSFXClips(string[] clipNames, BraviRixSFX set)
	{
		foreach (string clipName in clipNames)
		{
			LoadSFXClips(clipName, set);
		}
	}

	public void UnloadSFXClips(string clipName, BraviRixSFX set)
	{
		UnloadClip(clipName, SetPath(set));
	}

	public void UnloadSFXClips(string[] clipNames, BraviRixSFX set)
	{
		foreach (string clipName in clipNames)
		{
			UnloadSFXClips(clipName, set);
		}
	}

	public void LoadSFXSet(BraviRixSFX set)
	{
		string setPath = SetPath(set);
		if (!assetNames.CheckSetExists(setPath))
		{
			return;
		}
		foreach (string asset in AssetsInSet(setPath))
		{
			GetClip(Path.GetFileNameWithoutExtension(asset), setPath);
		}
	}

	public void UnloadSFXSet(BraviRixSFX set)
	{
		string setPath = SetPath(set);
		foreach (string key in new List<string>(clips.Keys))
		{
			if (key.Substring(0, key.LastIndexOf("/")) == setPath)
			{
				clips.Remove(key);
			}
		}
	}

	// VO
	// The last flag is passed by callers but implies nothing the game relies on, so it changes nothing here.
	public BraviRixTrackInstance PlayVO(string clip, BraviRixVO set, float volume = 1, float delay = 0, bool b = true)
	{
		StopVO();
		return Play(clip, set, volume, delay);
	}

	// A new VO replaces the one playing, which then does not complete.
	BraviRixTrackInstance Play(string clip, BraviRixVO set, float volume, float delay)
	{
		voSource.Stop();
		voSource.clip = GetClip(clip, SetPath(set));
		voSource.volume = volume;
		voSource.PlayDelayed(delay);
		voFrame = Time.frameCount;
		voStartTime = Time.unscaledTime + delay;
		CurrentVOID = clip;
		currentVO = new BraviRixTrackInstance(this);
		return currentVO;
	}

	public void PlayVOChain(string[] clips, BraviRixVO[] sets)
	{
		PlayVOChain(clips, sets, 1, 0);
	}

	public void PlayVOChain(string[] clips, BraviRixVO set, float volume, float delay)
	{
		PlayVOChain(clips, new BraviRixVO[] { set }, volume, delay);
	}

	void PlayVOChain(string[] clips, BraviRixVO[] sets, float volume, float delay)
	{
		StopVO();
		chainClips = clips;
		chainSets = sets;
		chainIndex = 0;
		chainVolume = volume;
		chainDelay = delay;
		Play(clips[0], sets[0], volume, delay);
	}

	public void StopVO()
	{
		voSource.Stop();
		currentVO = null;
		chainClips = null;
	}

	public bool IsAnyVOPlaying()
	{
		return currentVO != null;
	}

	public float GetVOTime(string clip, BraviRixVO set)
	{
		AudioClip audioClip = GetClip(clip, SetPath(set));
		return audioClip != null ? audioClip.length : 0;
	}

	public CustomYieldInstruction WaitForBraviRixVOComplete()
	{
		return new WaitForBraviRixVOComplete(this);
	}

	// A chain already over (silent clips end a frame each) leaves nothing to wait for.
	public CustomYieldInstruction WaitForBraviRixVOChainComplete()
	{
		if (chainClips == null)
		{
			return new WaitWhile(() => false);
		}
		return new WaitForBraviRixVOChainComplete(this);
	}

	// SFX
	// A clip the bundle lacks plays nothing and gives null (SetID on it only logs).
	BraviRixSFXType Play(string clipName, BraviRixSFX set, float volume, float delay, float pitch, bool loop)
	{
		string setPath = SetPath(set);
		AudioClip clip = GetClip(clipName, setPath);
		if (clip == null)
		{
			return null;
		}
		Sound sound = sounds.Find(s => !s.source.isPlaying);
		if (sound == null)
		{
			sound = new Sound();
			sound.source = gameObject.AddComponent<AudioSource>();
			sounds.Add(sound);
		}
		sound.key = setPath + "/" + clipName.ToLowerInvariant();
		sound.id = clipName;
		sound.source.clip = clip;
		sound.source.volume = volume;
		sound.source.pitch = pitch;
		sound.source.loop = loop;
		sound.source.PlayDelayed(delay);
		lastSound = sound;
		currentSFXID = clipName;
		return new BraviRixSFXType(this);
	}

	List<Sound> SoundsOf(string clipName, BraviRixSFX set)
	{
		string key = SetPath(set) + "/" + clipName.ToLowerInvariant();
		return sounds.FindAll(s => s.key == key && s.source.isPlaying);
	}

	public BraviRixSFXType PlaySound(string clipName, BraviRixSFX set = BraviRixSFX.All, float volume = 1, float pitch = 1)
	{
		return Play(clipName, set, volume, 0, pitch, false);
	}

	// Restarts the sound if it is already playing instead of playing it twice.
	public BraviRixSFXType PlaySoundOverride(string clipName, BraviRixSFX set, float volume = 1, float delay = 0, float pitch = 1)
	{
		foreach (Sound sound in SoundsOf(clipName, set))
		{
			sound.source.Stop();
		}
		return Play(clipName, set, volume, delay, pitch, false);
	}

	public BraviRixSFXType PlaySoundLooping(string clipName, BraviRixSFX set, float volume = 1, float delay = 0, float pitch = 1)
	{
		return Play(clipName, set, volume, delay, pitch, true);
	}

	public void StopSoundLooping(string clipName, BraviRixSFX set)
	{
		foreach (Sound sound in SoundsOf(clipName, set))
		{
			if (sound.source.loop)
			{
				sound.source.Stop();
			}
		}
	}

	public void SetSoundLoopingVolume(string clipName, BraviRixSFX set, float volume)
	{
		foreach (Sound sound in SoundsOf(clipName, set))
		{
			if (sound.source.loop)
			{
				sound.source.volume = volume;
			}
		}
	}

	public bool IsSoundPlaying(string clipName, BraviRixSFX set)
	{
		return SoundsOf(clipName, set).Count > 0;
	}

	public bool IsSoundIDPlaying(string id)
	{
		return sounds.Exists(s => s.id == id && s.source.isPlaying);
	}
}

/// <summary>
/// The VO that PlayVO started; SetID on it names the id its completion passes.
/// </summary>
public class BraviRixTrackInstance : BraviRixVOType
{
	public BraviRixTrackInstance(BraviRix braviRix) : base(braviRix)
	{
	}
}
