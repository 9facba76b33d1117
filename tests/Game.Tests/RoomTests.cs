/*
 * Tests the hub, tower and celebration rooms, built from plain objects with helpers such as Child,
 * Add, Enter and Click. Voice lines are read from heard, and scene loads from loader and loads.
 * Hub rebuilds the hub with its host, two spots, five room buttons, and an intro object holding a
 * second host and a creature rig. One test can therefore enter the hub three times and watch the
 * main intro, then the egg intro, then the normal room. Spot and Button build a creature spot with
 * a size cap and exclusions, and a room button with a glow sprite.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class RoomTests : ScreenTest
{
	/// <summary>
	/// Sequence names the hub's host rig is built with, from Default through the pose transitions
	/// to Celebration and EndTap.
	/// </summary>
	static readonly string[] HubHostSequences = { "Default", "Pose1", "Pose2", "Pose3", "Pose4", "Pose5", "Pose6", "Pose7", "Pose8",
		"Pose9", "Pose10", "StepIn1", "StepIn2", "StepOut", "Pose3IntoPose4", "Pose4IntoPose5", "Pose5IntoPose6", "Pose6IntoPose7",
		"Pose7Into8", "Pose8Into9", "Pose9Into10", "Pose6IntoPose1", "Pose1IntoDefault", "Celebration", "EndTap" };

	public RoomTests()
	{
		// A particle prefab with a Sparkles child is registered under a shared prefab path before
		// any room is built.
		GameObject particles = new GameObject("RoomButtonParticles");
		Child<ParticleSystem>(particles.transform, "Sparkles");
		EngineHost.RegisterPrefab("Shared/Prefabs/RoomButtonParticles", particles);
	}

	static RoomButton Button(Transform room, LoadableScene scene)
	{
		GameObject button = Child(room, scene.ToString());
		Child<tk2dSprite>(button.transform, "Glow");
		return button.AddComponent<RoomButton>();
	}

	static float Glow(RoomButton button)
	{
		// Alpha of the button's Glow sprite, compared to tell which button is lit.
		return button.transform.Find("Glow").GetComponent<tk2dSprite>().color.a;
	}

	static DaldedorSpot Spot(Transform room, string name, DaldedorSize maxSize, params DaldedorID[] excluded)
	{
		// maxSize caps creature size, and the excluded ids are copied into a new list.
		return Add<DaldedorSpot>(Child(room, name), s => { s.maxSize = maxSize; s.excludeDaldedor = new List<DaldedorID>(excluded); });
	}

	UIManager_Hub Hub()
	{
		GameObject root = new GameObject("Room_Hub");
		HostRig host = TestRigs.Host(HubHostSequences);
		host.transform.SetParent(root.transform, false);
		DaldedorSpot introSpot = Spot(root.transform, "IntroSpot", DaldedorSize.Large);
		Spot(root.transform, "Spot", DaldedorSize.Large);
		RoomButton[] buttons = new[] { LoadableScene.Game_Playground, LoadableScene.Room_Tower, LoadableScene.Room_Lounge,
			LoadableScene.Room_Playroom, LoadableScene.Registry }.Select(s => Button(root.transform, s)).ToArray();
		GameObject intro = Child<tk2dUIItem>(root.transform, "Intro").gameObject;
		// The intro gets its own host with six sequences and is renamed IntroHost after being
		// found by its default name, Host.
		TestRigs.Host("Default", "Pose1", "Pose1IntoPose2", "Pose2", "Pose2IntoPose3", "Pose3").transform.SetParent(intro.transform, false);
		intro.transform.Find("Host").name = "IntroHost";
		Transform introDaldedor = Child(intro.transform, "Daldedor").transform;
		DaldedorLoader.Instance.LoadDaldedorRigIntoParent(DaldedorData.DataForDaldedor(DaldedorID.Pikachu), introDaldedor, LoadableScene.Room_Hub);
		return Add<UIManager_Hub>(root, h =>
		{
			h.hasIntro = true;
			h.host = host;
			h.introSpot = introSpot;
			h.playgroundButton = buttons[0];
			h.towerButton = buttons[1];
			h.loungeButton = buttons[2];
			h.playroomButton = buttons[3];
			h.registryButton = buttons[4];
			h.intro = intro;
		});
	}

	[Fact]
	public void HubNarratesTheMainIntroThenTheEggIntroThenIsTheNormalRoom()
	{
		int introEnds = 0, backReveals = 0, eggHighlights = 0;
		UIManager_Hub egg = null;
		// Counters and the egg hook record intro events across all three visits.
		TestRigs.RegisterAll();
		EventController.Instance.OnIntroEnd += () => introEnds++;
		EventController.Instance.OnRevealBackButton += animate => backReveals++;
		EventController.Instance.OnHighlightEggButton += () => eggHighlights++;
		EventController.Instance.OnIntroEgg += hub => egg = hub;

		Enter(LoadableScene.Room_Hub);
		UIManager_Hub first = Hub();
		// The first visit plays intro_01 to intro_09 within twenty seconds and ends the intro
		// once; a click on the intro object then loads the Registry.
		Frames(20f);
		Assert.Equal(Enumerable.Range(1, 9).Select(i => "intro_0" + i), heard);
		Assert.Equal(1, introEnds);
		Click(first.intro.GetComponent<tk2dUIItem>());
		Frames(0.1f);
		Assert.Equal(LoadableScene.Registry, loader.currentScene);

		heard.Clear();
		Enter(LoadableScene.Room_Hub);
		UIManager_Hub second = Hub();
		// On the second visit the hub reports itself through OnIntroEgg. Continuing it and playing
		// the egg line yields intro_15, egg_intro and welcome, one egg highlight, at least one
		// back button reveal, and the host on Pose1.
		Frames(3f);
		Assert.Same(second, egg);
		second.ContinueEggIntro();
		Frames(1f);
		BraviRix.instance.PlayVO("intro_19", BraviRixVO.Room_Hub).SetID("egg_intro");
		Frames(5f);
		Assert.Equal(new[] { "intro_15", "egg_intro", "welcome" }, heard);
		Assert.Equal(1, eggHighlights);
		Assert.True(backReveals > 0);
		Assert.Equal("Pose1", second.host.animator.currentSequence.name);

		Enter(LoadableScene.Room_Hub);
		UIManager_Hub third = Hub();
		Frames(0.5f);
		// The third visit is the normal room: the intro is hidden, the plain spot holds a
		// creature, and OnIntroEnd has fired once per visit.
		Assert.False(third.intro.activeSelf);
		Assert.NotNull(third.transform.Find("Spot").GetComponent<DaldedorSpot>().daldedorRig);
		Assert.Equal(3, introEnds);
	}

	[Fact]
	public void RoomsStepThroughTheIntroThenFillSpotsGlowIdleAndLeaveByTheirButtons()
	{
		TestRigs.RegisterAll();
		Enter(LoadableScene.Room_Tower);
		GameObject root = new GameObject("Room_Tower");
		DaldedorSpot small = Spot(root.transform, "Small", DaldedorSize.XSmall);
		DaldedorSpot picky = Spot(root.transform, "Picky", DaldedorSize.Large, DaldedorID.Snorlax, DaldedorID.Chansey);
		RoomButton stars = Button(root.transform, LoadableScene.Game_Stars);
		RoomButton tunes = Button(root.transform, LoadableScene.Game_Tunes);
		int introEnds = 0;
		List<bool> starsBrighter = new List<bool>();
		// Each intro host request is answered at once with IntroHostDone, so the intro steps move
		// on.
		EventController.Instance.OnShowIntroHost += (lines, poses) => EventController.Instance.IntroHostDone();
		EventController.Instance.OnIntroEnd += () => introEnds++;
		// Whenever an "intro" line completes, the two glows are compared: stars is brighter after
		// the first, tunes after the second.
		BraviRix.instance.OnVOComplete += id => { if (id == "intro") starsBrighter.Add(Glow(stars) > Glow(tunes)); };
		Add<UIManager_Tower>(root, t =>
		{
			t.hasIntro = true;
			t.introHostVOLines = new[] { "intro_01" };
			t.introHostPoses = new[] { "Pose1" };
			t.numIntroSteps = 3;
			t.starsButton = stars;
			t.tunesButton = tunes;
		});
		Frames(1f);
		Assert.Equal(new[] { "intro", "intro" }, heard);
		Assert.Equal(new[] { true, false }, starsBrighter);
		Assert.Equal(1, introEnds);

		// The filled spots respect their limits: the small spot's creature is at most XSmall, the
		// picky spot's is not excluded, and the two differ.
		Assert.True(small.daldedorRig.data.size <= DaldedorSize.XSmall);
		Assert.DoesNotContain(picky.daldedorRig.data.id, picky.excludeDaldedor);
		Assert.NotEqual(small.daldedorRig.data.id, picky.daldedorRig.data.id);

		// After the intro, the glow passes from stars to tunes. By nine seconds from the start,
		// hub_02 is the last line heard.
		Frames(1.5f);
		Assert.True(Glow(stars) > 0.5f && Glow(tunes) < 0.5f);
		Frames(4f);
		Assert.True(Glow(tunes) > 0.5f && Glow(stars) < 0.5f);
		Frames(2.5f);
		Assert.Equal("hub_02", heard.Last());

		// The press alone already plays stars_01; the scene change to Game_Stars shows a tenth of
		// a second later.
		stars.button.HostPress(Vector2.zero);
		Assert.Equal("stars_01", BraviRix.instance.CurrentVOID);
		Frames(0.1f);
		Assert.Equal(LoadableScene.Game_Stars, loader.currentScene);
	}

	/// <summary>
	/// The spot caps at XSmall and excludes the second row's id. Of the three creatures, only the
	/// first is accepted, and a refused creature leaves the spot without a rig.
	/// </summary>
	[Theory]
	[InlineData(DaldedorID.Rowlet, true)]
	[InlineData(DaldedorID.Pichu, false)]
	[InlineData(DaldedorID.Pikachu, false)]
	public void SpotRefusesAnExcludedOrTooLargeCreature(DaldedorID id, bool accepted)
	{
		TestRigs.RegisterDaldedor(id);
		DaldedorSpot spot = Spot(null, "Spot", DaldedorSize.XSmall, DaldedorID.Pichu);
		Assert.Equal(accepted, spot.LoadDaldedor(DaldedorData.DataForDaldedor(id)));
		Assert.Equal(accepted, spot.daldedorRig != null);
	}

	[Fact]
	public void CelebrationCreaturesAndHostCelebrateAndSkipReturnsToTheHubOnce()
	{
		// Four creatures are registered for the four holders, and the host gets a UI item so it
		// can be clicked.
		foreach (DaldedorID id in new[] { DaldedorID.Popplio, DaldedorID.Pikachu, DaldedorID.Litten, DaldedorID.Rowlet })
			TestRigs.RegisterDaldedor(id);
		Enter(LoadableScene.Celebration);
		GameObject root = new GameObject("Celebration");
		Transform[] holders = Enumerable.Range(0, 4).Select(i => Child<tk2dUIItem>(root.transform, "Holder" + i).transform).ToArray();
		HostRig host = TestRigs.Host("Default", "Pose1", "EndTap");
		host.transform.SetParent(root.transform, false);
		host.gameObject.AddComponent<tk2dUIItem>();
		Add<UIManager_Celebration>(root, c => { c.daldedorHolders = holders; c.host = host; });
		int reveals = 0;
		EventController.Instance.OnRevealSkipButton += animate => reveals++;
		// Within half a second, three celebration lines play and the skip button is revealed once.
		Frames(0.5f);
		Assert.Equal(new[] { "celebration_02", "celebration_03", "celebration_04" }, heard);
		Assert.Equal(1, reveals);

		// Clicking the host and one holder plays EndTap on each.
		Click(host.GetComponent<tk2dUIItem>());
		Click(holders[2].GetComponent<tk2dUIItem>());
		Assert.Equal("EndTap", host.animator.currentSequence.name);
		Assert.Equal("EndTap", holders[2].GetComponentInChildren<DaldedorRig>().animator.currentSequence.name);

		// Loads from entering are cleared, so only the skip's single hub load is counted.
		loads.Clear();
		EventController.Instance.SkipButton();
		Frames(0.1f);
		Assert.Equal(new[] { LoadableScene.Room_Hub }, loads);
	}
}
