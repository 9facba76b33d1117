using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The navigation overlay: buttons per scene, the back table, the intro host.
/// </summary>
public class NavTests : ScreenTest
{
	NavManager nav;
	tk2dUIItem backButton, eggButton, skipButton;
	HostRig navHost;

	void BuildNav()
	{
		GameObject root = new GameObject("Nav");
		// The overlay must survive the scene loads that Enter performs.
		UnityEngine.Object.DontDestroyOnLoad(root);
		GameObject backAnchor = Child(root.transform, "BackButtonAnchor");
		backButton = Child<tk2dUIItem>(backAnchor.transform, "BackButton");
		Child<tk2dSprite>(backButton.transform, "Icon").SetSprite(Child<tk2dSpriteCollectionData>(root.transform, "Icons"), "BackButtonIcon");
		Rays(Child(backButton.transform, "Glow").transform);
		GameObject eggAnchor = Child(root.transform, "EggButtonAnchor");
		eggButton = Child<tk2dUIItem>(eggAnchor.transform, "EggButton");
		Rays(Child(eggButton.transform, "Glow").transform);
		skipButton = Child<tk2dUIItem>(eggAnchor.transform, "SkipButton");
		tk2dUIItem intro = Child<tk2dUIItem>(root.transform, "Intro");
		navHost = TestRigs.Host("Default", "Pose1", "Pose2", "Pose1IntoPose2");
		navHost.transform.SetParent(intro.transform, false);
		nav = root.AddComponent<NavManager>();
	}

	[Fact]
	public void NavOverlayFollowsTheSceneRaisesItsButtonsAndHostsTheIntro()
	{
		BuildNav();
		Transform anchors = nav.transform;
		tk2dSprite icon = backButton.transform.Find("Icon").GetComponent<tk2dSprite>();
		Enter(LoadableScene.Title);
		Assert.False(anchors.Find("BackButtonAnchor").gameObject.activeSelf);
		Assert.False(anchors.Find("EggButtonAnchor").gameObject.activeSelf);
		Enter(LoadableScene.Game_Tunes);
		Assert.Equal("CloseButtonIcon", icon.CurrentSprite.name);
		Enter(LoadableScene.Room_Tower);
		Assert.Equal("HomeButtonIcon", icon.CurrentSprite.name);
		Assert.True(anchors.Find("EggButtonAnchor").gameObject.activeSelf);

		int eggs = 0, skips = 0;
		EventController.Instance.OnShowEggProgress += () => eggs++;
		EventController.Instance.OnSkipButton += () => skips++;
		Click(eggButton);
		Click(skipButton);
		// Once the skip button is hidden, the second click counts nothing, so skips stays at 1.
		EventController.Instance.RevealSkipButton(false);
		Click(skipButton);
		Assert.Equal((1, 1), (eggs, skips));

		Transform glow = backButton.transform.Find("Glow");
		EventController.Instance.HighlightBackButton();
		// The glow is on after 1 s and off again by 4.5 s.
		Frames(1f);
		Assert.True(glow.gameObject.activeSelf);
		Frames(3.5f);
		Assert.False(glow.gameObject.activeSelf);

		List<string> poses = new List<string>();
		// The pose is read as each line ends, which shows that every line played with its own
		// pose.
		BraviRix.instance.OnVOComplete += id => poses.Add(navHost.animator.currentSequence.name);
		bool done = false;
		// done is true only if the host is already hidden when OnIntroHostDone fires.
		EventController.Instance.OnIntroHostDone += () => done = navHost.gameObject.activeSelf == false;
		EventController.Instance.IntroStart();
		EventController.Instance.ShowIntroHost(new[] { "tower_01", "tower_02" }, new[] { "Pose1", "Pose2" });
		Frames(3f);
		Assert.Equal(new[] { "tower_01", "tower_02" }, heard);
		Assert.Equal(new[] { "Pose1", "Pose2" }, poses);
		Assert.True(done);

		EventController.Instance.IntroEnd();
		// After the intro, Escape works as back and leads from the tower to the hub.
		Input.PressKey(KeyCode.Escape);
		Frames(0.1f);
		Assert.Equal(LoadableScene.Room_Hub, loader.currentScene);
	}

	[Fact]
	public void ASkippedIntroSaysNoMoreAndTheNextIntroRunsToItsEnd()
	{
		BuildNav();
		Enter(LoadableScene.Room_Tower);
		bool done = false;
		EventController.Instance.OnIntroHostDone += () => done = true;
		EventController.Instance.IntroStart();
		EventController.Instance.ShowIntroHost(new[] { "tower_01", "tower_02" }, new[] { "Pose1", "Pose2" });
		Frames(0.2f);
		EventController.Instance.IntroEnd();
		Frames(3f);
		// Ending the intro at 0.2 s stops both of its lines.
		Assert.Empty(heard);
		EventController.Instance.IntroStart();
		EventController.Instance.ShowIntroHost(new[] { "tower_03" }, new[] { "Pose1" });
		Frames(3f);
		Assert.Equal(new[] { "tower_03" }, heard);
		Assert.True(done);
	}

	[Theory]
	[InlineData(LoadableScene.Room_Lounge, LoadableScene.Room_Hub)]
	[InlineData(LoadableScene.Game_Stories, LoadableScene.Game_Stories)]
	public void BackLoadsTheParentSceneAndStoriesStepBackThemselves(LoadableScene scene, LoadableScene parent)
	{
		BuildNav();
		int storyBacks = 0;
		EventController.Instance.OnNavBackButton += () => storyBacks++;
		Enter(scene);
		Click(backButton);
		Frames(0.1f);
		Assert.Equal(parent, loader.currentScene);
		// Stories stays on its own scene and raises OnNavBackButton once; every other scene raises
		// none.
		Assert.Equal(scene == LoadableScene.Game_Stories ? 1 : 0, storyBacks);
	}
}
