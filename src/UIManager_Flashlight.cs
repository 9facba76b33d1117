/*
 * Once the base content starts, the flashlight game shows its big flashlight and plays a voice
 * line.
 */
using UnityEngine;
using WellFired;

public class UIManager_Flashlight : UIManager_Game {

	//========================
	// Setup Content
	//========================

	protected override void SetupContent() {
		base.SetupContent();
	}

	//========================
	// Content
	//========================

	protected override void StartContent() {
		base.StartContent();
		FlashlightGame.instance.ShowBigFlashlight();

		BraviRix.instance.PlayVO("flashlight_03", BraviRixVO.Game_Flashlight);
	}
}
