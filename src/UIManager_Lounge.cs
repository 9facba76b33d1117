/*
 * Adds Lounge-specific button highlights to the shared room intro steps after the base class
 * handles each step. It also plays a voice line once content starts.
 */
using UnityEngine;

public class UIManager_Lounge : UIManager_Room {
	public RoomButton feedingButton;
	public RoomButton groomingButton;
	
	protected override void ShowIntroStep (int step) {
		base.ShowIntroStep(step);
		
		switch (step) {
			case 2:
				HighlightRoomButton(feedingButton);
				break;
			case 3:
				HighlightRoomButton(groomingButton);
				break;
			// Step 4 clears all highlights.
			case 4:
				StopHighlights(null);
				break;
		}
	}

	protected override void StartContent () {
		base.StartContent();
		BraviRix.instance.PlayVO("lounge_04", BraviRixVO.Room_Lounge);
	}
}
