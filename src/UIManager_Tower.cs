/*
 * Highlights the stars button at intro step 2 and the tunes button at step 3, after the base
 * room's handling.
 */
using UnityEngine;

public class UIManager_Tower : UIManager_Room {
	public RoomButton starsButton;
	public RoomButton tunesButton;
	
	protected override void ShowIntroStep (int step) {
		base.ShowIntroStep(step);
		
		switch (step) {
			case 2:
				HighlightRoomButton(starsButton);
				break;
			case 3:
				HighlightRoomButton(tunesButton);
				break;
		}
	}
}
