/*
 * Drives a host rig through its animator with simulated frames. An idle pose loops, a one-shot
 * transition stops on its last frame, and celebration and end-tap fall back to the idle pose. The
 * shadow moves either at once or eased over a duration.
 */
using UnityEngine;
using Xunit;

public class HostRigTests : EngineTest
{
	[Fact]
	public void HostLoopsItsPosePlaysOnceAndReturnsToThePose()
	{
		HostRig host = TestRigs.Host();
		host.Awake();
		host.Idle("Pose1");
		Frames(1.5f);
		Assert.True(host.animator.IsPlayingSequence("Pose1"));
		host.PlaySequence("Pose1IntoPose2");
		Frames(1.5f);
		Assert.False(host.animator.IsPlaying());
		Assert.Equal("Pose1IntoPose2", host.animator.currentSequence.name);

		host.Idle("Pose2", true);
		host.Celebrate();
		Assert.True(host.animator.IsPlayingSequence("Celebration"));
		Frames(1.1f);
		Assert.True(host.animator.IsPlayingSequence("Pose2"));
		host.EndTap();
		Frames(1.1f);
		Assert.True(host.animator.IsPlayingSequence("Pose2"));

		Transform shadow = host.transform.Find("Shadow");
		host.MoveShadow(-350f);
		Assert.Equal(-350f, shadow.localPosition.x);
		// Partway through the half-second move, the shadow lies strictly between its ends, so the
		// move is eased rather than instant.
		host.MoveShadow(0f, true, 0.5f);
		Frames(0.25f);
		Assert.InRange(shadow.localPosition.x, -340f, -10f);
		Frames(0.3f);
		Assert.Equal(0f, shadow.localPosition.x);
	}
}
