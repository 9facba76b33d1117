/*
 * Builds the playground screen by hand around a started game and drives it with simulated presses,
 * drags and frames. Scene is the setup every test calls: it registers creatures, starts the game
 * and loads the playground scene. It then assembles the content, a toy of the requested type with
 * its spots, and a tray of thumbs, and activates the root last so the screen's components start
 * with everything in place. Drag and Tap turn world points into screen points through the main
 * camera. The progress field keeps the last round progress the event controller reports.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class PlaygroundTests : EngineTest
{
	/// <summary>
	/// Sequence names given to every toy's animator, whatever the toy type.
	/// </summary>
	static readonly string[] sequences = { "Scrub", "Idle", "Bounce", "ReturnToIdle", "Walk1", "Walk2", "Walk3", "Walk4", "Climb", "Slide" };
	UIManager_Playground playground;
	Transform content;
	Transform thumbs;
	/// <summary>
	/// Last value reported through OnRoundProgress; it keeps its default of 0 if no event fires.
	/// </summary>
	float progress;

	/// <summary>
	/// Walks the slash-separated path below root, taking each step's child through GetNewChild, and
	/// returns the last one; for example, At(root, "Content/Toy") yields Toy under Content.
	/// </summary>
	static GameObject At(GameObject root, string path)
	{
		foreach (string name in path.Split('/'))
			root = root.transform.GetNewChild(name);
		return root;
	}

	static Vector2 ScreenAt(Vector3 world)
	{
		return Camera.main.WorldToScreenPoint(world);
	}

	// The game started in the playground and the screen as its scene holds it: the content with a toy of
	// the given kind at the centre, waterfalls, the tray of thumbs (at the bottom, three progress icons),
	// the hand and the intro cover.
	PlaygroundToy Scene(Type toyType, bool intro = false)
	{
		Camera cam = new GameObject("Cam").AddComponent<Camera>();
		cam.tag = "MainCamera";
		// A half-height of 768 makes the view 1536 world units tall, so the tray placed at y -600
		// sits inside it.
		cam.orthographicSize = 768;
		cam.transform.position = new Vector3(0, 0, -10);
		// Keeps the camera across the scene load below.
		UnityEngine.Object.DontDestroyOnLoad(cam.gameObject);
		foreach (DaldedorID id in new[] { DaldedorID.Pikachu, DaldedorID.Snorlax })
			TestRigs.RegisterDaldedor(id);
		// Start is private and static, so it is invoked through reflection; it runs before
		// LoaderManager.Instance is used on the next line.
		typeof(GameStart).GetMethod("Start", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
		LoaderManager.Instance.LoadScene(LoadableScene.Game_Playground);
		Frames(0.1f);
		// Only the progress fraction is kept; the second event argument is ignored.
		EventController.Instance.OnRoundProgress += (p, point) => progress = p;

		GameObject root = new GameObject("Playground");
		// The root stays inactive while it is assembled, so its components do not wake before
		// their fields and children are set.
		root.SetActive(false);
		playground = root.AddComponent<UIManager_Playground>();
		playground.hasIntro = intro;
		playground.hand = new GameObject("Hand").transform;
		playground.introCover = new GameObject("IntroCover");
		content = At(root, "Content").transform;
		content.gameObject.AddComponent<tk2dUIItem>();
		At(root, "Content/Waterfalls");

		GameObject toy = At(root, "Content/Toy");
		toy.AddComponent<tk2dUIItem>();
		// The seesaw gets two creature placeholder layers and two spots; every other toy gets one
		// of each.
		bool seesaw = toyType == typeof(PlaygroundToy_TeeterTotter);
		string[] layers = seesaw ? new[] { "daldedorPlaceholder1", "daldedorPlaceholder2", "Shadow" } : new[] { "daldedorPlaceholder", "Shadow" };
		TestRigs.Animator("Fate", layers, sequences).transform.SetParent(toy.transform, false);
		At(toy, "Floaty");
		At(toy, "Particles").AddComponent<ParticleSystem>();
		for (int i = 0; i < (seesaw ? 2 : 1); i++)
			At(toy, "Spot" + i).AddComponent<PlaygroundDaldedorSpot>();
		// Added only after the animator, floaty, particles and spots exist under the toy.
		PlaygroundToy playgroundToy = (PlaygroundToy)toy.AddComponent(toyType);
		// The intro uses the first spot under the toy, inactive ones included.
		playground.introSpot = toy.GetComponentInChildren<PlaygroundDaldedorSpot>(true);

		GameObject tray = At(root, "Tray");
		tray.transform.position = new Vector3(-1024, -600);
		GameObject thumb = new GameObject("Thumb", typeof(tk2dSprite), typeof(tk2dUIItem));
		At(thumb, "Shadow").AddComponent<tk2dSprite>();
		// The same object is registered under a prefab path and handed to the tray as its thumb
		// prefab.
		EngineHost.RegisterPrefab("Tests/Thumb", thumb);
		tray.AddComponent<PlaygroundTray>().prefabThumb = thumb;
		tk2dUIScrollableArea scroll = At(tray, "Scroll").AddComponent<tk2dUIScrollableArea>();
		thumbs = (scroll.contentContainer = At(tray, "Scroll/Content")).transform;
		scroll.backgroundUIItem = At(tray, "Scroll/Background").AddComponent<tk2dUIItem>();
		// With Scroll at the tray's origin, the background's offset of 1024 from the tray at x
		// -1024 puts its 2048-wide collider across x -1024 to 1024.
		scroll.backgroundUIItem.transform.localPosition = new Vector3(1024, 0);
		scroll.backgroundUIItem.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(2048, 300);
		scroll.backgroundUIItem.registerPressFromChildren = true;
		// This visible length sets the scroll limit checked later: with the content scrolled to
		// its end, the offset is 1752 minus twelve thumbs of 315.
		scroll.VisibleAreaLength = 1752;
		for (int i = 1; i <= 3; i++)
			At(tray, "ProgressIcons/Icon" + i);

		root.SetActive(true);
		Frames(0.2f);
		return playgroundToy;
	}

	/// <summary>
	/// Thumbs are looked up by the creature id's enum name under the scroll content.
	/// </summary>
	tk2dUIItem Thumb(DaldedorID id)
	{
		return thumbs.Find(id.ToString()).GetComponent<tk2dUIItem>();
	}

	// Presses the item, moves the pointer through the world points (half a second each), and lets go.
	static void Drag(tk2dUIItem item, params Vector2[] to)
	{
		// The press starts at the item itself. Each listed point is held for half a second, so the
		// drag moves frame by frame.
		item.HostPress(ScreenAt(item.transform.position));
		foreach (Vector2 p in to)
		{
			Input.mousePosition = ScreenAt(p);
			Frames(0.5f);
		}
		// The release happens at the last pointer point, followed by half a second for the screen
		// to react.
		item.HostRelease(Input.mousePosition);
		Frames(0.5f);
	}

	/// <summary>
	/// Press and release come at the same point with no frames between them.
	/// </summary>
	static void Tap(tk2dUIItem item)
	{
		item.HostPress(ScreenAt(item.transform.position));
		item.HostRelease(ScreenAt(item.transform.position));
	}

	static DaldedorData Data(DaldedorID id)
	{
		return DaldedorData.DataForDaldedor(id);
	}

	[Fact]
	public void TheTrayShowsTheUnlockedCreatures()
	{
		Scene(typeof(PlaygroundToy_Stand));
		// Only active thumbs count. They must match the sorted unlocked creatures in order, and
		// the first entry is pinned as well.
		string[] shown = thumbs.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name).ToArray();
		Assert.Equal(DaldedorData.GetSortedDaldedor().Where(d => d.unlocked).Select(d => d.id.ToString()), shown);
		Assert.Equal("Pikachu", shown[0]);
	}

	[Fact]
	public void DraggingAThumbUpOntoASpotPlacesItThereAndDraggingItOffTakesItBack()
	{
		PlaygroundDaldedorSpot spot = Scene(typeof(PlaygroundToy_Stand)).spots[0];
		tk2dUIItem pikachu = Thumb(DaldedorID.Pikachu);
		// Moving straight up first, then to the spot, makes this drag a placement; the sideways
		// start in the next test scrolls instead.
		Drag(pikachu, pikachu.transform.position + Vector3.up * 100, spot.transform.position);
		Assert.True(spot.occupied);
		Assert.Equal("Pikachu", spot.daldedorRig.name);
		Assert.False(pikachu.gameObject.activeSelf);
		// One placement is one third of the round, and the first of three progress icons lights.
		Assert.Equal(1f / 3, progress);
		Assert.True(playground.transform.Find("Tray/ProgressIcons/Icon1").gameObject.activeSelf);

		// Dragging the spot's creature down to the tray at y -600 empties the spot, brings its
		// thumb back near that height, and clears the first icon.
		Drag(spot.button, spot.transform.position + Vector3.down * 100, new Vector2(0, -600));
		Frames(0.5f);
		Assert.False(spot.occupied);
		Assert.True(pikachu.gameObject.activeSelf);
		Assert.InRange(pikachu.transform.position.y, -620, -580);
		Assert.False(playground.transform.Find("Tray/ProgressIcons/Icon1").gameObject.activeSelf);
	}

	[Fact]
	public void AThumbDraggedSidewaysFirstScrollsAndIsNotPlaced()
	{
		PlaygroundDaldedorSpot spot = Scene(typeof(PlaygroundToy_Stand)).spots[0];
		tk2dUIItem pikachu = Thumb(DaldedorID.Pikachu);
		Vector3 home = pikachu.transform.position;
		// The drag goes 400 units sideways before heading to the spot, so the thumb ends where it
		// started and progress stays 0.
		Drag(pikachu, home + Vector3.right * 400, spot.transform.position);
		Assert.False(spot.occupied);
		Assert.Equal(0f, progress);
		Assert.Equal(home, pikachu.transform.position);
	}

	// Twelve creatures unlocked: the last thumb lies past the tray's right end until the tray is dragged along, which
	// goes no further than the content's end, nor back past its start.
	[Fact]
	public void ADragAlongTheTrayScrollsItWithinItsContentAndTheLastThumbReachesAToy()
	{
		DaldedorUnlocks.UnlockDaldedor(DaldedorID.Bulbasaur);
		TestRigs.RegisterDaldedor(DaldedorID.ZygardeCore);
		PlaygroundDaldedorSpot spot = Scene(typeof(PlaygroundToy_Stand)).spots[0];
		Frames(0.5f);
		tk2dUIItem background = thumbs.parent.Find("Background").GetComponent<tk2dUIItem>();
		tk2dUIItem last = Thumb(DaldedorID.ZygardeCore);
		// Before any scrolling, the last thumb lies right of x 1024, the right edge of the tray
		// background.
		Assert.True(last.transform.position.x > 1024);

		Drag(background, new Vector2(-3000, -600));
		// Scrolled fully left, the content offset is 1752 - 12 * 315 = 1752 - 3780 = -2028.
		Assert.Equal(1752 - 12 * 315f, thumbs.localPosition.x);
		Assert.InRange(last.transform.position.x, -1024, 1024);
		Drag(last, last.transform.position + Vector3.up * 100, spot.transform.position);
		Assert.Equal("ZygardeCore", spot.daldedorRig.name);

		Drag(background, new Vector2(3000, -600));
		// Dragging far right stops at offset 0, the content's start.
		Assert.Equal(0f, thumbs.localPosition.x);
	}

	/// <summary>
	/// Each row sets a size window and one creature: the first fits XXSmall to Large, while the
	/// second is refused by XXSmall to Medium and the third by Medium to Large.
	/// </summary>
	[Theory]
	[InlineData(DaldedorSize.XXSmall, DaldedorSize.Large, DaldedorID.Pikachu, true)]
	[InlineData(DaldedorSize.XXSmall, DaldedorSize.Medium, DaldedorID.Snorlax, false)]
	[InlineData(DaldedorSize.Medium, DaldedorSize.Large, DaldedorID.ZygardeCore, false)]
	public void ASpotTakesOnlyCreaturesOfItsSizes(DaldedorSize min, DaldedorSize max, DaldedorID id, bool allowed)
	{
		PlaygroundDaldedorSpot spot = new GameObject("Spot").AddComponent<PlaygroundDaldedorSpot>();
		spot.minSize = min;
		spot.maxSize = max;
		Assert.Equal(allowed, spot.WillAllowDaldedor(Data(id)));
	}

	[Fact]
	public void ASpotLinkedToAnOccupiedOneTakesNoCreature()
	{
		PlaygroundDaldedorSpot spot = Scene(typeof(PlaygroundToy_Stand)).spots[0];
		PlaygroundDaldedorSpot linked = new GameObject("Linked").AddComponent<PlaygroundDaldedorSpot>();
		// The linked spot points at the spot under test; once that spot holds a creature, both
		// refuse another.
		linked.linkedSpot = spot;
		spot.AddDaldedor(Data(DaldedorID.Pikachu));
		Assert.False(spot.WillAllowDaldedor(Data(DaldedorID.Snorlax)));
		Assert.False(linked.WillAllowDaldedor(Data(DaldedorID.Snorlax)));
	}

	[Fact]
	public void ASpotStartingRightAlwaysFacesItsCreatureRight()
	{
		PlaygroundDaldedorSpot spot = Scene(typeof(PlaygroundToy_Stand)).spots[0];
		spot.startDirection = DaldedorDirection.Right;
		// Repeated eight times, so a facing that varied between placements would show.
		for (int i = 0; i < 8; i++)
		{
			spot.AddDaldedor(Data(DaldedorID.Pikachu));
			Assert.Equal(DaldedorDirection.Right, spot.daldedorRig.facingDirection);
			spot.RemoveDaldedor(false);
		}
	}

	[Theory]
	[InlineData(typeof(PlaygroundToy_Spring))]
	[InlineData(typeof(PlaygroundToy_Swing))]
	[InlineData(typeof(PlaygroundToy_Stand))]
	[InlineData(typeof(PlaygroundToy_Trampoline))]
	[InlineData(typeof(PlaygroundToy_Floaty))]
	[InlineData(typeof(PlaygroundToy_MerryGoRound))]
	[InlineData(typeof(PlaygroundToy_Sandbox))]
	[InlineData(typeof(PlaygroundToy_Slide))]
	public void ATapOnAToyPlaysItsAction(Type toyType)
	{
		PlaygroundToy toy = Scene(toyType);
		FateAnimator fate = toy.transform.Find("Fate").GetComponent<FateAnimator>();
		// A creature is placed and 1.5 seconds pass before the tap; each toy type is then checked
		// for its own reaction 0.15 seconds after it.
		toy.spots[0].AddDaldedor(Data(DaldedorID.Pikachu));
		Frames(1.5f);
		Transform floaty = toy.transform.Find("Floaty");
		Tap(toy.GetComponent<tk2dUIItem>());
		Frames(0.15f);
		switch (toyType.Name)
		{
			case "PlaygroundToy_Spring":
			case "PlaygroundToy_Swing":
				// The kick swings the scrub far from the idle band around the middle.
				Assert.InRange(fate.currentSequenceTime, 0, 0.3f);
				break;
			case "PlaygroundToy_Stand":
				Assert.StartsWith("Celebration", toy.spots[0].daldedorRig.animator.currentSequence.name);
				break;
			case "PlaygroundToy_Trampoline":
				Assert.True(fate.IsPlayingSequence("Bounce"));
				break;
			case "PlaygroundToy_Floaty":
				Assert.True(toy.transform.Find("Particles").GetComponent<ParticleSystem>().isPlaying);
				// The kick dips far below the idle bob of at most 10.
				Assert.True(floaty.localPosition.y < -30);
				break;
			case "PlaygroundToy_MerryGoRound":
				// The merry-go-round spins faster: its animator's time scale lies between 3 and 4.
				Assert.InRange(fate.timeScale, 3, 4);
				break;
			case "PlaygroundToy_Sandbox":
				// Placing the creature walked to Walk2; the tap walks on.
				Assert.True(fate.IsPlayingSequence("Walk3"));
				break;
			case "PlaygroundToy_Slide":
				// Placing the creature slid it down; the tap climbs back.
				Assert.True(fate.IsPlayingSequence("Climb"));
				break;
		}
	}

	[Theory]
	[InlineData(DaldedorID.Snorlax, DaldedorID.Pikachu, 0f)]
	[InlineData(DaldedorID.Pikachu, DaldedorID.Snorlax, 1f)]
	public void TheSeesawStaysDownOnTheHeavierSide(DaldedorID left, DaldedorID right, float boardTime)
	{
		PlaygroundToy seesaw = Scene(typeof(PlaygroundToy_TeeterTotter));
		FateAnimator fate = seesaw.transform.Find("Fate").GetComponent<FateAnimator>();
		seesaw.spots[0].AddDaldedor(Data(left));
		seesaw.spots[1].AddDaldedor(Data(right));
		Frames(1.5f);
		// With the heavier rider on the left spot, the board rests at sequence time 0; with it on
		// the right, at 1.
		Assert.Equal(boardTime, fate.currentSequenceTime);
		// The lighter side only hops: the board never gets near the other end.
		Tap(seesaw.GetComponent<tk2dUIItem>());
		// Checked right after the tap and then every 0.1 seconds for 1.5 seconds, the board stays
		// within 0.8 of its rest time.
		for (int i = 0; i < 15; i++, Frames(0.1f))
			Assert.InRange(Mathf.Abs(fate.currentSequenceTime - boardTime), 0, 0.8f);
	}

	[Fact]
	public void WhenTheHeavierRiderLeavesDuringTheOthersHopTheSeesawCarriesItDown()
	{
		PlaygroundToy seesaw = Scene(typeof(PlaygroundToy_TeeterTotter));
		Transform left = seesaw.spots[0].transform;
		// The left spot's offset from the toy, recorded while the left side is down.
		Vector3 leftDown = left.position - seesaw.transform.position;
		// Both thumbs are dragged to the left spot; the test then treats spot 1 as holding the
		// second creature.
		foreach (DaldedorID id in new[] { DaldedorID.Pikachu, DaldedorID.Snorlax })
			Drag(Thumb(id), Thumb(id).transform.position + Vector3.up * 100, left.position);
		Tap(seesaw.GetComponent<tk2dUIItem>());
		Frames(0.1f);
		// Snorlax is dragged off while Pikachu hops; the board drops Pikachu's side.
		PlaygroundDaldedorSpot right = seesaw.spots[1];
		Drag(right.button, right.transform.position + Vector3.down * 100, new Vector2(0, -600));
		// Within one unit of the recorded offset means the left side is back down.
		Assert.True(Vector3.Distance(leftDown, left.position - seesaw.transform.position) < 1);
	}

	[Fact]
	public void DraggingThePlaygroundScrollsItRoundWithoutEnd()
	{
		Scene(typeof(PlaygroundToy_Stand));
		Transform far = At(content.gameObject, "FarToy").transform;
		// FarToy is added under the content after setup, so it moves with the playground's scroll.
		far.localPosition = new Vector3(3000, 0);
		Drag(content.GetComponent<tk2dUIItem>(), new Vector2(500, 0), new Vector2(1000, 0));
		// Moved 1000 right, the toy 3000 right comes round from the left: 4000 - 6948.
		Assert.InRange(far.position.x, -2948, -2900);
	}

	[Fact]
	public void TheIntroShowsAPlacementThenHandsOver()
	{
		PlaygroundToy toy = Scene(typeof(PlaygroundToy_Stand), intro: true);
		Assert.True(playground.introCover.activeSelf);
		// The host finishing its lines starts the intro demonstration.
		EventController.Instance.IntroHostDone();
		// After 2.2 seconds, a creature sits on the intro spot and the hand is shown.
		Frames(2.2f);
		Assert.True(toy.spots[0].occupied);
		Assert.True(playground.hand.gameObject.activeSelf);
		// Fifteen more seconds end the intro: the cover is hidden, the spot is emptied, and the
		// seen flag is stored in PlayerPrefs.
		Frames(15f);
		Assert.False(playground.introCover.activeSelf);
		Assert.False(toy.spots[0].occupied);
		// The thumb comes back second in the tray.
		Assert.Equal(443, Thumb(DaldedorID.Pikachu).transform.localPosition.x, 0);
		Assert.Equal(1, PlayerPrefs.GetInt("Playground-SeenIntro"));
	}

	[Fact]
	public void IdleLinesPlayEveryEightSecondsOfQuiet()
	{
		Scene(typeof(PlaygroundToy_Stand));
		// The idle line has not played 7.5 seconds after setup, but has one second later.
		Frames(7.5f);
		Assert.NotEqual("playground_08", BraviRix.instance.CurrentVOID);
		Frames(1f);
		Assert.Equal("playground_08", BraviRix.instance.CurrentVOID);
	}
}
