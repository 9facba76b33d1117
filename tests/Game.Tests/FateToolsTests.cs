using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FateToolsTests : EngineTest
{
	static T Ui<T>(string name) where T : Component
	{
		return new GameObject(name).AddComponent<T>();
	}

	[Fact]
	public void DebugToolsRunTheirGuiWithoutError()
	{
		StringWriter log = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(log);
		RigsReview review;
		try
		{
			Ui<BraviRix>("BraviRix");
			Ui<Camera>("Cam").tag = "MainCamera";
			TestRigs.RegisterDaldedor(DaldedorID.Eevee);
			TestRigs.Animator("Swap", new[] { "Face" }, new[] { "Default" });
			GameObject tools = new GameObject("Tools");
			tools.SetActive(false);
			tools.AddComponent<FateExampleGUI>();
			tools.AddComponent<SwapTestGUI>();
			tools.AddComponent<DaldedorGUI>();
			review = tools.AddComponent<RigsReview>();
			review.prefabRigButton = Ui<Button>("RigButton");
			Ui<Text>("Label").transform.SetParent(review.prefabRigButton.transform);
			review.content = new GameObject("Content").transform;
			review.backgroundColorButton = Ui<Button>("Background");
			review.backgroundColors = new[] { Color.white, Color.black };
			review.header = Ui<Text>("Header");
			review.footer = Ui<Text>("Footer");
			tools.SetActive(true);
			Frames(2.5f);
		}
		finally
		{
			Console.SetOut(console);
		}
		Assert.DoesNotContain("Exception", log.ToString());
		Assert.Equal(Enum.GetValues(typeof(DaldedorID)).Length, review.content.childCount);
		Assert.Equal("Eevee\nGroomingIdleSad", review.header.text);
		Assert.Equal("Rig Supports:\nGrooming | Feeding | Tunes | Celebration", review.footer.text);
	}
}
