/*
 * Builds the flashlight scene in code and checks how holding the light over hidden creatures
 * reveals them. Build places six hiding spots, the darkness item with the Flashlight under it, and
 * the FlashlightGame with its tray, prefabs and one creature group; the game is activated only
 * after all its fields are set. The helpers aim the pointer 300 world units below a creature and
 * read the fade of its tray slot. Tests press the darkness, move the pointer and step frames, then
 * check found creatures, progress, tray order and the round's end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class FlashlightTests : EngineTest
{
	List<string> heard;
	tk2dUIItem darkness;
	GameObject tray;

	// The flashlight scene: six hiding spots a column apart, the darkness holding the light, the tray, a group of one
	// creature and the game with its screen.
	void Build()
	{
		heard = GameScenes.CameraAndAudio();
		// Each flashlight ID registers the DaldedorID creature of the same name, parsed from the
		// enum name.
		foreach (DaldedorID_Flashlight id in Enum.GetValues(typeof(DaldedorID_Flashlight)))
			TestRigs.RegisterDaldedor((DaldedorID)Enum.Parse(typeof(DaldedorID), id.ToString()));
		GameObject midground = GameScenes.Obj("Midground", null, typeof(SpriteSorter));
		for (int i = 0; i < 6; i++)
		{
			GameObject spot = GameScenes.Obj("Spot", midground, typeof(HidingSpot), typeof(Daldedor_Flashlight));
			spot.GetComponent<HidingSpot>().excludeList = new DaldedorID_Flashlight[0];
			// Local y runs -2000, -1000, 0, 1000, 2000, 3000 for i = 0 to 5.
			spot.transform.localPosition = new Vector3(0, 1000 * i - 2000, 0);
		}

		darkness = GameScenes.Obj("Darkness", null, typeof(MeshRenderer), typeof(tk2dUIItem)).GetComponent<tk2dUIItem>();
		GameObject light = GameScenes.Obj("Light", null);
		// The light is parented and given its Flashlight while inactive, so it wakes only once its
		// rays and stars exist.
		light.SetActive(false);
		light.transform.SetParent(darkness.transform);
		Flashlight flashlight = light.AddComponent<Flashlight>();
		flashlight.rayBurst = GameScenes.Obj("RayBurst", null);
		GameScenes.Obj("Rays", flashlight.rayBurst);
		GameScenes.Obj("Stars", flashlight.rayBurst, typeof(ParticleSystem));
		light.SetActive(true);

		GameObject game = new GameObject("Game");
		// The game stays inactive until its tray, prefabs, sprites and group are set, so it wakes
		// with all of them.
		game.SetActive(false);
		FlashlightGame flashlightGame = game.AddComponent<FlashlightGame>();
		flashlightGame.tray = tray = GameScenes.Obj("Tray", null, typeof(tk2dSprite));
		flashlightGame.trayMaterial = new Material((Shader)null);
		flashlightGame.trayDaldedorPrefab = GameScenes.Prefab("TrayDaldedor", typeof(tk2dSprite));
		GameScenes.Obj("Shadow", flashlightGame.trayDaldedorPrefab, typeof(tk2dSprite));
		flashlightGame.spriteData = TestRigs.Collection();
		flashlightGame.bigFlashlight = GameScenes.Obj("BigFlashlight", null);
		flashlightGame.roundGroupPrefabs = new[] { GameScenes.Prefab("Group") };
		GameScenes.Obj("Pikachu", flashlightGame.roundGroupPrefabs[0]);
		flashlightGame.bigBursts = new[] { GameScenes.Obj("Burst", null, typeof(ParticleSystem)) };
		game.AddComponent<UIManager_Flashlight>();
		game.SetActive(true);
		Frames(0.3f);
	}

	// Where the pointer goes to hold the light (which shines above it) on the creature.
	static Vector2 Under(Daldedor_Flashlight creature)
	{
		// WorldToScreenPoint uses the main camera made in CameraAndAudio.
		return GameScenes.ToScreen(creature.GetCenter() - new Vector3(0, 300, 0));
	}

	// Holds the light on the creature for the seconds, then waits out the reveal's voice lines.
	static void Hold(Daldedor_Flashlight creature, float seconds)
	{
		Input.mousePosition = Under(creature);
		Frames(seconds);
	}

	static float TrayFade(Daldedor_Flashlight creature)
	{
		// Reads _Fade of the slot's material: 1 after that creature is found, 0 while its slot is
		// still dark.
		return creature.traySprite.GetComponent<Renderer>().material.GetFloat("_Fade");
	}

	[Fact]
	public void SixFindsFillTheTrayAndCompleteTheRound()
	{
		bool complete = false;
		Action done = () => complete = true;
		string log = Logged(() =>
		{
			Build();
			Frames(9);
			// Nine idle seconds bring on the guide, and the first press on the darkness turns it
			// off.
			Assert.True(Flashlight.guided);

			Daldedor_Flashlight[] hidden = FlashlightGame.instance.daldedorArray;
			// All six spots hold a rig.
			Assert.Equal(6, hidden.Count(h => h.rig));
			EventController.Instance.OnRoundComplete += done;
			darkness.HostPress(Under(hidden[0]));
			Assert.False(Flashlight.guided);
			foreach (Daldedor_Flashlight creature in hidden)
			{
				float before = FlashlightGame.progress;
				Hold(creature, 1.8f);
				Assert.True(creature.found);
				Assert.Equal(1f, TrayFade(creature));
				Assert.True(FlashlightGame.progress > before);
			}
			darkness.HostRelease(Under(hidden[5]));
			// These 4.5 s let the last reveal and the round's end play out before the handler is
			// removed.
			Frames(4.5f);
			EventController.Instance.OnRoundComplete -= done;
		});
		Assert.DoesNotContain("Exception", log);
		Assert.Equal(1f, FlashlightGame.progress);
		Assert.True(complete);
		Assert.False(Flashlight.guided);
		Assert.True(FlashlightGame.instance.bigBursts[0].activeSelf);
	}

	[Fact]
	public void ARevealNeedsAFullSecondOverTheCreature()
	{
		Build();
		Daldedor_Flashlight creature = FlashlightGame.instance.daldedorArray[2];
		darkness.HostPress(Under(creature));
		Frames(0.6f);
		// Moving 250 screen pixels (500 world units) up for 0.2 s breaks the hold, so the 0.6 s
		// before it do not count. Another 0.6 s is then short of a second, and 0.5 s more crosses
		// it.
		Input.mousePosition = Under(creature) + new Vector2(0, 250);
		Frames(0.2f);
		Hold(creature, 0.6f);
		Assert.False(creature.found);
		Hold(creature, 0.5f);
		Assert.True(creature.found);
	}

	[Fact]
	public void FindsAreNumberedInOrderAndLightTheirOwnTraySlots()
	{
		Build();
		// Six slots, 280 apart from -700: -700, -420, -140, 140, 420, 700.
		Assert.Equal(Enumerable.Range(0, 6).Select(i => -700f + 280 * i), tray.transform.Cast<Transform>().Select(t => t.localPosition.x));
		Daldedor_Flashlight[] bySlot = FlashlightGame.instance.daldedorArray.OrderBy(h => h.traySprite.transform.GetSiblingIndex()).ToArray();
		darkness.HostPress(Under(bySlot[5]));
		Hold(bySlot[5], 1.5f);
		Hold(bySlot[0], 2);
		// The creature in slot 5 is found first and gets index 1, and slot 0 gets 2; unfound ones
		// keep 0 and their slots stay dark.
		Assert.Equal(new[] { 2, 0, 0, 0, 0, 1 }, bySlot.Select(h => h.foundIndex));
		Assert.Equal(new[] { 1f, 0, 0, 0, 0, 1 }, bySlot.Select(TrayFade));
	}
}
