/*
 * Holds the scene builders that the feeding and grooming tests share, and the feeding tests
 * themselves. GameScene makes the camera, the persistent audio manager, registered prefabs and
 * creature rigs, and maps world points to the screen for its drag. FeedingTests builds a feeding
 * scene on top of these. It records round progress, completed rounds and spoken lines through
 * event handlers that Dispose removes again, and drags berries into mouths. Other tests cover a
 * grab item on its own, the berry picker's draw, and a berry dropped onto the ground.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// What the feeding and grooming scenes share: the camera, prefabs, creature rigs and a drag.
/// </summary>
static class GameScene
{
	// A camera showing the game's 2048 x 1536 world on the 1024 x 768 screen.
	public static void Camera()
	{
		GameObject cam = new GameObject("Cam");
		cam.tag = "MainCamera";
		// An orthographic size of 768 makes the view 1536 units tall, and 2048 wide at 4:3. That
		// is twice the 1024 x 768 screen on each axis, which Screen relies on.
		cam.AddComponent<Camera>().orthographicSize = 768;
		cam.AddComponent<tk2dCamera>();
	}

	// The persistent audio manager, as the bootstrap makes it.
	public static BraviRix Audio()
	{
		GameObject managers = new GameObject("Managers");
		// The manager is kept across scene loads, as the bootstrap's one is.
		Object.DontDestroyOnLoad(managers);
		return managers.AddComponent<BraviRix>();
	}

	public static Vector2 Screen(Vector3 world)
	{
		// Halves and recentres: world (0, 0) lands on screen (512, 384) and world (100, 100) on
		// (562, 434). This holds only for the camera made above, left at the origin.
		return new Vector2(world.x / 2 + 512, world.y / 2 + 384);
	}

	public static GameObject Make(string name, params Type[] components)
	{
		GameObject go = new GameObject(name);
		foreach (Type type in components)
			go.AddComponent(type);
		return go;
	}

	public static T Prefab<T>(T asset) where T : Component
	{
		// The path comes from the object's name, so each prefab asset in a test needs a name of
		// its own.
		EngineHost.RegisterPrefab("Test/" + asset.name, asset.gameObject);
		return asset;
	}

	// Creature rigs as DaldedorLoader loads them, with the given animation layers.
	public static void Rigs(string[] names, params string[] layers)
	{
		foreach (string name in names)
		{
			GameObject rig = new GameObject(name);
			// The animator child and the shadow are added before DaldedorRig, so both already
			// exist when the rig wakes.
			TestRigs.Animator("Daldedor", layers, TestRigs.DaldedorSequences).transform.SetParent(rig.transform, false);
			Make("Shadow", typeof(tk2dSprite)).transform.SetParent(rig.transform, false);
			rig.AddComponent<DaldedorRig>();
			// The rig object also stays in the scene; registering it makes it the prefab loaded by
			// that creature's name.
			EngineHost.RegisterPrefab("Shared/Prefabs/Daldedor/" + name, rig);
		}
	}

	// Press on the item, move the pointer to a world point, let go there.
	public static void Drag(Component item, Vector3 to)
	{
		// Presses at the item's own screen point, then moves the mouse and runs 0.1 s so the item
		// can follow. The release is at the target point, not at wherever the item ended up.
		item.GetComponent<tk2dUIItem>().HostPress(Screen(item.transform.position));
		Input.mousePosition = Screen(to);
		EngineHost.Run(0.1f);
		item.GetComponent<tk2dUIItem>().HostRelease(Screen(to));
	}

	public static void Near(Vector3 expected, Vector3 actual)
	{
		// Passes when the two points are less than half a world unit apart in any direction.
		Assert.True(Vector3.Distance(expected, actual) < 0.5f, "expected " + expected + ", was " + actual);
	}
}

public class FeedingTests : EngineTest, IDisposable
{
	FeedGameController feeder;
	Berry berryPrefab;
	/// <summary>
	/// These lists and the counter are filled by the handlers below; xUnit makes a new instance per
	/// test, so each test starts with them empty.
	/// </summary>
	readonly List<float> progress = new List<float>();
	readonly List<string> lines = new List<string>();
	int roundsWon;

	void Progress(float amount, Vector3 from)
	{
		progress.Add(amount);
	}

	void RoundWon()
	{
		roundsWon++;
	}

	public void Dispose()
	{
		// Removing the handlers keeps events raised in later tests from reaching this instance's
		// lists.
		EventController.Instance.OnRoundProgress -= Progress;
		EventController.Instance.OnRoundComplete -= RoundWon;
	}

	// The feeding scene: its screen, the controller with its templates, creatures with a head.
	void Scene()
	{
		GameScene.Camera();
		GameScene.Audio().OnVOComplete += lines.Add;
		// The creature names come from the controller's private nested AvailableDaldedorID enum,
		// read by reflection, so a rig is registered for every ID the controller may pick.
		GameScene.Rigs(typeof(FeedGameController).GetNestedType("AvailableDaldedorID", BindingFlags.NonPublic).GetEnumNames(), "Body", "Shadow", "Head");
		EventController.Instance.OnRoundProgress += Progress;
		EventController.Instance.OnRoundComplete += RoundWon;

		feeder = new GameObject("FeedController").AddComponent<FeedGameController>();
		feeder.tkCam = Object.FindObjectOfType<tk2dCamera>();
		// The berry template gets a 60 x 60 collider to be grabbed by and the first sprite of the
		// test collection to be drawn with.
		berryPrefab = GameScene.Make("Berry", typeof(tk2dSprite), typeof(tk2dUIItem), typeof(BoxCollider2D), typeof(Berry)).GetComponent<Berry>();
		berryPrefab.GetComponent<BoxCollider2D>().size = new Vector2(60, 60);
		berryPrefab.GetComponent<tk2dSprite>().SetSprite(TestRigs.Collection(), 0);
		feeder.berryTemplate = GameScene.Prefab(berryPrefab).gameObject;
		Boats boat = GameScene.Make("Boat").AddComponent<Boats>();
		boat.boat = boat.transform;
		feeder.boatBase = GameScene.Prefab(boat).gameObject;
		// The mouth gets a 150 x 150 trigger box and a Rigidbody2D for a dropped berry to touch.
		DaldedorFeederMouth mouth = GameScene.Make("Mouth", typeof(BoxCollider2D), typeof(Rigidbody2D)).AddComponent<DaldedorFeederMouth>();
		mouth.GetComponent<BoxCollider2D>().size = new Vector2(150, 150);
		mouth.GetComponent<BoxCollider2D>().isTrigger = true;
		mouth.feedController = feeder;
		mouth.bubbleTemplate = GameScene.Prefab(TestRigs.Animator("Bubble", new[] { "Frame" }, new[] { "bubble_enter", "bubble_loop", "bubble_exit" })).gameObject;
		GameObject heart = GameScene.Make("Heart");
		GameScene.Make("HeartParticles", typeof(ParticleSystem)).transform.SetParent(heart.transform);
		mouth.heartTemplate = GameScene.Prefab(heart.AddComponent<CelebrationHeart>()).gameObject;
		feeder.mouthTemplate = GameScene.Prefab(mouth).gameObject;
		// Three stool templates; the first test expects three creatures in the scene.
		feeder.stoolsTemplate = new GameObject[3];
		for (int i = 0; i < 3; i++)
			feeder.stoolsTemplate[i] = GameScene.Prefab(GameScene.Make("Stool" + i).transform).gameObject;
		feeder.guideFinger = GameScene.Make("GuideFinger", typeof(tk2dSprite)).AddComponent<GuideFingerFeeding>();
		feeder.guideFinger.timeToMove = 1;
		// The finger starts hidden; the first test waits for the controller to show it after a
		// feed.
		feeder.guideFinger.gameObject.SetActive(false);

		GameScene.Make("UIManager").AddComponent<UIManager_Feeding>().feedCntrlObj = feeder.gameObject;
		// These 1.5 s let the controller spawn creatures, mouths and boats before any test reads
		// them.
		Frames(1.5f);
	}

	// A berry of the kind, dragged from below the stools into the mouth.
	Berry Feed(DaldedorFeederMouth mouth, BerryType.BerryTypes kind)
	{
		// The berry is instantiated fresh rather than taken from a boat, so its kind can be set
		// freely.
		Berry berry = Object.Instantiate(berryPrefab);
		berry.berryType = kind;
		// At y = -400 the berry is clear of every mouth; on screen that is (512, 184).
		berry.transform.position = new Vector3(0, -400, 0);
		// A short wait lets the new berry wake before it is pressed.
		Frames(0.05f);
		GameScene.Drag(berry, mouth.transform.position);
		Frames(0.1f);
		return berry;
	}

	[Fact]
	public void CreaturesThinkOfBerriesTheBoatsBringAndEatTheRightOneDraggedToTheirMouth()
	{
		Scene();
		Assert.Equal(3, feeder.daldedor.Count);
		DaldedorFeederMouth mouth = feeder.daldedorMouths[0];
		DaldedorRig rig = mouth.GetComponentInParent<DaldedorRig>();
		// Each mouth shows a sprite named after its first needed berry, held under the mouth.
		Assert.Equal(mouth.neededBerry[0].ToString(), mouth.berrySprites[0].CurrentSprite.name);
		Assert.True(mouth.berrySprites[0].transform.IsChildOf(mouth.transform));
		Berry carried = feeder.boats[0].GetComponentInChildren<Berry>();
		Assert.Equal(mouth.neededBerry[0], carried.berryType);
		float startX = carried.transform.position.x;

		Frames(1f);
		// Within one second the boat has carried the berry more than 250 units to the right.
		Assert.True(carried.transform.position.x > startX + 250);
		GameScene.Drag(carried, mouth.transform.position);
		Frames(0.1f);
		Assert.Equal("FeedingChewing", rig.animator.currentSequence.name);
		Assert.Empty(mouth.neededBerry);
		Assert.Empty(mouth.berrySprites);
		Frames(1.2f);
		// One fed creature out of three gives progress of exactly one third, reported once.
		Assert.Equal(new[] { 1f / 3 }, progress);
		Assert.NotNull(Object.FindObjectOfType<CelebrationHeart>());

		Frames(0.8f);
		Assert.True(feeder.guideFinger.gameObject.activeSelf);
		Frames(1f);
		Berry dropped = feeder.boats[1].GetComponentInChildren<Berry>();
		// Dropped at the world origin, away from any mouth, the berry is destroyed and progress
		// does not grow. By then the guide finger, shown 0.8 s after the feed, has been destroyed
		// as well.
		GameScene.Drag(dropped, Vector3.zero);
		Frames(1f);
		Assert.True(dropped == null);
		Assert.True(feeder.guideFinger == null);
		Assert.Single(progress);
	}

	[Fact]
	public void TheRightBerryCountsOnceAndAWrongOneNotAtAllThoughEveryFifthGetsALine()
	{
		Scene();
		DaldedorFeederMouth mouth = feeder.daldedorMouths[0];
		// Five wrong berries: the creature shows disgust each time, and the voice line is absent
		// before every one of them, so it comes only with the fifth.
		for (int i = 0; i < 5; i++)
		{
			Assert.DoesNotContain(lines, line => line == "feeding_04" || line == "feeding_05");
			Feed(mouth, feeder.daldedorMouths[1].neededBerry[0]);
			Assert.Equal("FeedingDisgust", mouth.GetComponentInParent<DaldedorRig>().animator.currentSequence.name);
		}
		Assert.Single(lines, line => line == "feeding_04" || line == "feeding_05");
		Assert.Empty(progress);

		BerryType.BerryTypes wanted = mouth.neededBerry[0];
		Feed(mouth, wanted);
		// The 3 s wait lets the first right berry be eaten. A second berry of the same kind then
		// adds nothing, because the creature's needed list is already empty.
		Frames(3f);
		Feed(mouth, wanted);
		Frames(1f);
		Assert.Equal(new[] { 1f / 3 }, progress);
	}

	[Fact]
	public void AllMouthsFullWinsTheRoundAndEveryThirdRoundAsksForMoreBerries()
	{
		Scene();
		// Over three rounds every mouth needs one berry per round; once the third round is won,
		// each needs two.
		for (int round = 1; round <= 3; round++)
		{
			Assert.All(feeder.daldedorMouths, m => Assert.Single(m.neededBerry));
			foreach (DaldedorFeederMouth mouth in feeder.daldedorMouths)
				Feed(mouth, mouth.neededBerry[0]);
			Frames(1.2f);
			Assert.Equal(1f, progress[progress.Count - 1]);
			// The test plays the egg's part by reporting the fill animation done, which lets the
			// round complete.
			EventController.Instance.RoundProgressAnimationComplete(1f);
			Frames(4f);
			Assert.Equal(round, roundsWon);
		}
		Assert.All(feeder.daldedorMouths, m => Assert.Equal(2, m.neededBerry.Count));
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void AGrabbedItemFollowsThePointerAndGoesHomeOnlyWhenReturnable(bool returnable)
	{
		GameScene.Camera();
		GrabItem item = GameScene.Make("Tool", typeof(tk2dUIItem)).AddComponent<GrabItem>();
		item.transform.position = new Vector3(100, 0, 5);
		item.isReturnable = returnable;
		// Pressing 20 units left of the item's centre keeps that offset while dragging. The
		// pointer at (400, 200) therefore puts the item at (420, 200), with its z of 5 unchanged.
		item.GetComponent<tk2dUIItem>().HostPress(GameScene.Screen(new Vector3(80, 0, 0)));
		Input.mousePosition = GameScene.Screen(new Vector3(400, 200, 0));
		Frames(0.1f);
		GameScene.Near(new Vector3(420, 200, 5), item.transform.position);
		item.GetComponent<tk2dUIItem>().HostRelease(Input.mousePosition);
		Frames(2f);
		Assert.False(item.grabbed);
		// A returnable item goes back to (100, 0, 5); any other stays where it was let go.
		GameScene.Near(returnable ? new Vector3(100, 0, 5) : new Vector3(420, 200, 5), item.transform.position);
	}

	[Fact]
	public void BerryPicksDrawThePoolWithoutRepeatsAndTakeARequestedKindWhileItIsThere()
	{
		BerryType picker = BerryType.Instance;
		// Refilling the pool first makes the draws below start from every kind.
		picker.ResetBerryList();
		HashSet<BerryType.BerryTypes> drawn = new HashSet<BerryType.BerryTypes>();
		// While Razz is in the pool, a request for it returns Razz. The next six draws are all
		// different and none is Razz, and the eighth draw, with those seven gone, gives Razz
		// again.
		Assert.Equal(BerryType.BerryTypes.Razz, picker.GenerateRandomBerryType(true, "Razz"));
		for (int i = 0; i < 6; i++)
			drawn.Add(picker.GenerateRandomBerryType(true, "Razz"));
		Assert.Equal(6, drawn.Count);
		Assert.DoesNotContain(BerryType.BerryTypes.Razz, drawn);
		Assert.Equal(BerryType.BerryTypes.Razz, picker.GenerateRandomBerryType(true, "Razz"));
	}

	// With no ground box to walk to, the search for one ends and the berry splats 250 below where it was let go.
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void ADroppedBerryFallsOntoTheGroundSplatsAndRegrowsAtItsStart(bool groundGiven)
	{
		GameScene.Camera();
		ParticleSystem splat = GameScene.Make("BerryParticle").AddComponent<ParticleSystem>();
		ParticleSystem.MainModule main = splat.main;
		main.duration = 1;
		main.loop = false;
		// The splat prefab lasts one second without looping and is registered at the path the drop
		// loads it from.
		EngineHost.RegisterPrefab("Game_Stories/BerryParticle", splat.gameObject);
		BoxCollider2D ground = GameScene.Make("Ground").AddComponent<BoxCollider2D>();
		ground.transform.position = new Vector3(0, -300, 0);
		ground.size = new Vector2(800, 100);
		GameObject go = GameScene.Make("Berry", typeof(tk2dSprite), typeof(tk2dUIItem), typeof(ParticleSystem));
		go.transform.position = new Vector3(0, 300, -1);
		PlayFX fx = go.AddComponent<PlayFX>();
		fx.particle = go.GetComponent<ParticleSystem>();
		BerryDrop berry = go.AddComponent<BerryDrop>();
		// An empty array is the case with no ground box to search.
		berry.col = groundGiven ? new BoxCollider2D[] { ground } : new BoxCollider2D[0];
		berry.scaleDownRatio = 0.5f;
		Frames(0.1f);

		// The drag runs on another thread with a 10 s limit, so a release that never returns fails
		// the test instead of hanging it.
		Assert.True(Task.Run(() => GameScene.Drag(berry, new Vector3(100, 100, 0))).Wait(10000), "the release never came back");
		// The berry's own emission is off after the drop and on again once it has regrown.
		Assert.False(fx.particle.emission.enabled);
		Frames(1.2f);
		// The splat is instantiated as the berry's first child.
		Assert.True(go.transform.GetChild(0).GetComponent<ParticleSystem>().isPlaying);
		Assert.InRange(go.transform.position.y, groundGiven ? -300f : -160f, groundGiven ? -200f : -120f);
		Frames(12f);
		GameScene.Near(new Vector3(0, 300, -1), go.transform.position);
		// 12 s covers the whole regrowth: the berry is back at full scale.
		Assert.Equal(Vector3.one, go.transform.localScale);
		Assert.True(fx.particle.emission.enabled);
	}
}
