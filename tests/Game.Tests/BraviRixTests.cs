/*
 * Exercises the BraviRix audio player against a zip bundle of zero-filled WAV entries written
 * where the game's settings look for it. Each test boots the game start, and usually loads the
 * bundle by running DownloadAssetBundle as a coroutine for a few frames. It then plays sounds or
 * voice lines, advances engine time with Frames, and checks playing state and the names gathered
 * from OnVOComplete. The constructor deletes any bundle left by an earlier test, so a test that
 * writes none sees a missing bundle.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using UnityEngine;
using Xunit;

public class BraviRixTests : EngineTest
{
	// Where Resources/BraviRixSettings.json points.
	internal static readonly string bundlePath = Path.Combine(Application.dataPath, "StreamingAssets", "audio.bundle");
	/// <summary>
	/// The names passed to OnVOComplete, in order, and the frame on which the latest one arrived;
	/// both are filled by the handler that Boot attaches.
	/// </summary>
	readonly List<string> heard = new List<string>();
	int heardFrame;

	public BraviRixTests()
	{
		// Clears a bundle left over from an earlier test, so that Boot with no entries really
		// finds no file; the download test relies on this for its failing case.
		if (File.Exists(bundlePath))
			File.Delete(bundlePath);
	}

	// A bundle of silent WAVs of the given seconds, then the game's start as the bootstrap runs it.
	BraviRix Boot(params (string entry, float seconds)[] entries)
	{
		// With no entries nothing is written, so the bundle file stays absent.
		if (entries.Length > 0)
			WriteBundle(entries);
		// Invokes the non-public static GameStart.Start by reflection with no arguments; the next
		// line relies on it having set BraviRix.instance.
		typeof(GameStart).GetMethod("Start", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
		BraviRix audio = BraviRix.instance;
		// Subscribed only after Start has run, so only completions raised from here on are
		// recorded.
		audio.OnVOComplete += id => { heard.Add(id); heardFrame = Time.frameCount; };
		return audio;
	}

	// Loads the bundle as Title does.
	BraviRix BootLoaded(params (string entry, float seconds)[] entries)
	{
		BraviRix audio = Boot(entries);
		audio.StartCoroutine(audio.DownloadAssetBundle());
		// Two tenths of a second of frames give the coroutine time to read the bundle before the
		// caller plays anything.
		Frames(0.2f);
		return audio;
	}

	// Writes the sound bundle, replacing any there: silent WAVs of the given seconds under the given entries.
	internal static void WriteBundle(params (string entry, float seconds)[] entries)
	{
		Directory.CreateDirectory(Path.GetDirectoryName(bundlePath));
		// ZipFile.Open in Create mode fails if the file already exists, so the old bundle is
		// deleted first; File.Delete does nothing when there is no file.
		File.Delete(bundlePath);
		using (ZipArchive zip = ZipFile.Open(bundlePath, ZipArchiveMode.Create))
			foreach (var (entry, seconds) in entries)
				using (Stream s = zip.CreateEntry(entry).Open())
					s.Write(Wav(seconds));
	}

	/// <summary>
	/// Builds a WAV in memory at 8000 samples a second: a RIFF header, a 16-byte fmt chunk for
	/// 8-bit mono PCM, and a data chunk of zero bytes. For 0.5 s that is 4000 samples, a RIFF size
	/// of 4036 and 4044 bytes in all.
	/// </summary>
	static byte[] Wav(float seconds)
	{
		// The cast truncates the value, so 1.5 s gives 12000 samples; the GetVOTime test expects
		// these to read back as 1.5 s at 8000 a second.
		int samples = (int)(seconds * 8000);
		MemoryStream m = new MemoryStream();
		BinaryWriter w = new BinaryWriter(m);
		// Writing a char[] puts the raw characters with no length prefix, unlike writing a string,
		// so each four-letter tag lands as the format needs; 36 + samples counts the bytes after
		// the size field.
		w.Write("RIFF".ToCharArray()); w.Write(36 + samples); w.Write("WAVEfmt ".ToCharArray());
		// The fmt chunk: size 16, format 1 for PCM, 1 channel, sample rate 8000, byte rate 8000,
		// block align 1, and 8 bits per sample.
		w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(8000); w.Write((short)1); w.Write((short)8);
		w.Write("data".ToCharArray()); w.Write(samples); w.Write(new byte[samples]);
		return m.ToArray();
	}

	[Theory]
	[InlineData(true, "progress 1,complete True")]
	[InlineData(false, "complete False")]
	public void DownloadReportsProgressThenCompletion(bool bundleThere, string expected)
	{
		BraviRix audio = bundleThere ? Boot(("vo/title/launch_01.wav", 1f)) : Boot();
		List<string> events = new List<string>();
		// Both handlers are attached before the coroutine starts, so no event can be missed.
		audio.OnAssetBundleProgress += p => events.Add("progress " + p);
		audio.OnAssetBundleComplete += ok => events.Add("complete " + ok);
		audio.StartCoroutine(audio.DownloadAssetBundle());
		Frames(0.2f);
		Assert.Equal(expected, string.Join(",", events));
	}

	[Fact]
	public void RandomPositiveVOPlaysAGeneralLineToItsEnd()
	{
		BraviRix audio = BootLoaded(("vo/general_01.wav", 0.5f), ("vo/general_02.wav", 0.5f), ("vo/general_03.wav", 0.5f),
			("vo/general_04.wav", 0.5f), ("vo/general_05.wav", 0.5f));
		DaldedorSounds.PlayRandomPositiveVO();
		// 0.4 s into a 0.5 s line the voice is still playing and nothing has completed; 0.2 s
		// later exactly one completion has arrived.
		Frames(0.4f);
		Assert.True(audio.IsAnyVOPlaying());
		Assert.Empty(heard);
		Frames(0.2f);
		Assert.False(audio.IsAnyVOPlaying());
		// The random pick may land on any of the five lines, so the name is matched by pattern
		// rather than compared.
		Assert.Matches("^general_0[1-5]$", Assert.Single(heard));
	}

	[Fact]
	public void LoopingSoundPlaysUntilStopped()
	{
		BraviRix audio = BootLoaded(("sfx/game_playground/ambient_playground.wav", 0.2f));
		audio.PlaySoundLooping("ambient_playground", BraviRixSFX.Game_Playground, 1f, 0f, 1f);
		// The clip lasts 0.2 s, so a full second covers several of its lengths; the sound still
		// playing then means it loops.
		Frames(1f);
		Assert.True(audio.IsSoundPlaying("ambient_playground", BraviRixSFX.Game_Playground));
		audio.StopSoundLooping("ambient_playground", BraviRixSFX.Game_Playground);
		// This check runs with no frame after the stop, so stopping takes effect at once.
		Assert.False(audio.IsSoundPlaying("ambient_playground", BraviRixSFX.Game_Playground));
	}

	[Theory]
	[InlineData("intro_01", null, 1f, "intro_01")]
	[InlineData("intro_01", "intro", 0f, "intro")]
	[InlineData("missing_01", null, 1f, "missing_01")]
	[InlineData("missing_01", "intro", 0f, "intro")]
	public void VOCompletesOnALaterFrameWithItsNameOrID(string clip, string id, float timeScale, string expected)
	{
		BraviRix audio = BootLoaded(("vo/room_hub/intro_01.wav", 0.5f));
		// A time scale of 0 checks that completion still comes while the game is paused. A clip
		// missing from the bundle still completes, and an ID set after PlayVO replaces the clip
		// name in the event.
		Time.timeScale = timeScale;
		int playFrame = Time.frameCount;
		BraviRixTrackInstance vo = audio.PlayVO(clip, BraviRixVO.Room_Hub);
		if (id != null)
			vo.SetID(id);
		// Nothing has been raised from inside PlayVO, not even for a missing clip.
		Assert.Empty(heard);
		Frames(0.6f);
		Assert.Equal(expected, Assert.Single(heard));
		// heardFrame comes from the handler in Boot; a later frame shows that completion waits at
		// least one frame after the play call.
		Assert.True(heardFrame > playFrame);
	}

	[Fact]
	public void StopVODoesNotRaiseComplete()
	{
		BraviRix audio = BootLoaded(("vo/room_hub/intro_01.wav", 0.5f));
		audio.PlayVO("intro_01", BraviRixVO.Room_Hub);
		Frames(0.1f);
		// The stop comes 0.1 s into a 0.5 s line; a further second passes its end, yet no
		// completion is expected.
		audio.StopVO();
		Frames(1f);
		Assert.Empty(heard);
	}

	[Fact]
	public void VOChainRaisesChainCompleteOnceAtItsEnd()
	{
		BraviRix audio = BootLoaded(("vo/egg_08.wav", 0.3f));
		List<string> chains = new List<string>();
		audio.OnVOChainComplete += id => chains.Add(id);
		// Only egg_08 is in the bundle. The absent names_x and egg_09 still complete in turn, and
		// the chain event carries the last name only.
		audio.PlayVOChain(new[] { "egg_08", "names_x", "egg_09" }, new[] { BraviRixVO.All, BraviRixVO.Registry, BraviRixVO.All });
		// After 0.2 s the first line, 0.3 s long, is still running, so no chain event has been
		// raised yet.
		Frames(0.2f);
		Assert.Empty(chains);
		Frames(1f);
		Assert.Equal(new[] { "egg_08", "names_x", "egg_09" }, heard);
		Assert.Equal(new[] { "egg_09" }, chains);
	}

	[Fact]
	public void WaitForBraviRixVOCompleteEndsACoroutinesWait()
	{
		BraviRix audio = BootLoaded(("vo/room_hub/intro_01.wav", 0.5f));
		bool done = false;
		IEnumerator Intro()
		{
			audio.PlayVO("intro_01", BraviRixVO.Room_Hub);
			// The coroutine resumes only when the 0.5 s line completes: it is still waiting at 0.4
			// s and done by 0.6 s.
			yield return audio.WaitForBraviRixVOComplete();
			done = true;
		}
		audio.StartCoroutine(Intro());
		Frames(0.4f);
		Assert.False(done);
		Frames(0.2f);
		Assert.True(done);
	}

	[Fact]
	public void SoundIDIsPlayingWhileThatSoundPlays()
	{
		BraviRix audio = BootLoaded(("sfx/game_tunes/songs/twinkle.wav", 0.5f), ("sfx/ui_play.wav", 0.1f));
		// The 0.1 s ui_play sound ends early while the tagged 0.5 s song runs on, so the checks at
		// 0.4 s and 0.6 s follow the song alone.
		audio.PlaySoundOverride("twinkle", BraviRixSFX.Game_Tunes__Songs).SetID("tunes");
		audio.PlaySound("ui_play");
		Frames(0.4f);
		Assert.True(audio.IsSoundIDPlaying("tunes"));
		Frames(0.2f);
		Assert.False(audio.IsSoundIDPlaying("tunes"));
	}

	[Fact]
	public void GetVOTimeGivesTheClipLengthFromTheBundle()
	{
		BraviRix audio = BootLoaded(("vo/room_hub/intro_09.wav", 1.5f));
		// Compared to three decimal places.
		Assert.Equal(1.5f, audio.GetVOTime("intro_09", BraviRixVO.Room_Hub), 3);
	}
}
