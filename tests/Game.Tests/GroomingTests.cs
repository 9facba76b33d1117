/*
 * Builds the grooming scene in code and drives it by pressing tools and scrubbing the pointer over
 * each stage's target. Scene sets up the rigs, thought bubble, rays, five tools (two of them
 * sprayers), effect prefabs and UI. It then fixes the first stage by writing GroomingGame's
 * private static fields. The test plays the egg by answering each progress event at once, and
 * Dispose removes both handlers. Groom loops until no stage is left or a cap is hit; the tests
 * check stage order, progress in thirds, round completion and how the mud holds to the creature.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class GroomingTests : EngineTest, IDisposable
{
	readonly Dictionary<GroomingToolID, GroomingTool> tools = new Dictionary<GroomingToolID, GroomingTool>();
	readonly List<float> progress = new List<float>();
	readonly List<string> lines = new List<string>();
	ThoughtBubble thought;
	int roundsWon;

	static GameObject Effect(GameObject go, EffectID id)
	{
		go.AddComponent<GroomingEffect>().id = id;
		// The prefab path comes from the object's name, so each effect object needs a name of its
		// own.
		EngineHost.RegisterPrefab("Test/" + go.name, go);
		return go;
	}

	// The egg's part: it shows the progress and reports the fill done.
	void EggFills(float amount, Vector3 from)
	{
		progress.Add(amount);
		// Reporting the fill done inside the same event lets the game move on without waiting for
		// any fill animation.
		EventController.Instance.RoundProgressAnimationComplete(amount);
	}

	void RoundWon()
	{
		roundsWon++;
	}

	public void Dispose()
	{
		EventController.Instance.OnRoundProgress -= EggFills;
		EventController.Instance.OnRoundComplete -= RoundWon;
	}

	// The grooming scene, its first creature needing the given care and jumped in.
	void Scene(GroomingToolID start)
	{
		GameScene.Camera();
		GameScene.Audio().OnVOComplete += lines.Add;
		GameScene.Rigs(Enum.GetNames(typeof(DaldedorID_Grooming)), "Body", "Shadow", "EffectSpot1", "EffectSpot2", "Bruise");
		EventController.Instance.OnRoundProgress += EggFills;
		EventController.Instance.OnRoundComplete += RoundWon;

		GameScene.Make("HeartParticles", typeof(ParticleSystem)).transform.SetParent(GameScene.Make("Heart").transform);
		// Finds the Heart just made, by its name, to add the celebration.
		GameObject.Find("Heart").AddComponent<CelebrationHeart>();
		thought = GameScene.Make("ThoughtBubble").AddComponent<ThoughtBubble>();
		thought.content = GameScene.Make("Content", typeof(tk2dSprite));
		thought.content.GetComponent<tk2dSprite>().SetSprite(TestRigs.Collection(), 0);
		thought.content.transform.SetParent(thought.transform);
		GameObject rays = GameScene.Make("Rays");
		// Rays stays inactive until both ray components are on and the ray prefab is set, so
		// neither wakes without it.
		rays.SetActive(false);
		rays.AddComponent<SpinningRays>().prefabRay = GameScene.Prefab(GameScene.Make("Ray").transform).gameObject;
		rays.AddComponent<GlowingRays>();
		rays.SetActive(true);
		WaterDrop drop = GameScene.Prefab(GameScene.Make("WaterDrop", typeof(tk2dSprite), typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(WaterDrop)).GetComponent<WaterDrop>());
		string[] names = { "Sponge", "Sprayer", "Dryer", "Brush", "BandaidGreen" };
		for (int i = 0; i < names.Length; i++)
		{
			GameObject go = GameScene.Make(names[i]);
			go.SetActive(false);
			// The tools are placed in a column at x = 800, from y = 500 down to -500 in steps of
			// 250.
			go.transform.position = new Vector3(800, 500 - i * 250, 0);
			go.AddComponent<tk2dUIItem>();
			go.AddComponent<GrabItem>();
			go.AddComponent<BoxCollider2D>().size = new Vector2(200, 200);
			go.AddComponent<Rigidbody2D>();
			// Indices 1 and 2, Sprayer and Dryer, get WaterSprayer; the rest get plain
			// GroomingTool.
			GroomingTool tool = (GroomingTool)go.AddComponent(i == 1 || i == 2 ? typeof(WaterSprayer) : typeof(GroomingTool));
			// The ID is the lower-cased name, except for BandaidGreen, which maps to bandaid.
			tool.id = (GroomingToolID)Enum.Parse(typeof(GroomingToolID), i == 4 ? "bandaid" : names[i].ToLower());
			if (tool is WaterSprayer)
			{
				((WaterSprayer)tool).dropPrefab = drop;
				// nothing falls off the screen here (no physics), so used drops never come back to the pool
				((WaterSprayer)tool).dropCount = 400;
			}
			tools[tool.id] = tool;
			go.SetActive(true);
		}
		GameScene.Make("Daldedor").AddComponent<Daldedor_Grooming>().effectList = new List<GroomingEffect>();

		GroomingGame game = GameScene.Make("GroomingGame").AddComponent<GroomingGame>();
		game.mudPrefab = Effect(GameScene.Make("Mud", typeof(tk2dSprite)), EffectID.mud).GetComponent<GroomingEffect>();
		game.lintPrefab = Effect(GameScene.Make("Lint", typeof(tk2dSprite)), EffectID.lint).GetComponent<GroomingEffect>();
		FateAnimator bubble = TestRigs.Animator("Bubble", new[] { "Body" }, new[] { "BubbleIdle", "BubblePop" });
		bubble.gameObject.AddComponent<Bubble>();
		CircleCollider2D bubbleCollider = bubble.gameObject.AddComponent<CircleCollider2D>();
		bubbleCollider.radius = 400;
		bubbleCollider.isTrigger = true;
		game.bubblePrefab = Effect(bubble.gameObject, EffectID.bubble).GetComponent<FateAnimator>();
		FateAnimator drip = TestRigs.Animator("ShowerDrip", new[] { "Body" }, new[] { "ShowerDrip" });
		drip.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(300, 300);
		drip.GetComponent<BoxCollider2D>().isTrigger = true;
		game.showerDripPrefab = Effect(drip.gameObject, EffectID.showerDrip).GetComponent<GroomingEffect>();
		game.splashPrefab = GameScene.Prefab(TestRigs.Animator("Splash", new[] { "Body" }, new[] { "Splash" }));
		GameScene.Make("UIManager").AddComponent<UIManager_Grooming>();
		// the random pick of the first stage draws from this list; creatures are drawn from a fresh list
		typeof(GroomingGame).GetField("stageList", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new List<GroomingToolID> { start });
		typeof(GroomingGame).GetField("roundIdList", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		// These are statics, so they keep their values across test instances and must be reset
		// before each scene.
		GroomingGame.prevStage = GroomingToolID.none;
		Frames(2f);
	}

	// Where the tool of the stage goes: onto the effects, or for the sprayer just right of the bubbles.
	static Vector3 Target()
	{
		if (GroomingGame.stage == GroomingToolID.sprayer)
			return Object.FindObjectOfType<Bubble>().transform.position + new Vector3(90, -30, 0);
		// For other stages the target is any active GroomingEffect; once one is cleared and
		// inactive, the next one found becomes the target.
		return Object.FindObjectOfType<GroomingEffect>().transform.position;
	}

	// Grooms the creature with the right tool for each stage, scrubbing to and fro, until it is clean.
	List<GroomingToolID> Groom(int maxStages = 4, Action eachFrame = null)
	{
		List<GroomingToolID> stages = new List<GroomingToolID>();
		while (GroomingGame.stage != GroomingToolID.none && stages.Count < maxStages)
		{
			GroomingToolID stage = GroomingGame.stage;
			stages.Add(stage);
			tk2dUIItem tool = tools[stage].GetComponent<tk2dUIItem>();
			tool.HostPress(GameScene.Screen(tool.transform.position));
			// Each stage gets at most 300 frames (ten seconds), so a stage that never clears ends
			// the loop instead of hanging it.
			for (int frame = 0; frame < 300 && GroomingGame.stage == stage; frame++)
			{
				// The pointer swaps sides of the target every frame: frame 0 at -40 units, frame 1
				// at +40.
				Input.mousePosition = GameScene.Screen(Target() + new Vector3(frame % 2 * 80 - 40, 0, 0));
				Frames(1f / 30);
				eachFrame?.Invoke();
			}
			tool.HostRelease(Input.mousePosition);
			// Half a second after release lets the next stage begin before the loop reads it.
			Frames(0.5f);
		}
		// blown air would have crossed the screen and turned off there; nothing moves it here
		FieldInfo state = typeof(WaterDrop).GetField("state", BindingFlags.NonPublic | BindingFlags.Instance);
		foreach (WaterDrop drop in Object.FindObjectsOfType<WaterDrop>())
			if ((DropState)state.GetValue(drop) == DropState.air)
				drop.gameObject.SetActive(false);
		return stages;
	}

	[Fact]
	public void CreaturesComeNeedingCareTheRightToolsCleanThemAndAFullEggCompletesTheRound()
	{
		Scene(GroomingToolID.sponge);
		Assert.True(thought.IsVisible());
		Assert.Equal("Sponge", thought.content.GetComponent<tk2dSprite>().CurrentSprite.name);
		tk2dUIItem wrong = tools[GroomingToolID.brush].GetComponent<tk2dUIItem>();
		// Holding the wrong tool for 36 frames (1.2 s) must swell the bubble past a scale of 1.1
		// and play grooming_05.
		wrong.HostPress(GameScene.Screen(wrong.transform.position));
		float biggest = 0;
		for (int frame = 0; frame < 36; frame++)
		{
			Frames(1f / 30);
			biggest = Mathf.Max(biggest, thought.transform.localScale.x);
		}
		wrong.HostRelease(GameScene.Screen(wrong.transform.position));
		Assert.Contains("grooming_05", lines);
		Assert.True(biggest > 1.1f);

		for (int i = 1; i <= 3; i++)
		{
			// The rig is kept in order to check that it is destroyed after the celebration and
			// that a new, sad creature takes its place.
			DaldedorRig rig = GroomingGame.daldedor.rig;
			Groom();
			// Each clean creature adds a third: 1/3, 2/3, then 1, and the round is won once.
			Assert.Equal(i / 3f, progress[progress.Count - 1], 4);
			Assert.Equal("GroomingCelebration", rig.animator.currentSequence.name);
			Frames(4.5f);
			Assert.True(rig == null);
			Assert.Equal("GroomingIdleSad", GroomingGame.daldedor.rig.animator.currentSequence.name);
		}
		Assert.Equal(1, roundsWon);
	}

	[Theory]
	[InlineData(GroomingToolID.sponge, new[] { GroomingToolID.sponge, GroomingToolID.sprayer, GroomingToolID.dryer })]
	[InlineData(GroomingToolID.brush, new[] { GroomingToolID.brush })]
	[InlineData(GroomingToolID.bandaid, new[] { GroomingToolID.bandaid })]
	[InlineData(GroomingToolID.dryer, new[] { GroomingToolID.dryer })]
	public void EachStartingStageRunsItsStagesInOrderForAThirdOfTheEgg(GroomingToolID start, GroomingToolID[] order)
	{
		Scene(start);
		// Only a sponge start chains on to sprayer and dryer; each other start is a single stage.
		Assert.Equal(order, Groom());
		Assert.Equal(GroomingToolID.none, GroomingGame.stage);
		Assert.Equal(1f / 3, progress[progress.Count - 1], 4);
	}

	// The creature's animator runs first (its execution order), so the mud sits on its moving layer in every frame.
	[Fact]
	public void TheMudFollowsItsLayerInTheSameFrame()
	{
		Scene(GroomingToolID.sponge);
		List<GroomingEffect> mud = GroomingGame.daldedor.effectList;
		// The sponge stage puts two mud patches on the creature.
		Assert.Equal(2, mud.Count);
		for (int frame = 0; frame < 10; frame++)
		{
			Vector3 before = mud[0].alignSprite.transform.position;
			Frames(1f / 30);
			// The layer moves every frame, so a match below shows the mud followed it within that
			// same frame.
			Assert.NotEqual(before, mud[0].alignSprite.transform.position);
			foreach (GroomingEffect effect in mud)
				Assert.Equal(effect.alignSprite.transform.position, effect.transform.parent.position);
		}
	}

	[Fact]
	public void AStageAdvancesOnlyOnceAllItsEffectsAreCleared()
	{
		Scene(GroomingToolID.sponge);
		GroomingEffect[] mud = Object.FindObjectsOfType<GroomingEffect>();
		Assert.Equal(2, mud.Length);
		bool partlyWiped = false;
		Groom(1, () =>
		{
			bool muddy = Array.Exists(mud, m => m.gameObject.activeSelf);
			// Marks a frame in which mud still showed while the first patch was not fully wiped,
			// proving the stage held through partial progress.
			partlyWiped |= muddy && mud[0].progress < 1;
			// The stage stays sponge while any mud is active and turns to sprayer once none is.
			Assert.Equal(muddy ? GroomingToolID.sponge : GroomingToolID.sprayer, GroomingGame.stage);
		});
		Assert.True(partlyWiped);
		Assert.Equal(GroomingToolID.sprayer, GroomingGame.stage);
	}
}
