/*
 * Plays the opening voice line, which unlocks input when it ends, and arms both finger-guide
 * timers at 2 seconds.
 */
using UnityEngine;
using DG.Tweening;

public class UIManager_Stars : UIManager_Game
{
    protected override void SetupContent()
    {
        base.SetupContent();
    }

    protected override void StartContent()
    {
        base.StartContent();

        BraviRix.instance.PlayVO("stars_03", BraviRixVO.Game_Stars, 1, 0);

        StarsGame.dotGuideDelay = 2;
        StarsGame.fillGuideDelay = 2;
    }
}
