using System.Collections;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Hub room screen: runs the main narrated intro, then the egg intro, then the normal room; the
/// intro buttons and skip button branch on which of these is showing.
/// </summary>
public class UIManager_Hub : UIManager_Room {
	public HostRig host;
	public DaldedorSpot introSpot;
	public RoomButton playgroundButton;
	public RoomButton towerButton;
	public RoomButton loungeButton;
	public RoomButton playroomButton;
	public RoomButton registryButton;

	private Vector3 hostOriginalPosition;
	private Vector3 introSpotOriginalPosition;

	public GameObject intro;
	protected tk2dUIItem introButton;
	public Transform introHost;
	protected Transform introDaldedor;
	public HostRig introHostRig;
	private bool waitForEggIntro;

	protected float introMoveTime = 0.5f;

	/// <summary>
	/// SetupIntro must run in Awake so introButton is set before OnEnable subscribes to it.
	/// </summary>
	protected override void Awake() {
		base.Awake();
		SetupIntro();
	}

	protected override void OnEnable() {
		base.OnEnable();
		introButton.OnClick += HandleIntroButton;
	}

	protected override void OnDisable() {
		base.OnDisable();
		introButton.OnClick -= HandleIntroButton;
	}

	/// <summary>
	/// While either intro is pending, only the intro spot is filled; the regular spots load once no
	/// intro remains.
	/// </summary>
	protected override  void LoadDaldedorInSpots () {
		host.Idle("Pose1");

		// Show the intro spot
		if (ShouldShowIntro() || ShouldShowSecondaryIntro()) {
			DaldedorData data = DaldedorData.DataForDaldedor(DaldedorID.Pikachu);
			introSpot.LoadDaldedor(data, DaldedorDirection.Left);
		}
		// Let the base show the normal pokespots
		else {
			base.LoadDaldedorInSpots();
		}
	}
	
	protected override void StartContent() {
		base.StartContent();
	}

	private void Welcome() {
		host.Idle("Pose1");
	}
	
	// -------------------------------------------------- //
	// voice over handlers
	// -------------------------------------------------- //
	
	protected override void HandleIntroVOComplete (string id) {
		// Only the closing "welcome" line, tagged with that id in SecondaryIntroRoutine, returns
		// the host to the default pose.
		if (id == "welcome") {
			host.PlaySequence("Pose1IntoDefault");
		}
	}

	protected override void AnimateHostForVO () {
		base.AnimateHostForVO();
		host.Celebrate();
	}

	// -------------------------------------------------- //
	// main intro
	// -------------------------------------------------- //
	
	private void SetupIntro() {
		// Lookups go by child name; renaming "IntroHost" or "Daldedor" in the scene breaks these
		// and the routines that tween them.
		introButton = intro.GetComponent<tk2dUIItem>();
		introHost = intro.transform.Find("IntroHost");
		introDaldedor = intro.transform.Find("Daldedor");
		introHostRig = introHost.GetComponent<HostRig>();
		intro.SetActive(false);

		// push intro host offscreen
		if (introHost != null) {
			// Offscreen start heights match the exit tweens at the end of each routine (-2500 for
			// the host, -1600 for the daldedor).
			introHost.localPosition = Vector3.down * 2500f;
		}

		// push intro daldedor offscreen
		if (introDaldedor != null) {
			introDaldedor.localPosition = Vector3.right * 600 + Vector3.down * 1600;
		}
	}
	
	protected override void LoadIntro() {
		base.LoadIntro();
		intro.SetActive(true);
		
		// main host will move off to the side as we talk about the pokespot
		hostOriginalPosition = host.transform.localPosition;
		host.transform.localPosition = hostOriginalPosition + Vector3.left * 700;
		host.MoveShadow(-350f);

		// pokespot will slide up into place during intro
		introSpotOriginalPosition = introSpot.transform.localPosition;
		introSpot.transform.localPosition = introSpotOriginalPosition + Vector3.down * 1000f;
	}

	protected override void LoadSecondaryIntro() {
		base.LoadSecondaryIntro();
		intro.SetActive(true);
		hostOriginalPosition = host.transform.localPosition;
		host.Idle("Pose9");
	}

	/// <summary>
	/// Coroutines are stopped by string name, so the routine names must stay as they are; time
	/// scale handling is restored because both routines turn it off for the host animator.
	/// </summary>
	protected override void HideIntro(bool revealButtons=true) {
		intro.SetActive(false);
		StopCoroutine("IntroRoutine");
		StopCoroutine("SecondaryIntroRoutine");
		host.animator.ignoreGlobalTimeScale = false;
		base.HideIntro(revealButtons);
	}
	
	protected override void ShowIntro() {
		// Marked as seen at start, so leaving mid-intro does not replay it.
		IntroSeen();
		isShowingIntro = true;
		StartCoroutine("IntroRoutine");
	}
	
	protected override void IntroComplete() {
		isIntroComplete = true;
		host.animator.ignoreGlobalTimeScale = false;
		EventController.Instance.IntroEnd();
		EventController.Instance.HideSkipButton(true);
	}
	
	/// <summary>
	/// Tapping the intro only jumps to the registry after the whole main intro has finished.
	/// </summary>
	protected void HandleIntroButton() {
		if (isIntroComplete) {
			SkipToRegistry();
		}
	}
	
	/// <summary>
	/// Skipping the main intro goes straight to the registry; skipping the egg intro just closes it
	/// and stays in the hub.
	/// </summary>
	protected override void HandleSkipButton() {
		if (isShowingIntro) {
			SkipToRegistry();
		}
		else if (isShowingSecondaryIntro) {
			EventController.Instance.HideIntroEgg();
			host.Idle("Pose1");
			StopCoroutine("SecondaryIntroRoutine");
			HideIntro();
		}
	}
	
	private void SkipToRegistry() {
		// Buttons stay hidden because the registry scene is loaded right away.
		HideIntro(false);
		HighlightRoomButton(registryButton);
		BraviRix.instance.StopVO();
		
		LoaderManager.Instance.LoadScene(LoadableScene.Registry);
	}
	
	// -------------------------------------------------- //
	// secondary intro (pokedex egg)
	// -------------------------------------------------- //
	
	protected override bool ShouldShowSecondaryIntro() {
		// The key is per object name, so each hub object with a different name tracks its own
		// flag; 0 or a missing key means not yet seen.
		string key = name + "-SeenSecondaryIntro";
		int secondaryIntroSeen = PlayerPrefs.GetInt(key, 0);
		return secondaryIntroSeen <= 0;
	}
	
	protected override void ShowSecondaryIntro() {
		SecondaryIntroSeen();
		isShowingSecondaryIntro = true;
		StartCoroutine("SecondaryIntroRoutine");
	}
	
	protected override void SecondaryIntroComplete() {
		base.SecondaryIntroComplete();
		host.animator.ignoreGlobalTimeScale = false;
		EventController.Instance.RevealBackButton();
		Welcome();
	}
	
	// -------------------------------------------------- //
	// intro flow
	// -------------------------------------------------- //
	
	// intro part 1 - 1st part of text introducing the topic related to 
	// this scene.
	IEnumerator IntroRoutine() {
		// The host animates on unscaled time so the intro keeps playing if global time scale
		// changes; every exit path resets this.
		host.animator.ignoreGlobalTimeScale = true;
		DaldedorRig introDaldedorRig = introDaldedor.GetComponentInChildren<DaldedorRig>();
		introDaldedorRig.Idle(false);
		introHostRig.Idle("Pose1");
		
		// bring intro host and daldedor on-screen
		Sequence tweenSequence = DOTween.Sequence();
		
		tweenSequence.Append(
			introHost
				.DOLocalMoveY(-1200, introMoveTime, false)
				.SetEase(Ease.OutQuad)
		);
		
		// The first line waits until the intro host is fully on screen.
		yield return tweenSequence.WaitForCompletion();
		
		// 1st part of spiel
		BraviRix.instance.PlayVO("intro_01", BraviRixVO.Room_Hub);
		CustomYieldInstruction voYield = BraviRix.instance.WaitForBraviRixVOComplete();
		yield return voYield;
		
		// Both tweens start together, but the daldedor's rise is delayed by 0.75 × 0.5 = 0.375s so
		// it trails the host's slide.
		tweenSequence = DOTween.Sequence();
		
		tweenSequence.Insert(0f, introHost
			.DOLocalMoveX(-400, introMoveTime, false)
			.SetEase(Ease.InOutQuad)
		);

		tweenSequence.Insert(0f, introDaldedor
			.DOLocalMoveY(-768f, introMoveTime, false)
			.SetDelay(introMoveTime * 0.75f) 
			.SetEase(Ease.OutQuad)
		);
		
		// point to project 
		introHostRig.PlaySequence("Pose1IntoPose2");
		CustomYieldInstruction fateYield = introHostRig.animator.WaitForFateAnimationComplete();
		yield return fateYield;
		
		// 2nd part of spiel
		BraviRix.instance.PlayVO("intro_02", BraviRixVO.Room_Hub);
		voYield = BraviRix.instance.WaitForBraviRixVOComplete();
		// Waits for both the tween and the voice line, whichever ends last.
		introHostRig.Idle("Pose2");
		introDaldedorRig.Celebrate();
		yield return tweenSequence.WaitForCompletion();
		yield return voYield;
		
		introHostRig.PlaySequence("Pose2IntoPose3");
		fateYield = introHostRig.animator.WaitForFateAnimationComplete();
		yield return fateYield;
		introHostRig.Idle("Pose3");
		
		// 3rd part of spiel
		BraviRix.instance.PlayVO("intro_03", BraviRixVO.Room_Hub);
		voYield = BraviRix.instance.WaitForBraviRixVOComplete();
		yield return voYield;

		tweenSequence = DOTween.Sequence();

		// hide intro daldedor + host
		tweenSequence.Insert(0f, introHost
			.DOLocalMoveY(-2500, introMoveTime, false)
			.SetEase(Ease.InQuad)
		);

		tweenSequence.Insert(0f, introDaldedor
			.DOLocalMoveY(-1600, introMoveTime, false)
			.SetEase(Ease.InQuad)
		);
		
		yield return tweenSequence.WaitForCompletion();
		
		// move hub host back onto stage
		host.transform.localPosition = this.hostOriginalPosition;
		
		host.PlaySequence("StepIn1");
		// Sets the shadow to -350 first, then animates it to 0 over 0.45s as the host steps in.
		host.MoveShadow(-350f);
		host.MoveShadow(0f, true, 0.45f);
		
		fateYield = host.animator.WaitForFateAnimationComplete();
		yield return fateYield;

		host.PlaySequence("Pose3IntoPose4");
		// The voice line starts while the pose change is still playing; it is awaited only after
		// the spot has slid in.
		fateYield = host.animator.WaitForFateAnimationComplete();

		// 4th part of spiel
		BraviRix.instance.PlayVO("intro_04", BraviRixVO.Room_Hub);
		voYield = BraviRix.instance.WaitForBraviRixVOComplete();
		yield return fateYield;
		
		// bring daldedor spot on stage
		host.Idle("Pose4");
		introSpot.daldedorRig.Celebrate();
		
		tweenSequence = DOTween.Sequence();
		
		tweenSequence.Insert(0f, introSpot.transform
			.DOLocalMove(introSpotOriginalPosition, introMoveTime, false)
			.SetEase(Ease.OutQuad)
		);
		
		yield return tweenSequence.WaitForCompletion();
		yield return voYield;
		
		// look at games!
		host.PlaySequence("Pose4IntoPose5");
		fateYield = host.animator.WaitForFateAnimationComplete();
		yield return fateYield;
		host.Idle("Pose5");
		
		// 5th part of spiel
		BraviRix.instance.PlayVO("intro_05", BraviRixVO.Room_Hub);
		voYield = BraviRix.instance.WaitForBraviRixVOComplete();
		HighlightRoomButton(playgroundButton);
		yield return voYield;
		
		// look at sparky!
		host.PlaySequence("Pose5IntoPose6");
		fateYield = host.animator.WaitForFateAnimationComplete();
		yield return fateYield;
		host.Idle("Pose6");
		
		// 6th part of spiel
		BraviRix.instance.PlayVO("intro_06", BraviRixVO.Room_Hub);
		voYield = BraviRix.instance.WaitForBraviRixVOComplete();
		HighlightRoomButton(towerButton);
		yield return voYield;
		
		// look at books
		host.PlaySequence("Pose6IntoPose7");
		fateYield = host.animator.WaitForFateAnimationComplete();
		yield return fateYield;
		host.Idle("Pose7");
		
		// 7th part of spiel
		BraviRix.instance.PlayVO("intro_07", BraviRixVO.Room_Hub);
		voYield = BraviRix.instance.WaitForBraviRixVOComplete();
		HighlightRoomButton(loungeButton);
		yield return voYield;

		// look at dress-up
		host.PlaySequence("Pose7Into8");
		fateYield = host.animator.WaitForFateAnimationComplete();
		yield return fateYield;
		host.Idle("Pose8");
		
		// 8th part of spiel
		BraviRix.instance.PlayVO("intro_08", BraviRixVO.Room_Hub);
		voYield = BraviRix.instance.WaitForBraviRixVOComplete();
		HighlightRoomButton(playroomButton);
		yield return voYield;
		
		// look at light and stars
		host.PlaySequence("Pose8Into9");
		fateYield = host.animator.WaitForFateAnimationComplete();
		yield return fateYield;
		host.Idle("Pose9");
		
		// 9th part of spiel
		BraviRix.instance.PlayVO("intro_09", BraviRixVO.Room_Hub);
		voYield = BraviRix.instance.WaitForBraviRixVOComplete();
		StopHighlights(null);
		
		// The registry highlight starts halfway through intro_09, e.g. a 6s clip highlights at 3s,
		// measured in real time.
		float highlightDelay = BraviRix.instance.GetVOTime("intro_09", BraviRixVO.Room_Hub);
		// highlight registry button once the daldedor are presented
		highlightDelay *= 0.5f;
		yield return new WaitForSecondsRealtime(highlightDelay);
		HighlightRoomButton(registryButton);
		introSpot.daldedorRig.Celebrate();
		
		// End of intro
		yield return voYield;
		IntroComplete();
	}
	
	// secondary intro part 1 - take the pokedex egg 
	// and show how much you like the pokedex
	private IEnumerator SecondaryIntroRoutine() {
		host.animator.ignoreGlobalTimeScale = true;
		introDaldedor.GetComponentInChildren<DaldedorRig>().Idle(false);
		
		// look at pokedex
		host.PlaySequence("Pose9Into10");
		CustomYieldInstruction fateYield = host.animator.WaitForFateAnimationComplete();
		yield return fateYield;
		
		// 1st part of spiel
		BraviRix.instance.PlayVO("intro_15", BraviRixVO.Room_Hub);
		CustomYieldInstruction voYield = BraviRix.instance.WaitForBraviRixVOComplete();
		host.Idle("Pose10");
		yield return voYield;
		
		// take pokedex
		host.PlaySequence("StepOut");
		host.MoveShadow(-350f, true, 1.2f);
		fateYield = host.animator.WaitForFateAnimationComplete();
		yield return fateYield;
		introHostRig.Idle("Pose1");
		
		// The host is positioned at x = -400 before rising, matching where the main intro left it
		// horizontally.
		Vector3 pos = introHost.localPosition;
		pos.x = -400;
		introHost.localPosition = pos;
		
		// move intro host into place
		Sequence tweenSequence = DOTween.Sequence();
		// Both the sequence and the inner tween ignore time scale so they run the same way as the
		// host animator.
		tweenSequence.SetUpdate(UpdateType.Normal, ignoreTimeScale:true);
		
		tweenSequence.Append(
			introHost
				.DOLocalMoveY(-1200, introMoveTime, false)
				.SetUpdate(UpdateType.Normal, ignoreTimeScale:true)
				.SetEase(Ease.OutQuad)
		);
		
		// IntroEgg gets this manager; the routine waits until ContinueEggIntro clears the flag.
		EventController.Instance.IntroEgg(this);
		waitForEggIntro = true;
		
		yield return tweenSequence.WaitForCompletion();
		
		while (waitForEggIntro) {
			yield return null;
		}
		
		// wait for voice
		voYield = BraviRix.instance.WaitForBraviRixVOComplete();
		
		// move intro host off-screen
		tweenSequence = DOTween.Sequence();
		tweenSequence.SetUpdate(UpdateType.Normal, ignoreTimeScale:true);

		tweenSequence.Append(
			introHost
				.DOLocalMoveY(-2500, introMoveTime, false)
				.SetUpdate(UpdateType.Normal, ignoreTimeScale:true)
				.SetEase(Ease.InQuad)
		);
		
		// Adds a 1s pause after the host leaves and before the hub host steps back in.
		tweenSequence.AppendInterval(1f);
		
		yield return tweenSequence.WaitForCompletion();
		
		host.PlaySequence("StepIn2");
		host.MoveShadow(0f, true, 0.45f);
		fateYield = host.animator.WaitForFateAnimationComplete();
		yield return fateYield;
		
		EventController.Instance.HighlightEggButton();
		host.Idle("Pose6");
		yield return voYield;
		
		// wait for player to "get" egg
		host.PlaySequence("Pose6IntoPose1");
		fateYield = host.animator.WaitForFateAnimationComplete();
		yield return fateYield;
		host.Idle("Pose1");

		// "welcome!" intro button will let us skip to registry
		BraviRix.instance.PlayVO("intro_20", BraviRixVO.Room_Hub).SetID("welcome");
		voYield = BraviRix.instance.WaitForBraviRixVOComplete();
		yield return voYield;
		
		SecondaryIntroComplete();
	}
	
	// eh, this all gets pretty convoluted, but the interaction between the 
	// pokedex egg and several other factors kinda makes it that way.
	public void ContinueEggIntro() {
		EventController.Instance.DisableIntroButton();
		EventController.Instance.HideSkipButton(true);
		waitForEggIntro = false;
	}
}
