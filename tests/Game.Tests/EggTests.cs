/*
 * Drives the egg on the navigation overlay through controller events. The tests cover round
 * progress with flying particles and a filling meter, completed rounds that save cracks, showing
 * the egg, the hub's intro, and hatching on the fifth crack. The constructor sets up camera and
 * audio, adds a LoaderManager, registers test rigs and counts the controller's progress,
 * back-button and next-round events. Build assembles the overlay under an inactive NavManager and
 * activates it last, so that its components start with the whole tree in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.adobe.mobile;
using UnityEngine;
using Xunit;

public class EggTests : EngineTest
{
	/// <summary>
	/// Three sequences for each crack stage 0 to 5, then hatch and appear: 20 in all.
	/// </summary>
	static readonly string[] sequences = Enumerable.Range(0, 6)
		.SelectMany(i => new[] { "static_" + i, "progress_" + i, "crack_" + i }).Concat(new[] { "hatch", "appear" }).ToArray();

	readonly List<string> heard;
	readonly List<float> reported = new List<float>();
	int backHidden, nextRounds;
	GameObject nav;
	Transform egg;
	FateAnimator fate;
	tk2dSlicedSprite fill;

	public EggTests()
	{
		// The returned list collects the names of voice lines as they play.
		heard = GameScenes.CameraAndAudio();
		GameObject.Find("Managers").AddComponent<LoaderManager>();
		TestRigs.RegisterAll();
		// Receives each progress value as its animation finishes.
		EventController.Instance.OnRoundProgressAnimationComplete += reported.Add;
		EventController.Instance.OnHideBackButton += animate => backHidden++;
		EventController.Instance.OnNextRoundStarted += () => nextRounds++;
	}

	// The navigation overlay's egg as the scene holds it.
	void Build()
	{
		nav = new GameObject("NavManager");
		// Kept inactive while the children are added, because Unity delays Awake on an inactive
		// object until it is activated.
		nav.SetActive(false);
		GameScenes.Obj("HatchFlash", nav, typeof(tk2dSprite));
		GameObject hatchBG = GameScenes.Obj("HatchBG", nav);
		GameScenes.Obj("Back", hatchBG, typeof(tk2dSprite));
		GameScenes.Obj("ZigZags", hatchBG, typeof(tk2dSprite));
		GameScenes.Obj("EggFade", nav, typeof(tk2dSprite));
		GameObject button = GameScenes.Obj("EggButton", GameScenes.Obj("EggButtonAnchor", nav), typeof(tk2dUIItem));
		GameObject circle = GameScenes.Obj("Circle", button);
		GameScenes.Obj("Particles", circle);
		GameScenes.Obj("FillMask", circle, typeof(MeshRenderer));
		fill = GameScenes.Obj("Fill", circle, typeof(tk2dSlicedSprite)).GetComponent<tk2dSlicedSprite>();
		GameScenes.Obj("ParticleMask", circle);
		Rays(GameScenes.Obj("Glow", circle));
		egg = GameScenes.Obj("Egg", GameScenes.Obj("EggHolder", button)).transform;
		fate = TestRigs.Animator("Fate", new[] { "glow", "shadow" }, sequences);
		// The egg's animator runs on unscaled time, because the egg's shows run while timeScale is
		// 0.
		fate.ignoreGlobalTimeScale = true;
		fate.transform.SetParent(egg, false);
		Rays(GameScenes.Obj("Glow", egg.gameObject));
		GameScenes.Obj("Daldedor", egg.gameObject);
		GameScenes.Obj("Sparkles", egg.gameObject, typeof(ParticleSystem));
		EggProgressIndicator indicator = button.AddComponent<EggProgressIndicator>();
		indicator.prefabProgressParticles = new[] { GameScenes.Prefab("Star", typeof(tk2dSprite)), GameScenes.Prefab("Dot", typeof(tk2dSprite)) };
		nav.SetActive(true);
	}

	static void Rays(GameObject glow)
	{
		GameScenes.Obj("Rays", glow, typeof(SpinningRays)).GetComponent<SpinningRays>().numRays = 0;
	}

	Transform[] FlyingParticles()
	{
		// Only active children of the particle holder count as flying.
		return nav.transform.Find("EggButtonAnchor/EggButton/ProgressParticlesHolder").Cast<Transform>().Where(t => t.gameObject.activeSelf).ToArray();
	}

	[Fact]
	public void RoundProgressFliesParticlesFromItsSourceFillsTheMeterThenReports()
	{
		Build();
		Vector3 source = new Vector3(-600, 300, 0);
		EventController.Instance.RoundProgress(0.5f, source);
		Frames(1f / 30f);
		// Particles appear on the first frame, 50 for a rise of 0.5, each within 160 of the
		// source.
		Assert.Equal(50, FlyingParticles().Length);
		Assert.All(FlyingParticles(), p => Assert.InRange(Vector2.Distance(p.position, source), 0f, 160f));
		Frames(4f);
		// Fill height after the animation, compared to three decimal places; the particles have
		// reached the holder and the value is reported once.
		Assert.Equal(145f, fill.dimensions.y, 3);
		Assert.All(FlyingParticles(), p => Assert.InRange(Vector2.Distance(p.position, p.parent.position), 0f, 100f));
		Assert.Equal(new[] { 0.5f }, reported);
	}

	// A rise too small for a particle of its own still flies one, and so still reports.
	[Fact]
	public void ATinyRiseStillFliesAParticleAndReports()
	{
		Build();
		EventController.Instance.RoundProgress(0.005f, Vector3.zero);
		Frames(1f / 30f);
		Assert.Single(FlyingParticles());
		Frames(4f);
		Assert.Equal(new[] { 0.005f }, reported);
	}

	[Fact]
	public void ACompletedRoundAddsASavedCrackWhileContentIsPaused()
	{
		Build();
		EventController.Instance.RoundComplete();
		Frames(0.1f);
		// Within 0.1 s content is paused with timeScale 0 and the crack count is already saved.
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(1, PlayerPrefs.GetInt("numCracksEarned"));
		Frames(8f);
		Assert.Equal(new[] { "egg_03", "general_07" }, heard);
		Assert.Equal(1, nextRounds);
		// After 8 s the egg rests on the first crack stage, the next round has started once and
		// timeScale is back to 1.
		Assert.Equal("static_1", fate.currentSequence.name);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void TheEggButtonShowsTheEggAndItsProgress()
	{
		Build();
		Vector3 rest = egg.localPosition;
		EventController.Instance.ShowEggProgress();
		Frames(1f);
		Assert.Equal(0f, Time.timeScale);
		// While shown, the egg sits at z -910 in world space, then returns to its rest position.
		Assert.Equal(Vector3.back * 910f, egg.position);
		Frames(8f);
		Assert.Equal(new[] { "egg_01", "egg_02" }, heard);
		Assert.Equal(rest, egg.localPosition);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void TheHubsEggIntroPresentsTheEggWithTheHost()
	{
		Build();
		GameObject hubObject = new GameObject("Room_Hub");
		hubObject.SetActive(false);
		UIManager_Hub hub = hubObject.AddComponent<UIManager_Hub>();
		// The host steps through these five poses and ends on Pose3; like the egg, it runs on
		// unscaled time because the game is paused.
		hub.introHostRig = TestRigs.Host("Pose1", "Pose1Into11", "Pose11", "Pose11Into3", "Pose3");
		hub.introHostRig.animator.ignoreGlobalTimeScale = true;
		EventController.Instance.IntroEgg(hub);
		Frames(1f);
		Assert.Equal(0f, Time.timeScale);
		Frames(15f);
		Assert.Equal(new[] { "egg_intro", "egg_intro", "egg_intro", "egg_intro" }, heard);
		Assert.Equal("Pose3", hub.introHostRig.animator.currentSequence.name);
		Assert.Equal("static_0", fate.currentSequence.name);
		Assert.Equal(1f, Time.timeScale);
	}

	// The fifth crack unlocks exactly one locked creature that may hatch; the last one is announced.
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void TheFifthCrackHatchesOneLockedCreature(bool lastOne)
	{
		// Four cracks are saved, so the next completed round gives the fifth.
		PlayerPrefs.SetInt("numCracksEarned", 4);
		// In the last-one case every creature but one is marked unlocked through the prefs, which
		// leaves that one as the only possible hatch.
		if (lastOne)
			foreach (DaldedorID id in Enum.GetValues(typeof(DaldedorID)).Cast<DaldedorID>().Where(i => i != DaldedorID.Wooper))
				PlayerPrefs.SetInt(id + "-Unlocked", 1);
		Build();
		List<DaldedorID> before = DaldedorUnlocks.GetUnlockedDaldedor().ToList();
		EventController.Instance.RoundComplete();
		Frames(20f);
		// The hatched creature is found as the single id newly unlocked.
		DaldedorData hatched = DaldedorData.DataForDaldedor(DaldedorUnlocks.GetUnlockedDaldedor().Except(before).Single());
		Assert.True(hatched.allowHatch);
		Assert.True(!lastOne || hatched.id == DaldedorID.Wooper);
		// The names line uses the lower-cased creature name. The last-one case adds a celebration
		// line and the AllDaldedorHatched action.
		string[] lines = { "egg_07", "egg_08", "names_" + hatched.name.ToLower(), "egg_08b", "egg_09" };
		string[] actions = { "DaldedorHatched" };
		if (lastOne)
		{
			lines = lines.Append("celebration_01").ToArray();
			actions = actions.Append("AllDaldedorHatched").ToArray();
		}
		Assert.Equal(lines.Append("egg_10"), heard);
		// Only TrackAction calls are compared. The hatch action carries the creature's name under
		// Daldedor, the crack count resets to 0 and timeScale returns to 1.
		Assert.Equal(actions, ADBMobile.calls.Where(c => c.method == "TrackAction").Select(c => c.name));
		Assert.Equal(hatched.name, ADBMobile.calls.First(c => c.name == "DaldedorHatched").contextData["Daldedor"]);
		Assert.Equal(0, PlayerPrefs.GetInt("numCracksEarned"));
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void CracksSurviveAReloadOfPlayerPrefs()
	{
		Build();
		EventController.Instance.RoundComplete();
		Frames(8f);
		EventController.Instance.RoundComplete();
		Frames(8f);
		// The old overlay is removed at once and the prefs are reloaded; the rebuilt egg must show
		// two saved cracks as static_2.
		UnityEngine.Object.DestroyImmediate(nav);
		PlayerPrefs.Reload();
		Build();
		Assert.Equal("static_2", fate.currentSequence.name);
	}

	// Six steps of a sixth, each shown before the next or all in one frame: the round ends once.
	[Theory]
	[InlineData(3f)]
	[InlineData(0f)]
	public void ProgressReachingOneCompletesTheRoundOnce(float between)
	{
		Build();
		float progress = 0f;
		for (int i = 0; i < 6; i++)
		{
			// Clamp01 caps the sum at 1 in case six float sixths add up to slightly more.
			progress = Mathf.Clamp01(progress + 1f / 6);
			EventController.Instance.RoundProgress(progress, Vector3.zero);
			// With between at 0 all six steps arrive with no frames in between.
			Frames(between);
		}
		Frames(4f);
		// 1 is reported once and last, and the back button is hidden once, whether the steps were
		// 3 s apart or all in one frame.
		Assert.Equal(1f, reported.Last());
		Assert.Single(reported, 1f);
		Assert.Equal(1, backHidden);
	}
}
