using DG.Tweening;
using UnityEngine;

/// <summary>
/// Drives the narrator rig: a looping pose, one-shot sequences, and a celebration or tap that
/// returns to the pose it interrupted. Its shadow moves on its own along x.
/// </summary>
public class HostRig : MonoBehaviour
{
	public FateAnimator animator;

	Transform shadow;
	string pose;

	/// <summary>
	/// Public because NavManager calls it by hand before deactivating the host; it only looks
	/// things up, so running it again changes nothing.
	/// </summary>
	public void Awake()
	{
		if(animator == null)
			animator = GetComponentInChildren<FateAnimator>(true);
		shadow = transform.Find("Shadow");
	}

	void OnEnable()
	{
		animator.AnimationCompleted += HandleAnimationCompleted;
	}

	void OnDisable()
	{
		animator.AnimationCompleted -= HandleAnimationCompleted;
	}

	/// <summary>
	/// Loops the sequence named by the pose; Celebrate and EndTap come back to it.
	/// </summary>
	public void Idle(string pose, bool randomizeStartTime = false)
	{
		this.pose = pose;
		animator.SetSequence(pose);
		float startTime = 0f;
		if(randomizeStartTime)
			startTime = Random.value * animator.currentSequence.duration;
		animator.Play(pose, startTime, FateLoopType.Loop);
	}

	/// <summary>
	/// Plays once and holds the last frame; callers wait for it and pick the next pose.
	/// </summary>
	public void PlaySequence(string sequenceName)
	{
		animator.Play(sequenceName, FateLoopType.Once);
	}

	public void Celebrate()
	{
		animator.Play("Celebration", FateLoopType.Once);
	}

	public void EndTap()
	{
		animator.Play("EndTap", FateLoopType.Once);
	}

	void HandleAnimationCompleted(FateAnimator animator, FateSequenceData sequence)
	{
		if((sequence.name == "Celebration" || sequence.name == "EndTap") && pose != null)
			Idle(pose);
	}

	/// <summary>
	/// Sets the shadow's local x, or tweens it there over duration on the animator's clock. A new
	/// move replaces one under way.
	/// </summary>
	public void MoveShadow(float x, bool animate = false, float duration = 0)
	{
		shadow.DOKill();
		if(animate)
			shadow.DOLocalMoveX(x, duration).SetUpdate(UpdateType.Normal, animator.ignoreGlobalTimeScale);
		else
			shadow.localPosition = new Vector3(x, shadow.localPosition.y, shadow.localPosition.z);
	}
}
