/*
 * Builds in code the objects the game's screens look up by name, and drives them with simulated
 * taps, scene loads and frame advances. Each test instance's constructor resets the
 * EventController singleton. It then keeps a Managers object holding the audio component and the
 * loader across scene loads, and records each scene change into loads and each OnVOComplete value
 * into heard. The derived tests check that a game screen's intro host appears only on its first
 * visit and that skipping the intro starts the content once. They also check that the info
 * overlay's parent gate opens only on the digits its words spell out.
 */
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
		// Clearing the private static field keeps EventController.Instance from handing back the
		// previous test's controller with that test's handlers still attached.
		typeof(EventController).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		GameObject managers = new GameObject("Managers");
		// Keeps the managers alive across the scene loads Enter triggers; otherwise Unity would
		// unload them with the scene they were created in.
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
		// Unity defers Awake on an inactive object until it is activated, so the inspector
		// delegate runs before Awake. The object ends active even if it was inactive before.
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

	protected static InfoOverlay Info(string page)
	{
		GameObject info = new GameObject("Info");
		Transform gate = Child(info.transform, "ParentGate").transform;
		Child<Text>(Child(gate, "CodeWords").transform, "Label");
		Child<Text>(Child(gate, "CodeNumbers").transform, "Label");
		Transform numbers = Child(gate, "Numbers").transform;
		for (int i = 0; i < 10; i++)
			Child<Text>(Child<tk2dUIItem>(numbers, i.ToString()).transform, "Label");
		// ParentGate goes on only after its children exist, because AddComponent on an active
		// object wakes the component at once.
		gate.gameObject.AddComponent<ParentGate>();
		Child<Text>(Child(info.transform, "Legal").transform, "Page");
		Child<tk2dUIItem>(info.transform, "CloseButton");
		// The overlay is added last, through Add, so its legal page text is set before it wakes.
		return Add<InfoOverlay>(info, o => o.legalPage = new TextAsset(page));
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

		// Leaving the scene stops the first screen's content. The second screen, made after that,
		// gets no intro request and starts at once.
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
		// The first skip starts the content. The host ending afterwards and a second skip neither
		// start it again nor raise a second intro end.
		EventController.Instance.SkipButton();
		EventController.Instance.IntroHostDone();
		EventController.Instance.SkipButton();
		Assert.Equal(new[] { "start" }, screen.log);
		Assert.Equal(1, ends);
	}

	[Fact]
	public void ParentGatePassesOnTheRightDigitsInOrderAndClearsAfterFourWrong()
	{
		InfoOverlay info = Info("<html><head></head><body><a href=\"https://example.org\">x</a></body></html>");
		info.Show();
		Transform gate = info.transform.Find("ParentGate");
		string[] numbers = Enumerable.Range(0, 10).Select(i => CuriousLocalization.GetLocalizedString("info/parentGate/numbers", i)).ToArray();
		// The gate shows its code as comma-separated words. Mapping each word back to its index
		// gives the digit string, e.g. the words for three, one, four, one give 3141.
		string code = string.Concat(gate.Find("CodeWords").GetComponentInChildren<Text>().text.Split(", ").Select(w => Array.IndexOf(numbers, w)));
		Text entered = gate.Find("CodeNumbers").GetComponentInChildren<Text>();
		Action<string> tap = digits => { foreach (char d in digits) Click(gate.Find("Numbers/" + d).GetComponent<tk2dUIItem>()); };

		// Adding one to every digit and wrapping 9 to 0 makes each digit wrong, e.g. 3141 becomes
		// 4252.
		string wrong = string.Concat(code.Select(d => (char)('0' + (d - '0' + 1) % 10)));
		tap(wrong.Substring(0, 3));
		// Three wrong digits are shown as entered. The fourth clears the entry to dashes and the
		// gate stays shut.
		Assert.Equal(wrong.Substring(0, 3), entered.text);
		tap(wrong.Substring(3));
		Assert.Equal("----", entered.text);
		Assert.False(gate.GetComponent<ParentGate>().passed);

		// The right digits in order hide the gate, and the legal page's link target then carries a
		// leading #.
		tap(code);
		Assert.False(gate.gameObject.activeSelf);
		Assert.Contains("href=\"#https://example.org\"", info.transform.Find("Legal").GetComponentInChildren<Text>().text);
	}

}
