/*
 * Teeter-totter that moves the "Scrub" sequence between leftTime (0, left side down) and rightTime
 * (the full duration, right side down). Action tips the board toward the raised side, but only if
 * that side's seat is occupied. If the other rider is heavier, the lighter seat instead hops and
 * the board rocks most of the way over and back without tipping. allowButtonAction blocks presses
 * until the board tween completes. ignoreSpotUpdate pauses the per-frame spot refresh while a seat
 * hops. Adding or removing a rider tips the board at once.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class PlaygroundToy_TeeterTotter : PlaygroundToy {

	private Sequence sequence;
	private Tweener tween;

	private bool allowButtonAction = true;
	private bool isLeftDown;

	private float leftTime;
	private float rightTime;

	/// <summary>
	/// True only from the start of a hop until its callback runs.
	/// </summary>
	private bool ignoreSpotUpdate;

	protected override void Setup() {
		base.Setup();
	}

	void OnDestroy() {
		StopAllCoroutines();
	}

	protected override void ResetToDefault() {
		base.ResetToDefault();

		// The board's position is set only through currentSequenceTime, so the sequence is
		// selected and never played.
		fateAnimator.SetSequence("Scrub", 0, true, false, FateLoopType.Once, -1);
		fateAnimator.currentSequenceTime = 0;

		isLeftDown = true;

		leftTime = 0;
		rightTime = fateAnimator.currentSequence.duration;
	}

	protected override void Update() {
		base.Update();
	}

	protected override void Idle() {
		base.Idle();
		// IdleRoutine loops until OnDestroy stops all coroutines.
		StartCoroutine("IdleRoutine");
	}

	IEnumerator IdleRoutine() {
		while (true) {
			yield return new WaitForSeconds(Random.Range(3.0f, 7.0f));
			// Going through HandleButton means idle presses are dropped while a tween is still
			// running.
			HandleButton();
		}
	}

	protected override void HandleButton () {
		if (allowButtonAction) {
			Action();
		}
	}

	protected override void Action () {
		if (isLeftDown) AttemptRightDown();
		else AttemptLeftDown();
	}

	void AttemptLeftDown () {
		if (isLeftDown) return;
		if (spots[0].occupied == false) return;

		allowButtonAction = false;

		// Snaps to the right-down end first, so the tween always starts from a settled position
		// even if an earlier tween was cut off.
		fateAnimator.currentSequenceTime = rightTime;
		UpdateSpots();

		// HandleDaldedorAdded/Removed call this directly, bypassing allowButtonAction, so a
		// running tween may need to be stopped here.
		if (tween != null) tween.Kill();
		if (sequence != null) sequence.Kill();
		// A killed hop never calls StopIgnoringSpotUpdate.
		ignoreSpotUpdate = false;

		sequence = DOTween.Sequence();

		float time;
		// The heavier rider on the right keeps the board down. Spot 0 is known to be occupied from
		// the check above.
		if (spots[1].occupied && spots[1].daldedorRig.data.weight > spots[0].daldedorRig.data.weight) {
			ignoreSpotUpdate = true;
			Transform t = spots[0].transform;
			// The seat hops 100 units up and back down (0.4 s), while its rotation eases to
			// identity and back at the same time. Spot refresh resumes after the hop, and the
			// board tween is appended after that.
			sequence.Append(t.DOLocalMoveY(100, 0.2f).SetRelative(true).SetLoops(2, LoopType.Yoyo).SetEase(Ease.OutQuad));
			sequence.Insert(0, t.DOLocalRotateQuaternion(Quaternion.identity, 0.2f).SetLoops(2, LoopType.Yoyo).SetEase(Ease.OutQuad));
			sequence.AppendCallback(StopIgnoringSpotUpdate);

			// With duration 2 this is 0.5: the board yoyos from 2 to 0.5 and back to 2, and
			// isLeftDown stays false.
			time = leftTime + rightTime * 0.25f;
			tween = DOTween.To(() => { return fateAnimator.currentSequenceTime; }, x => fateAnimator.currentSequenceTime = x, time, 0.5f);
			tween.SetLoops(2, LoopType.Yoyo);
			tween.SetEase(Ease.OutQuad);
			tween.OnComplete(ActionComplete);

		} else {
			time = leftTime;
			tween = DOTween.To(() => { return fateAnimator.currentSequenceTime; }, x => fateAnimator.currentSequenceTime = x, time, 0.5f);
			tween.SetEase(Ease.OutBounce);
			tween.OnComplete(ActionComplete);

			// Set as the tween starts rather than when it completes, so a rider change mid-tween
			// already sees the new side.
			isLeftDown = true;
		}

		sequence.Append(tween);
		sequence.Play();

		BraviRix.instance.PlaySound("teeter_playground_ui_1", BraviRixSFX.Game_Playground);
	}

	void AttemptRightDown () {
		if (isLeftDown == false) return;
		if (spots[1].occupied == false) return;

		fateAnimator.currentSequenceTime = leftTime;
		UpdateSpots();

		allowButtonAction = false;

		if (tween != null) tween.Kill();
		if (sequence != null) sequence.Kill();
		// A killed hop never calls StopIgnoringSpotUpdate.
		ignoreSpotUpdate = false;

		sequence = DOTween.Sequence();

		float time;
		if (spots[0].occupied && spots[0].daldedorRig.data.weight > spots[1].daldedorRig.data.weight) {
			ignoreSpotUpdate = true;
			Transform t = spots[1].transform;
			sequence.Append(t.DOLocalMoveY(100, 0.2f).SetRelative(true).SetLoops(2, LoopType.Yoyo).SetEase(Ease.OutQuad));
			sequence.Insert(0, t.DOLocalRotateQuaternion(Quaternion.identity, 0.2f).SetLoops(2, LoopType.Yoyo).SetEase(Ease.OutQuad));
			sequence.AppendCallback(StopIgnoringSpotUpdate);

			// With duration 2 this is 1.5: the board yoyos from 0 to 1.5 and back, leaving the
			// left side down.
			time = rightTime - rightTime * 0.25f;
			tween = DOTween.To(() => { return fateAnimator.currentSequenceTime; }, x => fateAnimator.currentSequenceTime = x, time, 0.5f);
			tween.SetLoops(2, LoopType.Yoyo);
			tween.SetEase(Ease.OutQuad);
			tween.OnComplete(ActionComplete);

		} else {
			time = rightTime;
			tween = DOTween.To(() => { return fateAnimator.currentSequenceTime; }, x => fateAnimator.currentSequenceTime = x, time, 0.5f);
			tween.SetEase(Ease.OutBounce);
			tween.OnComplete(ActionComplete);

			isLeftDown = false;
		}

		sequence.Append(tween);

		sequence.Play();

		BraviRix.instance.PlaySound("teeter_playground_ui_2", BraviRixSFX.Game_Playground);
	}

	void ActionComplete () {
		allowButtonAction = true;
	}

	void StopIgnoringSpotUpdate () {
		ignoreSpotUpdate = false;
		UpdateSpots();
	}

	/// <summary>
	/// Spots follow the board each frame, except while a hop tween is moving a seat transform.
	/// </summary>
	protected override void LateUpdate() {
		if (!ignoreSpotUpdate) {
			UpdateSpots();
		}
	}

	protected override void HandleDaldedorAdded(PlaygroundDaldedorSpot spot, DaldedorData daldedorData, bool doAction) {
		// Passes false for doAction because the board is tipped here instead.
		base.HandleDaldedorAdded(spot, daldedorData, false);

		// A new rider pulls its own side down, if that side is currently up.
		if (spot == spots[0]) AttemptLeftDown();
		if (spot == spots[1]) AttemptRightDown();
	}

	protected override void HandleDaldedorRemoved(PlaygroundDaldedorSpot spot, DaldedorData daldedorData) {
		base.HandleDaldedorRemoved(spot, daldedorData);

		// Removing a rider lets the other side go down, but only if that side is occupied.
		if (spot == spots[0]) AttemptRightDown();
		if (spot == spots[1]) AttemptLeftDown();
	}
}
