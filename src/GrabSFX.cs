/*
 * Plays a grab sound when the tk2dUIItem on the same GameObject is pressed and a drop sound when
 * it is released. Awake caches the item, and OnEnable and OnDisable attach and detach the two
 * handlers. A press plays sfxFile[0] once, either looping or as a one-shot. A release stops that
 * loop and plays sfxFile[1] when it exists.
 */
using UnityEngine;

public class GrabSFX : MonoBehaviour {

	public string[] sfxFile = { "ui_grab_item", "drop_item_ui" };
	public BraviRixSFX sfxLocation;
	public bool isSFXLoop;
	public bool isDownSFXPlayed = true;
	public bool isReleaseSFXPlayed = true;

	private tk2dUIItem uiItem;
	bool isBtnDown;

	/// <summary>
	/// Unity runs Awake before the first OnEnable, so uiItem is already cached when the handlers
	/// are subscribed.
	/// </summary>
	void OnEnable () {
		if (uiItem != null)
		{
			uiItem.OnDown += OnDown;
			uiItem.OnRelease += OnRelease;
		}
	}

	void OnDisable () {
		if (uiItem != null)
		{
			uiItem.OnDown -= OnDown;
			uiItem.OnRelease -= OnRelease;
		}
	}

	void Awake () {
		uiItem = GetComponent<tk2dUIItem>();
	}

	void OnDown () {
		// Repeated OnDown calls before a release are ignored, so the sound starts only once per
		// press.
		if (!isBtnDown) {
			isBtnDown = true;
			if (isDownSFXPlayed && sfxFile != null && sfxFile.Length > 0) {
				if (isSFXLoop) {
					BraviRix.instance.PlaySoundLooping (sfxFile [0], sfxLocation, 1f, 0f, 1f);
				}
				else {
					BraviRix.instance.PlaySound (sfxFile [0], sfxLocation, 1f, 1f);
				}
			}
		}	
	}

	void OnRelease () {
		if (isReleaseSFXPlayed && sfxFile != null && sfxFile.Length > 0) 
		{
			if (isSFXLoop) {
				BraviRix.instance.StopSoundLooping (sfxFile [0], sfxLocation);
			}
			// The second entry is optional; a one-element array gives a press sound and no release
			// sound.
			if (sfxFile.Length > 1)
			{
				BraviRix.instance.PlaySound(sfxFile[1], sfxLocation, 1f, 1f);
			}
		}
		isBtnDown = false;
	}
}
