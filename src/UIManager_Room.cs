/*
 * Drives the room hub screen: setup loads the hub voice clips, resets round progress, fills each
 * creature spot with a distinct random creature and starts two idle coroutines that cycle button
 * glows and alternate hub voice lines. The intro plays as a chain of voice clips tagged "intro",
 * where each clip's completion event advances currentIntroStep until numIntroSteps is reached and
 * the intro hides. Tapping a room button clears other glows, plays a sound and a scene-specific
 * voice line, then loads the named scene once that line has nearly finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using tk2dUI;

public class UIManager_Room : UIManager {
	
	// daldedor randomizer
	protected static Randomizer daldedorRandomizer;
	
	// spots for daldedor facing the host
	protected DaldedorSpot[]	daldedorSpots;
	
	// highlightable buttons
	protected RoomButton[] roomButtons;
	/// <summary>
	/// Not reset when the idle loop restarts, so the glow cycle resumes at the button after the
	/// last one shown.
	/// </summary>
	protected int highlightButtonIndex;
	/// <summary>
	/// Static and kept in 0..1, so the hub_02/hub_03 alternation carries across rooms.
	/// </summary>
	private static int idleVOIndex = 0;
	
	// the current step in the intro
	protected int currentIntroStep = 1;
	
	// the number of intro steps to show
	public int numIntroSteps = 9;
	
	// the prefix of the intro VO
	public string introVOPrefix = "intro";
	
	/////////////////////////////////////////////////////////////////////////////////
	// work out a random daldedor for each spot
	/////////////////////////////////////////////////////////////////////////////////
	
	protected static void SetupRandomDaldedor() {
		
		// The pool is filled only once, from GetSortedDaldedor, and later calls reuse it
		// unchanged.
		if (daldedorRandomizer == null) {
			daldedorRandomizer = new Randomizer();
			foreach (DaldedorData daldedor in DaldedorData.GetSortedDaldedor()) {
				daldedorRandomizer.AddObject(daldedor);
			}
		}
	}

	protected override void Awake() {
		base.Awake();
		
		// setup buttons
		roomButtons = gameObject.transform.GetComponentsInChildren<RoomButton>(true);
		foreach (RoomButton roomButton in roomButtons) {
			roomButton.Setup();
		}
		
		daldedorSpots = gameObject.transform.GetComponentsInChildren<DaldedorSpot>(true);
	}
	
	protected override void OnEnable() {
		base.OnEnable();
		
		// add handlers
		foreach (RoomButton roomButton in roomButtons) {
			// Unity runs Awake before OnEnable, so roomButtons is already filled here.
			roomButton.button.OnDownUIItem += HandleRoomButton;
		}
		
		// This receives every VO completion; HandleIntroVOComplete keeps only clips whose ID is
		// "intro".
		BraviRix.instance.OnVOComplete += HandleIntroVOComplete;
	}

	protected override void OnDisable() {
		base.OnDisable();
		
		// remove handlers
		foreach (RoomButton roomButton in roomButtons) {
			roomButton.button.OnDownUIItem -= HandleRoomButton;
		}
		
		foreach (DaldedorSpot spot in daldedorSpots) {
			spot.button.OnClickUIItem -= HandleDaldedorSpot;
		}
		
		// unlisten
		BraviRix.instance.OnVOComplete -= HandleIntroVOComplete;
	}

	protected override void SetupContent() {
		
		// load VO for room hub
		BraviRix.instance.LoadVOClips("hub_02", BraviRixVO.Room_Hub);
		BraviRix.instance.LoadVOClips("hub_03", BraviRixVO.Room_Hub); 
		
		// reset progression, these rooms are shared for all rounds
    	EventController.Instance.ResetRoundProgress();

		SetupRandomDaldedor();
		
		// reset highlights
		if (!ShouldShowIntro() && !ShouldShowSecondaryIntro()) {
			ResetIdleHighlights();
		}
		
		LoadDaldedorInSpots();
		
		base.SetupContent();
	}
	
	protected override void StartContent() {
		base.StartContent();
		// ResetIdleHighlights stops each coroutine before starting it, so calling it again never
		// leaves two copies running.
		ResetIdleHighlights();
	}
	
	protected override void StopContent() {
		base.StopContent();
	}
	
	protected override void HandleIntroHostDone() {
		// Intro playback begins at step 2 once the host is done, while currentIntroStep starts at
		// 1.
		ShowIntroStep(2);
	}
	
	protected override void HideIntro(bool revealButtons = true) {
		// Passing null excludes no button, so every glow is cleared.
		StopHighlights(null);
		ResetIdleHighlights();
		
		base.HideIntro(revealButtons);
	}
	
	protected virtual void ShowIntroStep(int step) {
		// D2 pads to two digits, so prefix "intro" with step 3 gives "intro_03".
		string voName = this.introVOPrefix + "_" + step.ToString("D2");

		BraviRixVO voSet = LoaderManager.VOSetForScene(LoaderManager.Instance.currentScene);
		BraviRixTrackInstance clip = BraviRix.instance.PlayVO(voName, voSet, 1.0f, 0.25f, false);
		// The "intro" ID is what lets HandleIntroVOComplete tell intro clips apart from idle or
		// button lines.
		clip.SetID("intro");
		
		currentIntroStep = step;
	}
	
	protected virtual void HandleIntroVOComplete(string id) {
		if (id == "intro") {
			ShowNextIntroStep();
		}		
	}
	
	protected virtual void ShowNextIntroStep() {
		// With numIntroSteps 9, steps 2 through 9 play in turn and the completion of step 9 hides
		// the intro.
		if (currentIntroStep >= numIntroSteps) {
			HideIntro();
		} else {
			ShowIntroStep(currentIntroStep + 1);
		}
	}
	
	/////////////////////////////////////////////////////////////////////////////////
	// animate daldedor spots on start
	/////////////////////////////////////////////////////////////////////////////////
	
	protected virtual void LoadDaldedorInSpots() {
		// Holds the IDs placed during this call, so one creature never fills two spots.
		List<DaldedorID> spawnedDaldedorFromScene = new List<DaldedorID>();
		
		// go through and load daldedor, sometimes we want to load the same daldedor twice or more times -- exclude that
		foreach (DaldedorSpot spot in daldedorSpots) {
			// Each spot is cleared first, so a failed search leaves it empty rather than holding
			// an old creature.
			spot.UnloadDaldedor();
			
			bool loadedDaldedor = false;
			int numAttempts = 0;
					
			// Each spot gets at most 52 draws; if every draw repeats a creature already placed or
			// LoadDaldedor refuses it, the spot stays empty rather than looping forever.
			while (!loadedDaldedor && numAttempts < 52) {
				numAttempts++;
				
				// The randomizer can return a creature already placed, which is why the ID check
				// follows.
				DaldedorData daldedorToLoad = (DaldedorData)daldedorRandomizer.RandomObject();
				
				if (!spawnedDaldedorFromScene.Contains(daldedorToLoad.id)) {				
					loadedDaldedor = spot.LoadDaldedor(daldedorToLoad, DaldedorDirection.Both);
					if (loadedDaldedor) {
						spawnedDaldedorFromScene.Add (daldedorToLoad.id);
					}					
				}
				
			}
		}
		
		// Frees assets left unreferenced by the spots that were unloaded above.
		Resources.UnloadUnusedAssets();
	}
	
	/////////////////////////////////////////////////////////////////////////////////
	// handle room buttons
	/////////////////////////////////////////////////////////////////////////////////
	
	protected void HandleRoomButton(tk2dUIItem clickedItem) {
		RoomButton roomButton = clickedItem.GetComponent<RoomButton>();
		if (roomButton != null) {
			
			// when you tap on a room button, play a sound and stop the other highlights
			BraviRix.instance.PlaySound("activity_ui", BraviRixSFX.Rooms);			
			StopHighlights(roomButton);
			
			// load the scene named by the button
			LoadableScene goingToScene = LoaderManager.LoadableSceneFromString(roomButton.name);
			float secondsTillLoad = PlayVOForRoomButton(goingToScene);
			// The load starts half a second before the voice line ends, e.g. 3.2 s gives 2.7 s,
			// while 0.3 s gives -0.2 s, clamped to 0.
			secondsTillLoad -= 0.5f;
			if (secondsTillLoad < 0) {
				secondsTillLoad = 0;
			}
			LoaderManager.Instance.LoadScene(goingToScene, true, secondsTillLoad);

			// stop idle highlights
			StopCoroutine("IdleHighlightRoutine");
			StopCoroutine("IdleVORoutine");
			
		}
	}
	
	protected void StopHighlights(RoomButton exceptRoomButton) {
		foreach (RoomButton roomButton in roomButtons) {
			if (roomButton != exceptRoomButton) {
				roomButton.HideGlow();
			}
		}
	}
	
	protected void HighlightRoomButton(RoomButton roomButton) {
		StopHighlights(roomButton);		
		roomButton.ShowGlow();
	}
	
	/////////////////////////////////////////////////////////////////////////////////
	// idle highlights
	/////////////////////////////////////////////////////////////////////////////////
	
	protected void ResetIdleHighlights() {
		StopCoroutine("IdleHighlightRoutine");		
		StartCoroutine("IdleHighlightRoutine");
		
		StopCoroutine("IdleVORoutine");		
		StartCoroutine("IdleVORoutine");
	}
	
	protected IEnumerator IdleHighlightRoutine() {
		while (true) {
			// Each pass waits 1 s and then glows one button for 3 s, so the buttons take turns in
			// a 4 s cycle.
			yield return new WaitForSeconds(1);
			
			RoomButton roomButton = roomButtons[highlightButtonIndex];
			roomButton.ShowGlow();
			highlightButtonIndex++;
			// Wraps to the first button after the last one.
			if (highlightButtonIndex >= roomButtons.Length) {
				highlightButtonIndex = 0;
			}
			
			yield return new WaitForSeconds(3);
			roomButton.HideGlow();
			
		}
	}
	
	protected IEnumerator IdleVORoutine() {
		
		// The first line plays 8 s after start (6 s here plus 2 s in the loop); each later one
		// plays 8 s after the previous line ends.
		yield return new WaitForSeconds(6);
		
		while (true) {

			yield return new WaitForSeconds(2);

			// play VO
			string voName;
			if (idleVOIndex == 0) {
				voName = "hub_02";
			} else {
				voName = "hub_03";
			}
			idleVOIndex++;
			// Keeps the index at 0 or 1, so the two lines alternate.
			idleVOIndex = idleVOIndex % 2;

			BraviRix.instance.PlayVO(voName, BraviRixVO.Room_Hub, 1, 0, false);
			AnimateHostForVO();
			
			// wait for VO to play
			float time = BraviRix.instance.GetVOTime(voName, BraviRixVO.Room_Hub);
			time += 6;
			
			yield return new WaitForSeconds(time);
		}
		
	}
	
	protected virtual void AnimateHostForVO() {
	}
	
	private float PlayVOForRoomButton(LoadableScene goingToScene) {
		// Scenes with no case keep voName null, play no line and return this 1 s default.
		float time = 1.0f;
		
		string voName = null;
		BraviRixVO voSet = BraviRixVO.All;
		switch (goingToScene) {			
			case LoadableScene.Game_Playground:
				voName = "hub_04";
				voSet = BraviRixVO.Room_Hub;
				break;
			case LoadableScene.Registry:
				voName = "hub_05";
				voSet = BraviRixVO.Room_Hub;
				break;
			case LoadableScene.Room_Lounge:
				voName = "hub_06";
				voSet = BraviRixVO.Room_Hub;
				break;
			case LoadableScene.Room_Playroom:
				voName = "hub_07";
				voSet = BraviRixVO.Room_Hub;
				break;
			case LoadableScene.Room_Tower:
				voName = "hub_08";
				voSet = BraviRixVO.Room_Hub;
				break;
			case LoadableScene.Game_Feeding:
				voName = "feeding_01";
				voSet = BraviRixVO.Room_Lounge;
				break;
			case LoadableScene.Game_Grooming:
				voName = "grooming_01";
				voSet = BraviRixVO.Room_Lounge;
				break;
			case LoadableScene.Game_Flashlight:
				voName = "flashlight_01";
				voSet = BraviRixVO.Room_Playroom;
				break;	
			case LoadableScene.Game_Stories_Select:
				voName = "stories_01";
				voSet = BraviRixVO.Room_Playroom;
				break;	
			case LoadableScene.Game_Puzzles:
				voName = "puzzles_01";
				voSet = BraviRixVO.Room_Playroom;
				break;	
			case LoadableScene.Game_Stars:
				voName = "stars_01";
				voSet = BraviRixVO.Room_Tower;
				break;	
			case LoadableScene.Game_Tunes:
				voName = "music_01";
				voSet = BraviRixVO.Room_Tower;
				break;	
		}
		
		// play VO
		if (voName != null) {
			
			AnimateHostForVO();
			BraviRix.instance.PlayVO(voName, voSet, 1, 0, false);
			// The clip length becomes the return value that HandleRoomButton uses to time the
			// scene load.
			time = BraviRix.instance.GetVOTime(voName, voSet);
		}
		
		return time;
	}
	
	void OnGUI () {
	}
	
	private void HandleDaldedorSpot(tk2dUIItem clickedItem) {
		
	}
	
	private float testProgress = 0;
	
	private void RoundProgress()
	{	
		// Successive calls report 0.25, 0.5, 0.75 and 1; the fifth call resets progress to 0.
		testProgress += 0.25f;
		
		if(testProgress <= 1)
			EventController.Instance.RoundProgress(
				testProgress, Camera.main.ScreenToWorldPoint(Input.mousePosition));
		else
		{
			testProgress = 0;
			EventController.Instance.ResetRoundProgress();
		}
	}
	
	private void RoundComplete()
	{
		EventController.Instance.RoundComplete();
	}
}
