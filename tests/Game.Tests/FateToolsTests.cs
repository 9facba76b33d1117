/*
 * Builds the debug tools on one inactive object and wires the rig review panel's templates and
 * colours. It then activates the object, lets the GUI run, and presses four controls by their
 * text. Afterwards it checks that nothing logged an exception and that each tool left its trace:
 * one rig button per creature ID, the header and footer text, the two registered rigs, one hidden
 * animator and the swapped face sprite.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FateToolsTests : EngineTest
{
	static T Make<T>(string name) where T : Component
	{
		return new GameObject(name).AddComponent<T>();
	}

	// A press on a control of the debug GUI (by its text), seen in the next OnGUI pass.
	static void Press(string control)
	{
		GUILayout.HostPress(control);
		// One 1/30 s step gives the next OnGUI pass the chance to see the queued press.
		EngineHost.Step(1 / 30f);
	}

	[Fact]
	public void DebugToolsRunTheirGuiAndTheirButtonsDoTheirWork()
	{
		RigsReview review = null;
		FateAnimator swap = null;
		GameObject tools = null;
		string log = Logged(() =>
		{
			Make<BraviRix>("BraviRix");
			Make<Camera>("Cam").tag = "MainCamera";
			TestRigs.RegisterDaldedor(DaldedorID.Eevee);
			TestRigs.RegisterDaldedor(DaldedorID.Pikachu);
			swap = TestRigs.Animator("Swap", new[] { "Face" }, new[] { "Default" });
			tools = new GameObject("Tools");
			// The object stays inactive while its components are added, so none of them wakes
			// before the review's fields are filled; SetActive(true) below wakes them all at once.
			tools.SetActive(false);
			tools.AddComponent<FateExampleGUI>();
			tools.AddComponent<SwapTestGUI>();
			tools.AddComponent<DaldedorGUI>();
			review = tools.AddComponent<RigsReview>();
			review.prefabRigButton = Make<Button>("RigButton");
			// The button template carries a child Text, so each rig button made from it has a
			// label too.
			Make<Text>("Label").transform.SetParent(review.prefabRigButton.transform);
			review.content = new GameObject("Content").transform;
			review.backgroundColorButton = Make<Button>("Background");
			review.backgroundColors = new[] { Color.white, Color.black };
			review.header = Make<Text>("Header");
			review.footer = Make<Text>("Footer");
			tools.SetActive(true);
			Frames(2.5f);
			Press("Pikachu");
			Press("Load");
			Press("Hide");
			Press("1");
		});
		Assert.DoesNotContain("Exception", log);
		// There is one button per DaldedorID value, not only per registered rig.
		Assert.Equal(Enum.GetValues(typeof(DaldedorID)).Length, review.content.childCount);
		Assert.Equal("Eevee\nGroomingIdleSad", review.header.text);
		Assert.Equal("Rig Supports:\nGrooming | Feeding | Tunes | Celebration", review.footer.text);
		Assert.Equal(new[] { "Eevee", "Pikachu" }, Array.ConvertAll(tools.GetComponentsInChildren<DaldedorRig>(), r => r.name));
		Assert.Single(UnityEngine.Object.FindObjectsOfType<FateAnimator>(), a => !a.visible);
		Assert.Equal("swaptest-head-0001", swap.transform.Find("0-Face").GetComponent<FateSprite>().overrideSpriteName);
	}
}
