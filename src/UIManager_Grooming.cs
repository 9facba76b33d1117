/*
 * After the base start, the grooming intro plays its voice line, shows the glowing rays, sets the
 * help timer and marks the intro as done.
 */
using UnityEngine;


public class UIManager_Grooming : UIManager
{
	protected override void SetupContent() {
		base.SetupContent();
	}
	
	protected override void StartContent() {
        base.StartContent();
        BraviRix.instance.PlayVO("grooming_03", BraviRixVO.Game_Grooming, 1f, 0f, false);
		GroomingGame.instance.ShowGlowingRays(true,true);
        GroomingGame.helpDelay = 2;
		GroomingGame.introDone = true;
	}
}
