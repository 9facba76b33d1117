/*
 * Trampoline toy driven by named animations: "Idle" loops, and Action plays "Bounce" with a sound
 * only when the seat is occupied. Each completion chains Bounce to ReturnToIdle and then back to
 * Idle. The shadow layer is hidden at setup, shown when a rider is added and hidden again on
 * removal.
 */
using UnityEngine;
using DG.Tweening;

public class PlaygroundToy_Trampoline : PlaygroundToy {

	protected override void Setup () {
		base.Setup();

		fateAnimator.SetLayerVisibility("Shadow", false);
	}

	protected override void ResetToDefault () {
		base.ResetToDefault();
	}

	protected override void Idle () {
		base.Idle();

		fateAnimator.Play("Idle", FateLoopType.Loop);
	}

	protected override void Update() {
		base.Update();
	}

	protected override void Action () {
		// base.Action runs even when the seat is empty, since the occupancy check comes after it.
		base.Action();

		if (spots[0].occupied == false) return;

		fateAnimator.Play("Bounce");

		BraviRix.instance.PlaySound("trampoline_playground_ui", BraviRixSFX.Game_Playground);
	}

	protected override void HandleAnimationCompleted (FateAnimator fateAnimator, FateSequenceData sequence) {
		switch (sequence.name) {
			case "Bounce":
				// this. is needed because the parameter shadows the fateAnimator field.
				this.fateAnimator.Play("ReturnToIdle");
				break;
			case "ReturnToIdle":
				Idle();
				break;
		}
	}

	protected override void HandleDaldedorAdded(PlaygroundDaldedorSpot spot, DaldedorData daldedorData, bool doAction) {
		base.HandleDaldedorAdded(spot, daldedorData, doAction);

		fateAnimator.SetLayerVisibility("Shadow", true);
	}

	protected override void HandleDaldedorRemoved(PlaygroundDaldedorSpot spot, DaldedorData daldedorData) {
		base.HandleDaldedorRemoved(spot, daldedorData);

		// Hides the shadow on any removal, whichever spot it was.
		fateAnimator.SetLayerVisibility("Shadow", false);
	}
}
