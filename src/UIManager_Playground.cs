/*
 * Runs a side-scrolling playground screen whose Content children wrap around endlessly. A press on
 * contentButton arms a possible drag, and LateUpdate turns it into a real drag once the finger
 * passes dragThreshold. While dragging, the content follows the finger and inertia is recorded;
 * after release, that inertia decays, and then the tray's scroll speed takes over. On first play,
 * IntroRoutine shows the controls with a hand pointer, DOTween sequences and voice clips, and
 * HideIntro can cancel it at any point. An idle voice prompt repeats after eight seconds without
 * dragging.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class UIManager_Playground : UIManager_Game {
	public Transform hand;
	public PlaygroundDaldedorSpot introSpot;
	public GameObject introCover;

	Transform content;
	Transform waterfall;
	int tileWidth = 2316;
	int tileCount = 3;
	int totalWidth;

	tk2dUIItem contentButton;
	Vector3 startDragPoint, startDragPos;
	int dragThreshold = 20;
	bool mightDrag, isDragging;

	public PlaygroundToy[] toys { get; private set; }
	PlaygroundTray tray;

	Vector3 previousDragPoint;
	float inertia;
	float inertiaThreshold = 10f;

	Sequence introSequence;
	protected float introMoveTime = .5f;

	protected override void Awake ()
	{
		base.Awake ();

		HideHand ();

		// 2316 × 3 = 6948 units, the span after which the content repeats.
		totalWidth = tileWidth * tileCount;

		content = transform.Find("Content");
		waterfall = content.Find("Waterfalls");
		tray = transform.Find("Tray").GetComponent<PlaygroundTray>();
		contentButton = content.GetComponent<tk2dUIItem>();

		toys = content.GetComponentsInChildren<PlaygroundToy>();
        introCover.SetActive(false);

		// Both loops run until StopContent; LateUpdate adjusts the waterfall loop's volume.
		BraviRix.instance.PlaySoundLooping("ambient_playground", BraviRixSFX.Game_Playground, 1f, 0f, 1f);
		BraviRix.instance.PlaySoundLooping("waterfall_playground_loop", BraviRixSFX.Game_Playground, .25f, 0f, 1f);
	}

	protected override void OnEnable ()
	{
		base.OnEnable ();
		// Awake has already found contentButton and toys by the time these subscriptions run.
		contentButton.OnDown += StartDrag;
		contentButton.OnRelease += StopDrag;

		foreach (var toy in toys) {
			// Toys get a threshold one unit lower than the content's.
			toy.dragThreshold = dragThreshold-1;
			toy.OnDaldedorRemoved += HandleDaldedorRemoved;
		}
	}

	protected override void OnDisable ()
	{
		base.OnDisable ();
		contentButton.OnDown -= StartDrag;
		contentButton.OnRelease -= StopDrag;

		foreach (var toy in toys) {
			toy.OnDaldedorRemoved -= HandleDaldedorRemoved;
		}
	}

	void LateUpdate () 
	{
		Vector3 contentPos;
		if (isDragging)
		{
			Vector3 dragPoint = Camera.main.ScreenToWorldPoint(contentButton.Touch.position);
			// The content keeps its starting offset and moves by the finger's world-space delta
			// since the press.
			contentPos = startDragPos + (dragPoint - startDragPoint);

			// Horizontal speed in world units per second, kept for the glide after release.
			inertia = (dragPoint.x - previousDragPoint.x) / Time.deltaTime;
			previousDragPoint = dragPoint;

			RestartIdleVO();
		}
		else
		{
			contentPos = content.localPosition;

			// Move side to side
			if (Mathf.Abs(inertia) > inertiaThreshold)
			{
				contentPos.x += inertia * Time.deltaTime;
				// At 60 fps the factor is about 0.09, so inertia shrinks roughly 9% per frame
				// until it drops under 10.
				inertia = Mathf.Lerp(inertia, 0, Time.deltaTime * 5.5f);
			}
			else
			{
				// When there is no drag and no glide, the content drifts left at the tray's speed.
				contentPos.x -= tray.sideScrollSpeed * Time.deltaTime;
			}
		}

		// Remove movement in other axis
		contentPos.y = 0;
		contentPos.z = 0;
		content.localPosition = contentPos;
		
		Vector3 localContentPos = content.localPosition;
		// Keeps x within ±totalWidth, for example 7000 becomes 52.
		while (localContentPos.x > totalWidth)
			localContentPos.x -= totalWidth;
		while (localContentPos.x < -totalWidth)
			localContentPos.x += totalWidth;
		content.localPosition = localContentPos;

		Vector3 pos;
		Vector3 posWithDistanceFromCenter;
		foreach (Transform child in content)
		{
			pos = child.position;

			posWithDistanceFromCenter = pos;
			if (pos.x >= 0) posWithDistanceFromCenter.x -= totalWidth;
			else posWithDistanceFromCenter.x += totalWidth;

			// A child moves by a full totalWidth when that brings it nearer world x = 0. For
			// example, a child at 5000 jumps to −1948, which is what makes the strip seamless.
			if (Mathf.Abs(posWithDistanceFromCenter.x) < Mathf.Abs(pos.x))
				child.position = posWithDistanceFromCenter;

			// Hide unused toys behind backdrop
			if (isContentStarted && !child.name.Contains("Background")) 
			{
				// Once content has started, children outside ±2000 are deactivated; Background
				// children always stay active.
				child.gameObject.SetActive(Mathf.Abs(child.position.x) < 2000);
			}
			else
			{
				child.gameObject.SetActive(true);
			}

		}

		if (mightDrag) {
			Vector3 dragPoint = Camera.main.ScreenToWorldPoint(contentButton.Touch.position);

			// Compares squared 2D distances, ignoring z: a 20-unit threshold becomes 400.
			if (((Vector2)(dragPoint - startDragPoint)).sqrMagnitude > Mathf.Pow(dragThreshold, 2)) {
				mightDrag = false;
				isDragging = true;
			}
		}

		if (isContentStarted) {
			Vector3 waterfallOffset = waterfall.position - transform.position;
			// Volume falls linearly with the waterfall's x distance from this object, for example
			// 1500 gives 0.5 and 3000 gives 0.
			float volume = 1 - Mathf.Abs(waterfallOffset.x) / 3000;
			BraviRix.instance.SetSoundLoopingVolume("waterfall_playground_loop", BraviRixSFX.Game_Playground, volume);
		}
	}

	protected override void SetupComplete ()
	{
		base.SetupComplete ();

		if (ShouldShowIntro())
		{
			EventController.Instance.HideBackButton(false);
            EventController.Instance.HideEggButton(false);
        }
	}

	protected override void StartContent ()
	{
		base.StartContent ();

		RestartIdleVO();
	}

	protected override void StopContent ()
	{
		base.StopContent ();

		StopIdleVO();

		BraviRix.instance.StopSoundLooping("ambient_playground", BraviRixSFX.Game_Playground);
		BraviRix.instance.StopSoundLooping("waterfall_playground_loop", BraviRixSFX.Game_Playground);
	}

	public void RestartIdleVO()
	{
		// Starting by name lets StopCoroutine(string) stop it. Calling this on every drag frame
		// pushes the eight-second prompt back until dragging stops.
		StopCoroutine("IdleVORoutine");
		StartCoroutine("IdleVORoutine");
	}

	void StopIdleVO()
	{
		StopCoroutine("IdleVORoutine");
	}

	IEnumerator IdleVORoutine()
	{
		// The intro flag is checked only at the top of each pass, so a pass already waiting can
		// still finish.
		while (!isShowingIntro)
		{
			yield return new WaitForSeconds(8);	
			// The prompt is skipped if another voice clip is playing; otherwise the routine waits
			// for the clip to end before counting again.
			if (!BraviRix.instance.IsAnyVOPlaying())
			{
				BraviRix.instance.PlayVO("playground_08", BraviRixVO.Game_Playground, 1, 0, false);
				yield return BraviRix.instance.WaitForBraviRixVOComplete();
			}
		}
	}

	void HideHand()
	{
		hand.gameObject.SetActive(false);
	}
	void ShowHand()
	{
		hand.gameObject.SetActive(true);
	}

	protected override void LoadIntro ()
	{	
		base.LoadIntro ();
		// isShowingIntro blocks StartDrag and ends the idle prompt loop.
		isShowingIntro = true;
        introCover.SetActive(true);
    }

	protected override void HandleIntroHostDone ()
	{
		StartCoroutine("IntroRoutine");
	}

	protected override void HideIntro (bool revealButtons=true)
	{
        introCover.SetActive(false);
        StopCoroutine("IntroRoutine");
		HideHand();
		// Kill(false) stops the sequence without running its remaining callbacks, so the tray is
		// reset explicitly next.
		if (introSequence != null) introSequence.Kill(false);

		tray.introPlaying = false;
		tray.ResetAfterIntro();

		base.HideIntro (revealButtons);
	}

	IEnumerator IntroRoutine ()
	{
		tray.introPlaying = true;

		// Move one toy into a stall

		BraviRix.instance.PlayVO("playground_02", BraviRixVO.Game_Playground, 1, 0, false);
		// The wait is taken before the animation starts, so voice and hand motion play together
		// and the routine waits for both.
		var voYield = BraviRix.instance.WaitForBraviRixVOComplete();

		ShowHand();

		tk2dUIItem item = tray.GetItemForIntro();
		// The tray item's name must equal a DaldedorID member. Enum.Parse throws otherwise.
		DaldedorID id = (DaldedorID)System.Enum.Parse(typeof(DaldedorID), item.name);
		// The item's screen position stands in for a touch so the tray can run its normal drag
		// with the hand.
		Vector2 fakeTouchPos = Camera.main.WorldToScreenPoint(item.transform.position);

		var itemPos = item.transform.position;
		itemPos.z = hand.position.z;
		hand.position = itemPos;

		var spotPos = introSpot.transform.position;
		spotPos.z = hand.position.z;

		tray.StartDraggingItem(item, fakeTouchPos, hand);
		

		introSequence = DOTween.Sequence();
		introSequence.AppendInterval(.5f);
		introSequence.AppendCallback(delegate {
			tray.introItemMoved = true;
		});
		introSequence.Append(hand.DOMove(spotPos, 1f).SetEase(Ease.InOutQuad));
		introSequence.AppendInterval(.5f);
		introSequence.AppendCallback(HideHand);
		introSequence.AppendCallback(tray.StopDragging);

		yield return introSequence.WaitForCompletion();

		yield return voYield;

		BraviRix.instance.PlayVO("playground_03", BraviRixVO.Game_Playground, 1, 0, false);
		voYield = BraviRix.instance.WaitForBraviRixVOComplete();

		spotPos = introSpot.transform.position;
		spotPos.z = hand.position.z;
		hand.position = spotPos;
		// The second demo drags the piece back to 256 units right of the first item's start.
		itemPos.x += 256;

		fakeTouchPos = Camera.main.WorldToScreenPoint(spotPos);
		ShowHand();

		introSequence = DOTween.Sequence();
		introSequence.AppendInterval(.5f);
		introSequence.AppendCallback(()=>introSpot.RemoveDaldedor(false));
		// Removing from the spot first and then dragging from it matches what
		// HandleDaldedorRemoved does for a real touch.
		introSequence.AppendCallback(()=>tray.StartDraggingDaldedorFromSpot(id, introSpot, fakeTouchPos, hand));
		introSequence.Append(hand.DOMove(itemPos, 1f).SetEase(Ease.InOutQuad));
		introSequence.AppendInterval(.5f);
		introSequence.AppendCallback(HideHand);
		introSequence.AppendCallback(tray.StopDragging);

		yield return introSequence.WaitForCompletion();
		
		yield return voYield;

		// Show that things are scrolling

		Vector3 handPos = Vector3.left * 1000;
		handPos.z = hand.position.z;
		hand.position = handPos;

		introSequence = DOTween.Sequence();
		introSequence.AppendInterval(1f);
		introSequence.AppendCallback(ShowHand);
		introSequence.AppendInterval(.5f);

		// Duration(true) gives the sequence's current end, so content and hand tweens inserted
		// there run in parallel. They move +2000 over 3 s, then −2000 back.
		float duration = introSequence.Duration(true);
		introSequence.Insert(duration, content.DOMoveX(2000, 3).SetRelative(true).SetEase(Ease.InOutQuad));
		
		introSequence.Insert(duration, hand.DOMoveX(2000, 3).SetRelative(true).SetEase(Ease.InOutQuad));
		
		introSequence.AppendInterval(.5f);

		duration = introSequence.Duration(true);

		introSequence.Insert(duration, hand.DOMoveX(-2000, 3).SetRelative(true).SetEase(Ease.InOutQuad));
		introSequence.Insert(duration, content.DOMoveX(-2000, 3).SetRelative(true).SetEase(Ease.InOutQuad));
		introSequence.AppendInterval(.5f);
		introSequence.AppendCallback(HideHand);

		BraviRix.instance.PlayVO("playground_04", BraviRixVO.Game_Playground, 1, 0, false);
		voYield = BraviRix.instance.WaitForBraviRixVOComplete();

		yield return introSequence.WaitForCompletion();

		yield return voYield;

		BraviRix.instance.PlayVO("playground_05", BraviRixVO.Game_Playground, 1, 0, false);
		yield return BraviRix.instance.WaitForBraviRixVOComplete();

		tray.introPlaying = false;
		// tray.introPlaying is cleared before IntroComplete, just as HideIntro does when the intro
		// is cut short.
		IntroComplete();

	}

	void StartDrag () {
		// Presses during the intro never arm a drag.
		if (isShowingIntro) return;
		
		mightDrag = true;
		startDragPos = content.localPosition;
		startDragPoint = Camera.main.ScreenToWorldPoint(contentButton.Touch.position);

		previousDragPoint = startDragPoint;
		// Zeroing inertia makes a new touch stop any glide at once.
		inertia = 0;
	}

	void StopDrag () {
		// inertia keeps its last dragging value, so the content glides after release.
		isDragging = false;
		mightDrag = false;
	}

	void HandleDaldedorRemoved (PlaygroundDaldedorSpot spot, DaldedorData data) {
		// Cancels the content drag so the tray's drag of the removed piece takes over from the
		// spot's screen position.
		StopDrag();
		Vector2 fakePos = Camera.main.WorldToScreenPoint(spot.transform.position);
		tray.StartDraggingDaldedorFromSpot(data.id, spot, fakePos, null);
	}
}
