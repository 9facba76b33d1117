/*
 * Animates a spring toy by setting the time of its "Scrub" sequence from a sine wave instead of
 * playing it. Update advances a phase by speed each frame and turns the sine into a fraction of
 * the sequence's duration, centred on the midpoint and widened by amplitude. Idle eases amplitude
 * and speed toward random idle values over three seconds. Action sets them high, then calls Idle
 * so the motion settles back, and plays one of three random sounds.
 */
using UnityEngine;
using DG.Tweening;

public class PlaygroundToy_Spring : PlaygroundToy {

	protected Randomizer springSounds;

	private float scrubPercent = 0.5f;
	private float time;
	private float amplitude = 0.5f;
	private float speed = 2;

	/// <summary>
	/// Each Vector2 holds the min (x) and max (y) passed to Random.Range.
	/// </summary>
	private Vector2 idleAmplitude = new Vector2(0.1f, 0.2f);
	private Vector2 idleSpeed = new Vector2(4,6);

	private Vector2 actionAmplitude = new Vector2(0.8f, 1);
	private Vector2 actionSpeed = new Vector2(8,10);

	private Tweener amplitudeTween;
	private Tweener speedTween;

	protected override void Setup() {

		// The sound list is filled only while springSounds is still null.
		if (springSounds == null) {
			springSounds = new Randomizer();
			springSounds.AddString("horse_playground_2");
			springSounds.AddString("horse_playground_3");
			springSounds.AddString("horse_playground_4");
		}

		base.Setup();
	}

	protected override void ResetToDefault() {
		base.ResetToDefault();
		// Update drives this sequence's time directly, so it is only selected here and starts at
		// time 0.
		fateAnimator.SetSequence("Scrub", 0, true, false, FateLoopType.Once, -1);
		fateAnimator.currentSequenceTime = 0;
		// Each reset gets a random starting phase and random idle values.
		time = Random.Range(0f, 4f);
		amplitude = Random.Range(idleAmplitude.x, idleAmplitude.y);
		speed = Random.Range(idleSpeed.x, idleSpeed.y);
	}

	protected override void Update() {
		base.Update();

		// The phase keeps advancing even when the animation is not updated, so the motion resumes
		// in step.
		time += Time.deltaTime * speed;
		if (!shouldUpdateAnimation) return;

		// The result is 0.5 ± 0.5·amplitude: amplitude 0.5 with sin = 1 gives 0.75. Amplitudes up
		// to 1 keep it within 0 to 1.
		scrubPercent = 0.5f + Mathf.Sin(time) * 0.5f * amplitude;
		fateAnimator.currentSequenceTime = fateAnimator.currentSequence.duration * scrubPercent;
	}

	protected override void Idle() {
		base.Idle();

		float duration = 3;

		// The old tween is killed so that two tweens never write amplitude at once.
		if (amplitudeTween != null) amplitudeTween.Kill();
		amplitudeTween = DOTween.To(() => { return amplitude; }, x => amplitude = x, Random.Range(idleAmplitude.x, idleAmplitude.y), duration).SetEase(Ease.InOutQuad);

		if (speedTween != null) speedTween.Kill();
		speedTween = DOTween.To(() => { return speed; }, x => speed = x, Random.Range(idleSpeed.x, idleSpeed.y), duration).SetEase(Ease.InOutQuad);
	}

	protected override void Action() {
		// With the phase at π the sine starts at 0, so the kick starts from the midpoint.
		time = Mathf.PI;
		amplitude = Random.Range(actionAmplitude.x, actionAmplitude.y);
		speed = Random.Range(actionSpeed.x, actionSpeed.y);
		// Idle then eases the high action values back to idle ones over three seconds.
		Idle();
		ActionSound();
	}

	protected virtual void ActionSound() {
		BraviRix.instance.PlaySound(springSounds.RandomString(), BraviRixSFX.Game_Playground);
	}
}
