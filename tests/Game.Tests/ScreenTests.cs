using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The objects the screens' scenes would hold, built by the names the code finds.
/// </summary>
public abstract class ScreenTest : EngineTest
{
	protected LoaderManager loader;
	protected readonly List<LoadableScene> loads = new List<LoadableScene>();
	protected readonly List<string> heard = new List<string>();

	protected ScreenTest()
	{
		typeof(EventController).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		GameObject managers = new GameObject("Managers");
		UnityEngine.Object.DontDestroyOnLoad(managers);
		managers.AddComponent<BraviRix>().OnVOComplete += heard.Add;
		loader = managers.AddComponent<LoaderManager>();
		EventController.Instance.OnSceneChanged += loads.Add;
	}

	protected static GameObject Child(Transform parent, string name)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.SetParent(parent, false);
		return go;
	}

	protected static T Child<T>(Transform parent, string name) where T : Component
	{
		return Child(parent, name).AddComponent<T>();
	}

	/// <summary>Adds a component whose inspector fields must be set before its Awake.</summary>
	protected static T Add<T>(GameObject go, Action<T> inspector) where T : Component
	{
		go.SetActive(false);
		T component = go.AddComponent<T>();
		inspector(component);
		go.SetActive(true);
		return component;
	}

	protected static void Click(tk2dUIItem item)
	{
		item.HostPress(Vector2.zero);
		item.HostRelease(Vector2.zero);
	}

	protected static SpinningRays Rays(Transform parent)
	{
		return Add<SpinningRays>(Child(parent, "Rays"), r => r.prefabRay = new GameObject("Ray"));
	}

	protected void Enter(LoadableScene scene)
	{
		loader.LoadScene(scene);
		Frames(0.05f);
	}
}

public class ScreenTests : ScreenTest
{
	/// <summary>A game screen whose content only records that it started and stopped.</summary>
	class RecordingScreen : UIManager_Game
	{
		public readonly List<string> log = new List<string>();
		protected override void StartContent() { base.StartContent(); log.Add("start"); }
		protected override void StopContent() { base.StopContent(); log.Add("stop"); }
	}

	RecordingScreen Screen()
	{
		return Add<RecordingScreen>(new GameObject("Game_Stars"), s =>
		{
			s.hasIntro = true;
			s.introHostVOLines = new[] { "stars_01" };
			s.introHostPoses = new[] { "Pose1" };
		});
	}

	[Fact]
	public void IntroIsShownOnceThenTheContentStartsAndLeavingStopsIt()
	{
		List<string[]> hosted = new List<string[]>();
		EventController.Instance.OnShowIntroHost += (lines, poses) => hosted.Add(lines);
		Enter(LoadableScene.Game_Stars);
		RecordingScreen first = Screen();
		Frames(0.1f);
		Assert.Equal(new[] { "stars_01" }, hosted.Single());
		Assert.Empty(first.log);
		EventController.Instance.IntroHostDone();
		Assert.Equal(new[] { "start" }, first.log);

		Enter(LoadableScene.Room_Tower);
		Assert.Equal(new[] { "start", "stop" }, first.log);
		RecordingScreen second = Screen();
		Frames(0.1f);
		Assert.Single(hosted);
		Assert.Equal(new[] { "start" }, second.log);
	}

	[Fact]
	public void SkipDuringTheIntroStartsTheContentOnceAndTheHostsLateEndIsIgnored()
	{
		int ends = 0;
		EventController.Instance.OnIntroEnd += () => ends++;
		RecordingScreen screen = Screen();
		Frames(0.1f);
		EventController.Instance.SkipButton();
		EventController.Instance.IntroHostDone();
		EventController.Instance.SkipButton();
		Assert.Equal(new[] { "start" }, screen.log);
		Assert.Equal(1, ends);
	}

	// ===============================================================
	// NavManager
	// ===============================================================
	NavManager nav;
	tk2dUIItem backButton, eggButton, skipButton;
	HostRig navHost;

	void BuildNav()
	{
		GameObject root = new GameObject("Nav");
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
		EventController.Instance.RevealSkipButton(false);
		Click(skipButton);
		Assert.Equal((1, 1), (eggs, skips));

		Transform glow = backButton.transform.Find("Glow");
		EventController.Instance.HighlightBackButton();
		Frames(1f);
		Assert.True(glow.gameObject.activeSelf);
		Frames(3.5f);
		Assert.False(glow.gameObject.activeSelf);

		List<string> poses = new List<string>();
		BraviRix.instance.OnVOComplete += id => poses.Add(navHost.animator.currentSequence.name);
		bool done = false;
		EventController.Instance.OnIntroHostDone += () => done = navHost.gameObject.activeSelf == false;
		EventController.Instance.IntroStart();
		EventController.Instance.ShowIntroHost(new[] { "tower_01", "tower_02" }, new[] { "Pose1", "Pose2" });
		Frames(3f);
		Assert.Equal(new[] { "tower_01", "tower_02" }, heard);
		Assert.Equal(new[] { "Pose1", "Pose2" }, poses);
		Assert.True(done);

		EventController.Instance.IntroEnd();
		Input.PressKey(KeyCode.Escape);
		Frames(0.1f);
		Assert.Equal(LoadableScene.Room_Hub, loader.currentScene);
	}

	[Theory]
	[InlineData(LoadableScene.Room_Lounge, LoadableScene.Room_Hub)]
	[InlineData(LoadableScene.Game_Grooming, LoadableScene.Room_Lounge)]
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
		Assert.Equal(scene == LoadableScene.Game_Stories ? 1 : 0, storyBacks);
	}

	// ===============================================================
	// Title
	// ===============================================================
	static InfoOverlay Info(string page)
	{
		GameObject info = new GameObject("Info");
		Transform gate = Child(info.transform, "ParentGate").transform;
		Child<Text>(Child(gate, "CodeWords").transform, "Label");
		Child<Text>(Child(gate, "CodeNumbers").transform, "Label");
		Transform numbers = Child(gate, "Numbers").transform;
		for (int i = 0; i < 10; i++)
			Child<Text>(Child<tk2dUIItem>(numbers, i.ToString()).transform, "Label");
		gate.gameObject.AddComponent<ParentGate>();
		Child<Text>(Child(info.transform, "Legal").transform, "Page");
		Child<tk2dUIItem>(info.transform, "CloseButton");
		return Add<InfoOverlay>(info, o => o.legalPage = new TextAsset(page));
	}

	[Fact]
	public void TitleStartsOnlyOnceTheDownloadEndedAndTapToStartShowed()
	{
		TestRigs.RegisterDaldedor(DaldedorID.Pikachu);
		TestRigs.RegisterDaldedor(DaldedorID.Litten);
		GameObject root = new GameObject("Title");
		Transform creatures = Child(root.transform, "Daldedor").transform;
		Child(creatures, "Pikachu");
		Child(creatures, "Litten");
		tk2dUIItem start = Child<tk2dUIItem>(Child(root.transform, "TapToStart").transform, "StartButton");
		tk2dUIItem infoButton = Child<tk2dUIItem>(root.transform, "InfoButton");
		Rays(root.transform);
		tk2dSpriteCollectionData logos = new GameObject("Logos").AddComponent<tk2dSpriteCollectionData>();
		InfoOverlay info = Info("");
		UIManager_Title title = Add<UIManager_Title>(root, t =>
		{
			t.logoBack = Child<tk2dSprite>(root.transform, "LogoBack");
			t.logoLabel = Child<tk2dSprite>(root.transform, "LogoLabel");
			t.tapLabel = Child<tk2dSprite>(root.transform, "TapLabel");
			t.tiles = Child(root.transform, "Tiles").transform;
			t.info = info;
		});
		title.logoLabel.SetSprite(logos, "none");
		Frames(0.2f);
		Assert.Equal("logo_" + CuriousLocalization.GetLanguage(), title.logoLabel.CurrentSprite.name);
		Assert.False(info.gameObject.activeSelf);

		Click(start);
		Click(infoButton);
		Frames(0.5f);
		Assert.Equal(LoadableScene.Init, loader.currentScene);
		Assert.False(info.gameObject.activeSelf);
		Assert.Equal("launch_01", BraviRix.instance.CurrentVOID);
		Frames(1f);

		Click(infoButton);
		Assert.True(info.transform.Find("ParentGate").gameObject.activeInHierarchy);
		Assert.Equal(4, info.transform.Find("ParentGate/CodeWords").GetComponentInChildren<Text>().text.Split(", ").Length);
		title.HandleDeviceBackButton();
		Assert.False(info.gameObject.activeSelf);
		Frames(7.2f);
		Assert.Equal("launch_02", heard.Last());

		DaldedorRig pikachu = creatures.Find("Pikachu").GetComponentInChildren<DaldedorRig>();
		Click(pikachu.GetComponentInParent<tk2dUIItem>());
		Assert.StartsWith("Celebration", pikachu.animator.currentSequence.name);

		Click(start);
		Frames(0.1f);
		Assert.Equal(LoadableScene.Room_Hub, loader.currentScene);
	}

	[Fact]
	public void ParentGatePassesOnTheRightDigitsInOrderAndClearsAfterFourWrong()
	{
		InfoOverlay info = Info("<html><head></head><body><a href=\"https://example.org\">x</a></body></html>");
		info.Show();
		Transform gate = info.transform.Find("ParentGate");
		string[] numbers = Enumerable.Range(0, 10).Select(i => CuriousLocalization.GetLocalizedString("info/parentGate/numbers", i)).ToArray();
		string code = string.Concat(gate.Find("CodeWords").GetComponentInChildren<Text>().text.Split(", ").Select(w => Array.IndexOf(numbers, w)));
		Text entered = gate.Find("CodeNumbers").GetComponentInChildren<Text>();
		Action<string> tap = digits => { foreach (char d in digits) Click(gate.Find("Numbers/" + d).GetComponent<tk2dUIItem>()); };

		string wrong = string.Concat(code.Select(d => (char)('0' + (d - '0' + 1) % 10)));
		tap(wrong.Substring(0, 3));
		Assert.Equal(wrong.Substring(0, 3), entered.text);
		tap(wrong.Substring(3));
		Assert.Equal("----", entered.text);
		Assert.False(gate.GetComponent<ParentGate>().passed);

		tap(code);
		Assert.False(gate.gameObject.activeSelf);
		Assert.Contains("href=\"#https://example.org\"", info.transform.Find("Legal").GetComponentInChildren<Text>().text);
	}

	// ===============================================================
	// Celebration
	// ===============================================================
	[Fact]
	public void CelebrationCreaturesAndHostCelebrateAndSkipReturnsToTheHubOnce()
	{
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
		Frames(0.5f);
		Assert.Equal(new[] { "celebration_02", "celebration_03", "celebration_04" }, heard);
		Assert.Equal(1, reveals);

		Click(host.GetComponent<tk2dUIItem>());
		Click(holders[2].GetComponent<tk2dUIItem>());
		Assert.Equal("EndTap", host.animator.currentSequence.name);
		Assert.Equal("EndTap", holders[2].GetComponentInChildren<DaldedorRig>().animator.currentSequence.name);

		loads.Clear();
		EventController.Instance.SkipButton();
		Frames(0.1f);
		Assert.Equal(new[] { LoadableScene.Room_Hub }, loads);
	}
}
