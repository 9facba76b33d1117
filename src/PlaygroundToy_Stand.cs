/*
 * Stand toy with no motion of its own: Action makes the rig in the first spot celebrate, and each
 * added rig shows its shadow before base handling.
 */
using UnityEngine;
using DG.Tweening;

public class PlaygroundToy_Stand : PlaygroundToy {

	protected override void Setup() {
		base.Setup();
	}

	protected override void ResetToDefault() {
		base.ResetToDefault();
	}

	protected override void Update() {
		base.Update();
	}

	protected override void Idle() {
		base.Idle();
	}

	protected override void Action() {
		if (spots[0].daldedorRig != null) spots[0].daldedorRig.Celebrate();
	}

	protected override void HandleDaldedorAdded(PlaygroundDaldedorSpot spot, DaldedorData daldedorData, bool doAction) {
		spot.daldedorRig.ShowShadow();
		base.HandleDaldedorAdded(spot, daldedorData, doAction);
	}
}
