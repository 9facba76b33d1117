/*
 * Builds the registry screen with its carousel of creature spots. It drives the screen through
 * button taps, background drags, spot taps, idle time and the intro, reading the voice lines
 * played from heard. Build assembles the screen inactive, wires the fields of UIManager_Registry,
 * then activates it and runs settle seconds of frames. Spots returns the carousel's spots sorted
 * by index, inactive ones included. currentIndex keeps counting past a lap, so 54 forward taps
 * read 54 while the spot positions repeat.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class RegistryTests : EngineTest
{
	/// <summary>
	/// Voice line ids recorded by the camera and audio setup, in the order they play.
	/// </summary>
	List<string> heard;
	UIManager_Registry registry;
	tk2dUIItem next, prev, background;

	// The Registry scene as a test builds it: camera and managers, the screen with its children, the
	// spot and silhouette prefabs and the creature rigs.
	void Build(bool intro = false, float settle = 2f)
	{
		heard = GameScenes.CameraAndAudio();
		GameObject.Find("Managers").AddComponent<LoaderManager>();
		TestRigs.RegisterAll();
		foreach (DaldedorID id in Enum.GetValues(typeof(DaldedorID)))
			EngineHost.RegisterPrefab("Shared/Prefabs/Registry/" + id, new GameObject(id.ToString(), typeof(RageSpline)));
		GameObject screen = new GameObject("Registry");
		screen.SetActive(false);
		registry = screen.AddComponent<UIManager_Registry>();
		registry.hasIntro = intro;
		registry.prefabRegistrySpot = GameScenes.Prefab("Spot", typeof(tk2dUIItem), typeof(RegistrySpot));
		registry.carousel = GameScenes.Obj("Carousel", screen).transform;
		registry.backgroundButton = background = GameScenes.Obj("Background", screen, typeof(tk2dUIItem)).GetComponent<tk2dUIItem>();
		registry.zigzags = GameScenes.Obj("ZigZags", screen).transform;
		registry.introRays = GameScenes.Obj("IntroRays", screen).transform;
		registry.introStars = GameScenes.Obj("IntroStars", screen, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		registry.spotlightWide = GameScenes.Obj("SpotlightWide", screen, typeof(MeshRenderer)).GetComponent<MeshRenderer>();
		registry.spotlightNarrow = GameScenes.Obj("SpotlightNarrow", screen, typeof(MeshRenderer)).GetComponent<MeshRenderer>();
		registry.nextButton = next = GameScenes.Obj("NextButton", screen, typeof(tk2dUIItem), typeof(BoxCollider2D)).GetComponent<tk2dUIItem>();
		next.GetComponent<BoxCollider2D>().size = new Vector2(100, 100);
		registry.prevButton = prev = GameScenes.Obj("PrevButton", screen, typeof(tk2dUIItem)).GetComponent<tk2dUIItem>();
		// Activated only after every field is set. Settle decides how far the carousel's building
		// has got when the test starts.
		screen.SetActive(true);
		Frames(settle);
	}

	RegistrySpot[] Spots()
	{
		// Sorted by index, so Spots()[0] is index 0 and Spots()[53] is the last of 54.
		return registry.carousel.GetComponentsInChildren<RegistrySpot>(true).OrderBy(s => s.index).ToArray();
	}

	[Fact]
	public void CarouselHoldsEveryAllowedCreatureUnlockedFirstBuiltAFewPerFrame()
	{
		// After 0.1 seconds only part of the carousel exists, 1 to 12 spots. One more second
		// completes all 54, unlocked first and each group ordered by creature number.
		Build(settle: 0.1f);
		Assert.InRange(Spots().Length, 1, 12);
		Frames(1f);
		RegistrySpot[] spots = Spots();
		Assert.Equal(54, spots.Length);
		Assert.Equal(11, spots.Count(s => s.daldedorData.unlocked));
		Assert.Equal(spots.OrderBy(s => !s.daldedorData.unlocked).ThenBy(s => s.daldedorData.number), spots);
	}

	// A touch that slides off the button before it lifts is no click.
	[Fact]
	public void NextAndPrevButtonsStepTheCarousel()
	{
		Build();
		Vector2 onNext = GameScenes.ToScreen(next.transform.position);
		// The release is 100 units right of the press, off the 100-wide collider, so this press
		// does not step; two taps forward and one back then leave the index at 1.
		next.HostPress(onNext);
		Frames(0.1f);
		next.HostRelease(onNext + new Vector2(100, 0));
		GameScenes.Tap(next);
		GameScenes.Tap(next);
		GameScenes.Tap(prev);
		Frames(1f);
		Assert.Equal(1f, registry.currentIndex);
		Assert.Equal(0f, Spots()[1].transform.localPosition.x, 3);
		// Spots sit 900 apart: with index 1 centred, spot 0 is at -900.
		Assert.Equal(-900f, Spots()[0].transform.localPosition.x, 3);
	}

	[Fact]
	public void DraggingMovesTheCarouselWhichCoastsThenSnapsToASpot()
	{
		Build();
		// From the press at x 512, the pointer goes to 480 and then down in steps of 45 to 255,
		// 257 pixels in all, which moves the carousel half a spot.
		background.HostPress(new Vector2(512, 384));
		for (float x = 480; x >= 255; x -= 45)
		{
			Input.mousePosition = new Vector3(x, 384);
			Frames(1f / 30f);
		}
		Assert.Equal(0.5f, registry.currentIndex, 3);
		// After release the carousel keeps moving, past 0.6 within 0.2 seconds, then settles on
		// spot 2.
		background.HostRelease(new Vector2(255, 384));
		Frames(0.2f);
		Assert.True(registry.currentIndex > 0.6f);
		Frames(3f);
		Assert.Equal(2f, registry.currentIndex);
	}

	[Fact]
	public void TappingASideSpotMovesToIt()
	{
		Build();
		// Spot 53 is the neighbour left of centre, so tapping it moves to index -1 and plays no
		// line.
		GameScenes.Tap(Spots()[53].button);
		Frames(1f);
		Assert.Equal(-1f, registry.currentIndex);
		Assert.Equal(0f, Spots()[53].transform.localPosition.x, 3);
		Assert.Empty(heard);
	}

	[Fact]
	public void TappingTheCentreNamesAndCelebratesOrSaysItIsLocked()
	{
		Build();
		RegistrySpot pikachu = Spots()[0];
		// Tapping the centred unlocked spot plays its name and celebrates.
		GameScenes.Tap(pikachu.button);
		Frames(0.2f);
		Assert.Equal(new[] { "names_pikachu" }, heard);
		Assert.Equal("Celebration", pikachu.daldedorRig.animator.currentSequence.name);
		// At index -1, spot 53 is centred, and a tap on it adds egg_02 instead of a name.
		GameScenes.Tap(prev);
		Frames(1f);
		GameScenes.Tap(Spots()[53].button);
		Frames(0.2f);
		Assert.Equal(new[] { "names_pikachu", "egg_02" }, heard);
	}

	[Fact]
	public void OnlyUnlockedSpotsNearTheCentreHoldARig()
	{
		Build();
		// Indices of spots that currently hold a rig: index 0 gives only 0, 1 and 2, while at
		// index 5 the rigged spots are 3 to 7, two on each side.
		Func<int[]> withRigs = () => Spots().Where(s => s.daldedorRig != null).Select(s => s.index).ToArray();
		Assert.Equal(new[] { 0, 1, 2 }, withRigs());
		for (int i = 0; i < 5; i++)
			GameScenes.Tap(next);
		Frames(2f);
		Assert.Equal(new[] { 3, 4, 5, 6, 7 }, withRigs());
		Assert.True(Spots()[5].daldedorRig.gameObject.activeSelf);
	}

	[Fact]
	public void IdleLinesAlternateAfterEightSecondsOfSilence()
	{
		Build();
		// Six quiet seconds play nothing; by sixteen seconds, registry_02 and then registry_03
		// have played.
		Frames(6f);
		Assert.Empty(heard);
		Frames(10f);
		Assert.Equal(new[] { "registry_02", "registry_03" }, heard);
	}

	[Fact]
	public void IntroRevealsTheStartingCreaturesThenHandsOverTheButtons()
	{
		Build(intro: true);
		// Next is tapped while the intro runs. The final check shows the intro ends centred on the
		// looked-up spot, and only the tap after the intro steps one further.
		GameScenes.Tap(next);
		Frames(45f);
		Assert.Equal(new[] { "intro_10", "intro_11", "names_chansey", "names_snorlax", "names_wobbuffet", "names_alolanraichu",
			"names_zygardecore", "registry_04", "registry_05", "intro_12", "intro_13", "intro_14" }, heard.Take(12));
		// The finished intro stores its seen flag and leaves next at local x 0.
		Assert.Equal(1, PlayerPrefs.GetInt("Registry-SeenIntro"));
		Assert.Equal(0f, next.transform.localPosition.x, 3);
		GameScenes.Tap(next);
		Frames(1f);
		Assert.Equal(Spots().First(s => s.daldedorData.id == DaldedorID.Elekid).index + 1, registry.currentIndex);
	}

	[Fact]
	public void SkippingTheIntroGoesToTheHubOnce()
	{
		Build(intro: true);
		int loads = 0;
		// The skip loads the hub exactly once within ten seconds, and only the first two intro
		// lines play.
		EventController.Instance.OnSceneChanged += scene => loads++;
		EventController.Instance.SkipButton();
		Frames(10f);
		Assert.Equal(1, loads);
		Assert.Equal(LoadableScene.Room_Hub, LoaderManager.Instance.currentScene);
		Assert.Equal(new[] { "intro_10", "intro_11" }, heard);
	}

	// Leaving before the carousel is built, or while it is being built, lets go of the skip button too.
	[Theory]
	[InlineData(0f)]
	[InlineData(1f / 30)]
	public void LeavingBeforeTheCarouselIsBuiltLetsGoOfTheSkipButton(float built)
	{
		// With settle 0 or one frame, the carousel is missing or partly built. Deactivating the
		// screen and then skipping must not reach the hub.
		Build(intro: true, settle: built);
		registry.gameObject.SetActive(false);
		EventController.Instance.SkipButton();
		Frames(1f);
		Assert.NotEqual(LoadableScene.Room_Hub, LoaderManager.Instance.currentScene);
	}

	// A full lap either way lands on the first spot again, where a tap names it instead of spinning back, and a tap on
	// its neighbour moves one spot on.
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void AFullLapWrapsToTheFirstSpotWhereATapNamesItAndANeighbourIsOneSpotOn(bool forward)
	{
		Build();
		// 54 taps make one full lap, leaving index 54 or -54 with spot 0 centred and its
		// neighbours at plus and minus 900.
		for (int i = 0; i < 54; i++)
			GameScenes.Tap(forward ? next : prev);
		Frames(1f);
		Assert.Equal(forward ? 54f : -54f, registry.currentIndex);
		RegistrySpot[] spots = Spots();
		Assert.Equal(0f, spots[0].transform.localPosition.x, 3);
		Assert.Equal(900f, spots[1].transform.localPosition.x, 3);
		Assert.Equal(-900f, spots[53].transform.localPosition.x, 3);
		// Tapping the centred spot names it without moving the index, and tapping a neighbour
		// steps to 55 or -55.
		GameScenes.Tap(spots[0].button);
		Frames(1f);
		Assert.Equal(forward ? 54f : -54f, registry.currentIndex);
		Assert.Equal(new[] { "names_pikachu" }, heard);
		GameScenes.Tap(spots[forward ? 1 : 53].button);
		Frames(1f);
		Assert.Equal(forward ? 55f : -55f, registry.currentIndex);
	}
}
