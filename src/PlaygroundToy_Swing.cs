/*
 * Keeps the spring's sine-driven motion but plays one fixed swing sound.
 */
using UnityEngine;
using DG.Tweening;

public class PlaygroundToy_Swing : PlaygroundToy_Spring {

	protected override void ActionSound () {
		BraviRix.instance.PlaySound("swing_playground_ui", BraviRixSFX.Game_Playground);
	}
}
