/*
 * Checks DaldedorRig as DaldedorLoader loads it. The tests cover animation states and their
 * chaining, facing and tail mirroring, scale per scene, the shadow, blinking, which games a rig
 * supports, and how its sounds are loaded and unloaded. Load creates a BraviRix object if there is
 * none, registers a test rig with the given sequences under the data's id, and loads it under a
 * new Holder object. The overload with sequences only uses a fixed creature's data and the
 * Registry scene.
 */
using System.Collections;
using System.IO;
using System.Reflection;
using SimpleJSON;
using UnityEngine;
using Xunit;

public class DaldedorRigTests : EngineTest
{
	static DaldedorRig Load(DaldedorData data, LoadableScene scene, params string[] sequences)
	{
		// A BraviRix object is made only when none exists, so a test that has already set one up
		// with a loaded bundle keeps it.
		if (BraviRix.instance == null)
			new GameObject("BraviRix").AddComponent<BraviRix>();
		// Registration comes before the load so that the loader finds a rig for this id.
		TestRigs.RegisterDaldedor(data.id, sequences);
		return DaldedorLoader.Instance.LoadDaldedorRigIntoParent(data, new GameObject("Holder").transform, scene);
	}

	static DaldedorRig Load(params string[] sequences)
	{
		return Load(DaldedorData.DataForDaldedor(DaldedorID.Eevee), LoadableScene.Registry, sequences);
	}

	[Fact]
	public void LoadedRigIdlesCelebratesTurnsAndFlips()
	{
		DaldedorRig rig = Load();
		Assert.Equal("Holder", rig.transform.parent.name);
		rig.Idle();
		Frames(1.5f);
		Assert.True(rig.animator.IsPlayingSequence("Idle"));
		rig.Celebrate();
		Assert.True(rig.animator.IsPlayingSequence("Celebration"));
		// 1.1 s after Celebrate the rig is back in Idle, so the finished one-shot state chains
		// back to the idle loop.
		Frames(1.1f);
		Assert.True(rig.animator.IsPlayingSequence("Idle"));

		rig.SetDirection(DaldedorDirection.Right);
		// Facing right shows as a negative x scale, with the mirrored tail shown and the
		// unmirrored one hidden.
		Assert.True(rig.transform.localScale.x < 0f);
		Assert.True(rig.animator.GetLayerVisibility("Tail Mirrored"));
		Assert.False(rig.animator.GetLayerVisibility("Tail Unmirrored"));
		rig.Turn(DaldedorDirection.Left);
		Assert.True(rig.animator.IsPlayingSequence("Turn"));
		// During Turn both tail layers are visible.
		Assert.True(rig.animator.GetLayerVisibility("Tail Mirrored") && rig.animator.GetLayerVisibility("Tail Unmirrored"));
		Frames(1.1f);
		Assert.Equal(DaldedorDirection.Left, rig.facingDirection);
		Assert.True(rig.transform.localScale.x > 0f);
		Assert.False(rig.animator.GetLayerVisibility("Tail Mirrored"));
		Assert.True(rig.animator.IsPlayingSequence("Idle"));
		// Flip changes the facing at once, with no frames run.
		rig.Flip();
		Assert.Equal(DaldedorDirection.Right, rig.facingDirection);
	}

	[Theory]
	[InlineData("EndTap", "EndIdle")]
	[InlineData("FeedingDisgust", "Idle")]
	[InlineData("GroomingIdleSad-GroomingIdleFixing", "GroomingIdleFixing")]
	[InlineData("GroomingIdleFixing-GroomingIdleSad", "GroomingIdleSad")]
	[InlineData("GroomingIdleFixing-GroomingIdle", "GroomingIdle")]
	public void FinishedStateChainsToTheNextLoop(string played, string next)
	{
		DaldedorRig rig = Load();
		// Plays the state once. The next state is expected after 1.1 s and again 1.1 s later, so
		// it holds as a loop rather than ending.
		rig.animator.Play(played, FateLoopType.Once);
		Frames(1.1f);
		Assert.True(rig.animator.IsPlayingSequence(next));
		Frames(1.1f);
		Assert.True(rig.animator.IsPlayingSequence(next));
	}

	[Theory]
	[InlineData(LoadableScene.Registry, 4f)]
	[InlineData(LoadableScene.Room_Lounge, 3f)]
	[InlineData(LoadableScene.Game_Tunes, 1f)]
	public void RigScaleIsTheSceneScaleOverFateScale(LoadableScene scene, float scale)
	{
		// Scene scale divided by fate scale gives the expected value: Registry 2 / 0.5 = 4 and the
		// lounge 1.5 / 0.5 = 3, while Game_Tunes is expected at 1.
		JSONNode json = JSON.Parse("{\"size\":\"Medium\",\"registryScale\":2,\"roomScale\":1.5,\"fateScale\":0.5}");
		DaldedorRig rig = Load(new DaldedorData(DaldedorID.Eevee, json), scene);
		Assert.Equal(new Vector3(scale, scale, scale), rig.transform.localScale);
	}

	[Fact]
	public void ShadowFollowsTheAnimatedShadowAndTakesItsColour()
	{
		DaldedorRig rig = Load();
		rig.Idle();
		Frames(0.5f);
		// The animated Shadow layer is hidden. The separate shadow sprite tracks that layer's x,
		// which differs from the rig's own x.
		Assert.False(rig.animator.GetLayerSprite("Shadow").gameObject.activeSelf);
		Assert.Equal(rig.animator.GetLayerSprite("Shadow").transform.position.x, rig.shadow.transform.position.x, 3);
		Assert.NotEqual(rig.transform.position.x, rig.shadow.transform.position.x);
		rig.SetShadowColor(Color.red);
		// Red comes back with alpha 0.25, so the shadow keeps its own transparency whatever colour
		// it is given.
		Assert.Equal(new Color(1f, 0f, 0f, 0.25f), rig.shadow.color);
		rig.HideShadow();
		Assert.False(rig.shadow.gameObject.activeSelf);
		rig.ShowShadow();
		Assert.True(rig.shadow.gameObject.activeSelf);
	}

	[Fact]
	public void IdlingRigBlinksAndOpensItsEyesAgain()
	{
		DaldedorRig rig = Load();
		rig.Idle();
		// Steps a thirtieth of a second at a time, up to 330 steps or 11 s, until the near eye
		// hides; the blink must be showing by then.
		for (int i = 0; i < 330 && rig.animator.GetLayerVisibility("Eye Near"); i++)
			Frames(1f / 30f);
		Assert.True(rig.animator.GetLayerVisibility("Blink Near"));
		// 0.6 s later the eye is open again and the blink layer is hidden.
		Frames(0.6f);
		Assert.True(rig.animator.GetLayerVisibility("Eye Near"));
		Assert.False(rig.animator.GetLayerVisibility("Blink Near"));
	}

	[Fact]
	public void RigSupportsOnlyTheGamesWhoseSequencesItHas()
	{
		// Only these four sequences exist, so games that need others, such as feeding or grooming,
		// are expected to be unsupported.
		DaldedorRig rig = Load("Default", "Idle", "Sing", "Celebration");
		Assert.True(rig.RigSupportsGame(LoadableScene.Game_Tunes));
		Assert.True(rig.RigSupportsGame(LoadableScene.Registry));
		Assert.True(rig.RigSupportsGame(LoadableScene.Game_Stars));
		Assert.False(rig.RigSupportsGame(LoadableScene.Game_Feeding));
		Assert.False(rig.RigSupportsGame(LoadableScene.Game_Grooming));
	}

	[Fact]
	public void RigLoadsItsSoundsThroughBraviRixAndUnloadsThemWhenDestroyed()
	{
		// Writes a bundle with the celebration sound and loads it through a new BraviRix. It then
		// deletes the file, so the clip can only come from what was already loaded.
		BraviRixTests.WriteBundle(("sfx/daldedor/eevee_celebration.wav", 1f));
		BraviRix audio = new GameObject("BraviRix").AddComponent<BraviRix>();
		audio.StartCoroutine(audio.DownloadAssetBundle());
		Frames(0.2f);
		File.Delete(BraviRixTests.bundlePath);
		// Reads the private clips dictionary by reflection; its keys are bundle paths without the
		// .wav extension.
		IDictionary clips = (IDictionary)typeof(BraviRix).GetField("clips", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(audio);

		DaldedorRig rig = Load();
		// Loading the rig alone has already put its sound into clips.
		Assert.True(clips.Contains("sfx/daldedor/eevee_celebration"));
		rig.Celebrate();
		Assert.True(audio.IsSoundPlaying("eevee_celebration", BraviRixSFX.Daldedor));
		// Object.Destroy takes effect at the end of a frame, so frames run before the check that
		// the clip was removed.
		Object.Destroy(rig.gameObject);
		Frames(0.1f);
		Assert.False(clips.Contains("sfx/daldedor/eevee_celebration"));
	}
}
