/*
 * Builds a title screen in code around two registered creature rigs, then drives it by clicks and
 * elapsed frames to check its timing. Taps on start and info in the first half second are ignored
 * while the first launch voice line plays; after another second the info button opens the parent
 * gate and the device back button closes it. A later voice line follows, a tapped creature
 * celebrates, and start then loads the hub scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The title screen: its start button, idle prompt, info overlay and creatures.
/// </summary>
public class TitleTests : ScreenTest
{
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
		// The label is set to "none" first, so the next assertion shows the screen itself swapped
		// in the language's logo.
		title.logoLabel.SetSprite(logos, "none");
		Frames(0.2f);
		Assert.Equal("logo_" + CuriousLocalization.GetLanguage(), title.logoLabel.CurrentSprite.name);
		Assert.False(info.gameObject.activeSelf);

		// Both taps fall inside the intro, so the scene must stay Init and the overlay closed.
		Click(start);
		Click(infoButton);
		Frames(0.5f);
		Assert.Equal(LoadableScene.Init, loader.currentScene);
		Assert.False(info.gameObject.activeSelf);
		Assert.Equal("launch_01", BraviRix.instance.CurrentVOID);
		Frames(1f);

		Click(infoButton);
		Assert.True(info.transform.Find("ParentGate").gameObject.activeInHierarchy);
		// The parent gate lists its code words joined by ", ", and four are expected.
		Assert.Equal(4, info.transform.Find("ParentGate/CodeWords").GetComponentInChildren<Text>().text.Split(", ").Length);
		title.HandleDeviceBackButton();
		Assert.False(info.gameObject.activeSelf);
		// About 7.2 seconds later the second launch line is the last audio heard.
		Frames(7.2f);
		Assert.Equal("launch_02", heard.Last());

		// The rig sits somewhere under the "Pikachu" placeholder, and its tap target is found on
		// an ancestor.
		DaldedorRig pikachu = creatures.Find("Pikachu").GetComponentInChildren<DaldedorRig>();
		Click(pikachu.GetComponentInParent<tk2dUIItem>());
		Assert.StartsWith("Celebration", pikachu.animator.currentSequence.name);

		// With the intro over, a single start tap reaches Room_Hub within 0.1 second.
		Click(start);
		Frames(0.1f);
		Assert.Equal(LoadableScene.Room_Hub, loader.currentScene);
	}
}
