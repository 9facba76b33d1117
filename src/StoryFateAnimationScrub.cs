/*
 * Drives each animator's sequence time, and optionally the object's scale, from how far the
 * inherited index has moved along the path's points. While the button is held it plays the scrub
 * sound once. On release it can hand the path to PlayPath in the last direction moved.
 */
using UnityEngine;

public class StoryFateAnimationScrub : InputSplineController
{
	public FateAnimator[] fateObj;

	public float scrubOffset = 1f;

	public bool isScaleDown;

	public float scaleDownObj;

	public string sfxFileScrub = string.Empty;

	private bool movingForward = true;

	private bool isSFXPlayed;

	private int priorIndexPoint;

	public bool isAutoComplete;

	private bool isBtnPressed;

	public bool isSFXPlayedOnForwardMovement;

	private void Update()
	{
		for (int i = 0; i < this.fateObj.Length; i++)
		{
			float pathProgress = (float)this.currentIndex / this.pathCreator.points.Length;
			// With 10 points and index 5, progress is 0.5, and a scrubOffset of 1 maps this to
			// half the sequence duration.
			this.fateObj[i].currentSequenceTime = this.fateObj[i].currentSequence.duration * (pathProgress * this.scrubOffset);
			if (this.isScaleDown)
			{
				base.transform.localScale = Vector3.one * (1f - pathProgress * this.scaleDownObj);
			}
			if (this.isBtnPressed)
			{
				// An unchanged index keeps the previous direction.
				if (this.priorIndexPoint > this.currentIndex)
				{
					this.movingForward = false;
				}
				else if (this.priorIndexPoint < this.currentIndex)
				{
					this.movingForward = true;
				}
				this.priorIndexPoint = this.currentIndex;
			}
		}
		if (this.isBtnDown)
		{
			this.isBtnPressed = true;
			// isSFXPlayed blocks repeats across drags until a release below 20% progress re-arms
			// it.
			if (this.sfxFileScrub != string.Empty && !this.isSFXPlayed)
			{
				if (this.isSFXPlayedOnForwardMovement && this.movingForward)
				{
					BraviRix.instance.PlaySound(this.sfxFileScrub, this.sfxLocation, 1f, 1f);
					this.isSFXPlayed = true;
				}
				else if (!this.isSFXPlayedOnForwardMovement)
				{
					BraviRix.instance.PlaySound(this.sfxFileScrub, this.sfxLocation, 1f, 1f);
					this.isSFXPlayed = true;
				}
			}
		}
		else if (!this.isBtnDown && this.isBtnPressed)
		{
			this.isBtnPressed = false;
			if (this.isAutoComplete)
			{
				this.PlayPath(false, this.movingForward, false);
			}
			float pathProgress = (float)this.currentIndex / this.pathCreator.points.Length;
			if (pathProgress < 0.2f)
			{
				this.isSFXPlayed = false;
			}
		}
	}
}
