/*
 * Ties the feeding game's controller into the shared game UI steps: the controller is set up
 * before the base setup runs, and the base start runs before the game starts.
 */
using UnityEngine;

public class UIManager_Feeding : UIManager_Game {

    public GameObject feedCntrlObj;
    private FeedGameController feedController;

    // Use this for initialization
    protected override void SetupContent() {
        feedController = feedCntrlObj.GetComponent<FeedGameController>();
        feedController.SetupContent();

        base.SetupContent();
    }

    protected override void StartContent() {
        base.StartContent();
        feedController.StartGame();
    }
}
