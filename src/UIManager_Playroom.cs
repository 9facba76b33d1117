/*
 * Highlights the puzzles, stories and flashlight buttons on intro steps 2, 3 and 4, after the base
 * room's step handling.
 */
using UnityEngine;

public class UIManager_Playroom : UIManager_Room {
	public RoomButton puzzlesButton;
	public RoomButton storiesButton;
	public RoomButton flashlightButton;
	
	protected override void ShowIntroStep (int step) {
		base.ShowIntroStep(step);
		
		switch (step) {
			case 2:
				HighlightRoomButton(puzzlesButton);
				break;
			case 3:
				HighlightRoomButton(storiesButton);
				break;
			case 4:
				HighlightRoomButton(flashlightButton);
				break;
		}
	}
}
