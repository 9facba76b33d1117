/*
 * Checks FateAnimator on a rig built by TestRigs with Body and Arm layers and Idle and Wave
 * sequences. The tests cover playing and seeking, layer visibility and placeholders, tinting,
 * looping and reversing, tweening, triggers and waiting for completion. Rebuilt edits the
 * generated JSON text and calls Rebuild, so a test can change one property of the rig. Positions
 * are read as each layer sprite's local x.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class FateAnimatorTests : EngineTest
{
	static FateAnimator Make()
	{
		return TestRigs.Animator("Fate", new[] { "Body", "Arm" }, new[] { "Idle", "Wave" });
	}

	static float X(FateAnimator animator, string layer)
	{
		return animator.GetLayerSprite(layer).transform.localPosition.x;
	}

	[Fact]
	public void RebuiltAnimatorPlaysSequencesAndDrivesItsLayers()
	{
		FateAnimator animator = Make();
		// Layer children are named by index and layer name, in order.
		Assert.Equal(new[] { "0-Body", "1-Arm" }, new[] { animator.transform.GetChild(0).name, animator.transform.GetChild(1).name });
		animator.SetSequencePercent("Wave", 0.25f);
		// At a quarter of the way through Wave the arm is at x 25.
		Assert.Equal(25f, X(animator, "Arm"), 3);
		animator.Play("Idle", 0.5f);
		Frames(0.1f);
		Assert.True(animator.IsPlayingSequence("Idle"));
		// Play started at 0.5, so after 0.1 s of frames the sequence time is 0.6.
		Assert.Equal(0.6f, animator.currentSequenceTime, 3);

		animator.SetLayerVisibility("Arm", false);
		Assert.False(animator.GetLayerSprite("Arm").gameObject.activeSelf);
		// With the arm hidden and a placeholder set, seeking still moves it: x 10 at 0.1.
		animator.SetLayerPlaceholder("Arm", true);
		animator.SetSequencePercent(0.1f);
		Assert.Equal(10f, X(animator, "Arm"), 3);

		// Tint applies as soon as these properties are set, with no frame run.
		animator.tint = true;
		animator.tintColor = Color.red;
		animator.tintPercent = 0.5f;
		Assert.Equal(new Color(1f, 0.75f, 0.75f, 1f), animator.GetLayerSprite("Body").color);
		// Turning tint off for Body alone brings back plain white while the animator's tint stays
		// on.
		animator.SetLayerShouldTint("Body", false);
		Assert.Equal(Color.white, animator.GetLayerSprite("Body").color);

		bool waited = false;
		// The wait starts before Play. Wave runs about a second, so it is still waiting at 0.9 s
		// and done by 1.1 s.
		animator.StartCoroutine(Wait(animator.WaitForFateAnimationComplete(), () => waited = true));
		animator.Play("Wave");
		Frames(0.9f);
		Assert.False(waited);
		Frames(0.2f);
		Assert.True(waited);
	}

	/// <summary>
	/// Yields the engine's wait object, then runs the callback once it ends.
	/// </summary>
	static IEnumerator Wait(CustomYieldInstruction wait, System.Action done)
	{
		yield return wait;
		done();
	}

	// The same animator rebuilt from its JSON as changed by edit.
	static FateAnimator Rebuilt(System.Func<string, string> edit)
	{
		FateAnimator animator = Make();
		// The edited text goes into a new TextAsset before Rebuild reads it.
		animator.jsonText = new TextAsset(edit(animator.jsonText.text));
		animator.Rebuild();
		return animator;
	}

	[Fact]
	public void AKeyframeMarkedInvisibleIsNotDrawn()
	{
		// Every keyframe is marked invisible; one frame is run so the renderer's state is updated.
		FateAnimator animator = Rebuilt(json => json.Replace("\"visible\":true", "\"visible\":false"));
		Frames(0.1f);
		Assert.False(animator.GetLayerSprite("Body").GetComponent<Renderer>().enabled);
	}

	[Fact]
	public void BoundsSkipALayerWithoutFrames()
	{
		// Adds a first layer with an empty frames array; the bounds must still contain Body's
		// position.
		FateAnimator animator = Rebuilt(json => json.Replace("\"layers\":[", "\"layers\":[{\"name\":\"Empty\",\"frames\":[]},"));
		Assert.True(animator.GetCurrentBounds().Contains(animator.GetLayerSprite("Body").transform.position));
	}

	[Fact]
	public void AnOverrideSpriteShowsAtOnceAndClearingItShowsTheFrameAgain()
	{
		FateSprite sprite = Make().GetLayerSprite("Body");
		// Setting the override changes CurrentSprite at once, and null returns it to the
		// keyframe's part-0001.
		sprite.overrideSpriteName = "part-0004";
		Assert.Equal("part-0004", sprite.CurrentSprite.name);
		sprite.overrideSpriteName = null;
		Assert.Equal("part-0001", sprite.CurrentSprite.name);
	}

	[Fact]
	public void LoopWrapsPastTheEnd()
	{
		FateAnimator animator = Make();
		animator.Play("Idle", FateLoopType.Loop);
		Frames(1.1f);
		Assert.True(animator.IsPlaying());
		// After 1.1 s of a loop the time has wrapped to about 0.1.
		Assert.InRange(animator.currentSequenceTime, 0.05f, 0.15f);
	}

	[Fact]
	public void OnceStopsOnItsLastFrameAndCompletesOnce()
	{
		FateAnimator animator = Make();
		int completed = 0;
		animator.AnimationCompleted += (a, s) => completed++;
		// Played once for 1.5 s: completion is raised a single time, and playback stops at time 1
		// with Body at its last keyframe x of 80.
		animator.Play("Wave");
		Frames(1.5f);
		Assert.Equal(1, completed);
		Assert.False(animator.IsPlaying());
		Assert.Equal(1f, animator.currentSequenceTime);
		Assert.Equal(80f, X(animator, "Body"), 3);
	}

	[Fact]
	public void BackwardLoopComesRoundToTheEndAndGoesOn()
	{
		FateAnimator animator = Make();
		int completed = 0;
		animator.AnimationCompleted += (a, s) => completed++;
		// Starts Idle at time 1 running backward in a loop. After 0.5 s the time is 0.5, and after
		// 1.1 s it has wrapped to near the end, with no completion raised.
		animator.SetSequence("Idle", 1f, false, true, FateLoopType.Loop);
		Frames(0.5f);
		Assert.Equal(0.5f, animator.currentSequenceTime, 2);
		Frames(0.6f);
		Assert.InRange(animator.currentSequenceTime, 0.85f, 1f);
		Assert.True(animator.IsPlaying());
		Assert.Equal(0, completed);
	}

	[Theory]
	[InlineData(0.25f, 25f)]
	[InlineData(0.9f, 80f)]
	public void TweenMovesBetweenKeyframesThenHolds(float percent, float x)
	{
		FateAnimator animator = Make();
		// Between keyframes x is interpolated, 25 at a quarter; past the last keyframe it holds at
		// 80.
		animator.SetSequencePercent("Idle", percent);
		Assert.Equal(x, X(animator, "Body"), 3);
	}

	[Fact]
	public void TriggerIsRaisedWhenItsFrameIsPassed()
	{
		FateAnimator animator = Make();
		List<string> triggers = new List<string>();
		animator.AnimationEventTriggered += (a, s, t) => triggers.Add(s.name + ":" + t.name);
		// Started at 0.01, the step trigger has not been passed by 0.41 s but has by 0.61 s, and
		// it fires once.
		animator.Play("Wave", 0.01f);
		Frames(0.4f);
		Assert.Empty(triggers);
		Frames(0.2f);
		Assert.Equal(new[] { "Wave:step" }, triggers);
	}
}
