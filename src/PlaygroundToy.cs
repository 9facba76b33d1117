/*
 * Drives animated playground toys that carry Daldedors in child spots. Awake runs Setup, which
 * collects the button, the child spots and, if present, the Fate animator with one placeholder
 * layer per spot. OnEnable then subscribes, Start resets and idles, and LateUpdate moves each spot
 * onto its placeholder sprite so occupants ride the animation. Tapping the toy runs Action, and
 * pressing an occupied spot then dragging past a threshold removes its occupant. Floaty bobs,
 * MerryGoRound spins with a decaying time scale, and Sandbox and Slide step through sequences on a
 * random timer while occupied.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class PlaygroundToy : MonoBehaviour {
	protected tk2dUIItem button;
	protected FateAnimator fateAnimator;
	protected List<FateSprite[]> placeholders;
	/// <summary>
	/// False once the toy is 2000 or more units from x=0; subclasses and UpdateSpots then skip
	/// their per-frame animation work.
	/// </summary>
	protected bool shouldUpdateAnimation = true;

	[HideInInspector]
	public int dragThreshold = 20;

	/// <summary>
	/// Filled in Setup from child order; placeholders[i] belongs to spots[i].
	/// </summary>
	public PlaygroundDaldedorSpot[] spots { get; private set; }

	public event Action<PlaygroundDaldedorSpot, DaldedorData> OnDaldedorRemoved = delegate {};

	void Awake() {
		Setup();
	}

	void OnEnable() {
		button.OnClick += HandleButton;

		if(fateAnimator != null) {
			fateAnimator.AnimationCompleted += HandleAnimationCompleted;
			fateAnimator.AnimationEventTriggered += HandleAnimationTrigger;
		}

		foreach(var spot in spots) {
			spot.OnDaldedorAdded += HandleDaldedorAdded;
			spot.OnDaldedorRemoved += HandleDaldedorRemoved;
		}
	}

	void OnDisable() {
		button.OnClick -= HandleButton;

		if(fateAnimator != null) {
			fateAnimator.AnimationCompleted -= HandleAnimationCompleted;
			fateAnimator.AnimationEventTriggered -= HandleAnimationTrigger;
		}

		foreach(var spot in spots) {
			spot.OnDaldedorAdded -= HandleDaldedorAdded;
			spot.OnDaldedorRemoved -= HandleDaldedorRemoved;
		}
	}

	void Start() {
		ResetToDefault();
		Idle();
	}

	protected virtual void Update() {
		// Recomputed each frame before subclasses read it in their Update overrides.
		shouldUpdateAnimation = Mathf.Abs(transform.position.x) < 2000f;

		if(mightDragDaldedor) {
			var pos = Camera.main.ScreenToWorldPoint(mightDragButton.Touch.position);
			// Compared squared to avoid a square root; with the default threshold of 20, a move of
			// more than 20 units (squared distance over 400) counts as a drag.
			if(((Vector2)(pos - startDragDaldedorPos)).sqrMagnitude > Mathf.Pow(dragThreshold, 2)) {
				if(mightDragSpot != null) {
					// RemoveDaldedor broadcasts, so HandleDaldedorRemoved unsubscribes the spot's
					// press handlers and forwards the event to this toy's listeners.
					mightDragSpot.RemoveDaldedor();
				}
				// Cleared so one press removes at most one occupant.
				mightDragDaldedor = false;
			}
		}
	}

	protected virtual void LateUpdate() {
		UpdateSpots();
	}

	protected virtual void Setup() {
		button = GetComponent<tk2dUIItem>();
		// Presses on child items, including the spot buttons, also register on the toy's own
		// button.
		button.registerPressFromChildren = true;

		spots = GetComponentsInChildren<PlaygroundDaldedorSpot>();

		var fateTransform = transform.Find("Fate");
		if(fateTransform != null) {
			fateAnimator = fateTransform.GetComponent<FateAnimator>();
			fateAnimator.transform.SetLocalPosZ(-fateAnimator.currentSequence.layers.Length);

			placeholders = new List<FateSprite[]>();

			// Layers are named daldedorPlaceholder for a single spot and daldedorPlaceholder1, 2 and
			// so on for several; placeholders[i] must line up with spots[i] in child order.
			for(int i = 0, c = spots.Length; i < c; i++) {
				string layerName = "daldedorPlaceholder";
				if(c > 1) {
					layerName += i + 1;
				}
				var sprites = fateAnimator.GetLayerSprites(layerName);
				placeholders.Add(sprites);

				foreach(var sprite in sprites) {
					sprite.colorMode = FateSpriteColorMode.OverrideAlpha;
					// The placeholders become invisible anchors; UpdateSpots still reads their
					// positions and rotations.
					sprite.color = sprite.color.WithAlpha(0f);
				}
			}
		}
	}

	protected virtual void ResetToDefault() { }

	protected void UpdateSpots() {
		// When this returns early, spots keep the last pose they were given.
		if(!shouldUpdateAnimation) {
			return;
		}

		// Without an animator no placeholders exist, so there is nothing to follow.
		if(fateAnimator == null) {
			return;
		}

		for(int i = 0, c = spots.Length; i < c; i++) {
			var spot = spots[i];
			var spriteList = placeholders[i];

			foreach(var sprite in spriteList) {
				// The first active sprite in the layer sets the pose; if none is active, the spot
				// stays where it was.
				if(sprite.gameObject.activeSelf) {
					spot.transform.position = sprite.transform.position;
					spot.transform.localRotation = Quaternion.Euler(0f, 0f, sprite.GetRotation());
					break;
				}
			}
		}
	}

	protected virtual void Idle() { }
	protected virtual void Action() { }
	protected virtual void HandleButton() {
		Action();
	}
	protected virtual void HandleAnimationCompleted(FateAnimator fateAnimator, FateSequenceData sequence) { }
	protected virtual void HandleAnimationTrigger(FateAnimator fateAnimator, FateSequenceData sequence, FateTriggerData trigger) { }
	protected virtual void HandleDaldedorAdded(PlaygroundDaldedorSpot spot, DaldedorData daldedorData, bool doAction) {
		var analyticsData = new Dictionary<string, object>();
		analyticsData.Add("Daldedor", daldedorData.name);
		var parentToy = spot.GetComponentInParent<PlaygroundToy>();
		if(parentToy != null) {
			analyticsData.Add("Spot", parentToy.name);
		}
		AnalyticsManager.TrackAction("DaldedorAddedToPlayground", analyticsData);

		// Press handlers are attached only while the spot holds a Daldedor; HandleDaldedorRemoved
		// detaches them.
		spot.button.ManuallySetParent(button);

		spot.button.OnDownUIItem += HandleSpotDown;
		spot.button.OnReleaseUIItem += HandleSpotRelease;

		if(doAction) {
			Action();
		}
	}
	protected virtual void HandleDaldedorRemoved(PlaygroundDaldedorSpot spot, DaldedorData daldedorData) {
		spot.button.OnDownUIItem -= HandleSpotDown;
		spot.button.OnReleaseUIItem -= HandleSpotRelease;

		OnDaldedorRemoved(spot, daldedorData);
	}

	bool mightDragDaldedor;
	tk2dUIItem mightDragButton;
	PlaygroundDaldedorSpot mightDragSpot;
	Vector3 startDragDaldedorPos;

	/// <summary>
	/// Records where the press started, in world space, so Update can measure the drag from it.
	/// </summary>
	void HandleSpotDown(tk2dUIItem spotItem) {
		mightDragDaldedor = true;

		mightDragButton = spotItem;

		mightDragSpot = spotItem.GetComponent<PlaygroundDaldedorSpot>();

		startDragDaldedorPos = Camera.main.ScreenToWorldPoint(mightDragButton.Touch.position);
	}

	/// <summary>
	/// Ending the press before the threshold is crossed cancels the pending drag.
	/// </summary>
	void HandleSpotRelease(tk2dUIItem spotItem) {
		mightDragDaldedor = false;

		mightDragButton = null;
		mightDragSpot = null;
	}
}

public class PlaygroundToy_Floaty : PlaygroundToy {
	/// <summary>
	/// Child transform moved up and down; its local y is replaced each frame.
	/// </summary>
	Transform floaty;
	float amplitude = 0.5f;
	float speed = 2f;
	float time;
	float maxY = 50f;
	DG.Tweening.Tweener amplitudeTween;
	DG.Tweening.Tweener speedTween;

	Vector2 idleAmplitude = new Vector2(0.1f, 0.2f);
	Vector2 idleSpeed = new Vector2(4f, 6f);
	Vector2 actionAmplitude = new Vector2(0.8f, 1f);
	Vector2 actionSpeed = new Vector2(8f, 10f);

	ParticleSystem particles;

	protected override void Setup() {
		base.Setup();

		floaty = transform.Find("Floaty");

		particles = transform.Find("Particles").GetComponent<ParticleSystem>();
	}

	protected override void ResetToDefault() {
		base.ResetToDefault();

		amplitude = UnityEngine.Random.Range(idleAmplitude.x, idleAmplitude.y);
		speed = UnityEngine.Random.Range(idleSpeed.x, idleSpeed.y);
	}

	protected override void Update() {
		base.Update();

		// Phase advances even when animation is skipped, so the bob resumes in step.
		time += Time.deltaTime * speed;

		if(!shouldUpdateAnimation) {
			return;
		}

		var pos = floaty.localPosition;
		// Offset is sin(time) times 50 times amplitude; for example, amplitude 0.5 swings between
		// -25 and +25.
		pos.y = Mathf.Sin(time) * maxY * amplitude;
		floaty.localPosition = pos;
	}

	protected override void Idle() {
		base.Idle();

		var duration = 3f;

		// The old tween is killed so two tweens never write the same field at once.
		if(amplitudeTween != null) amplitudeTween.Kill();
		amplitudeTween = DG.Tweening.DOTween.To(() => amplitude, (x) => amplitude = x, UnityEngine.Random.Range(idleAmplitude.x, idleAmplitude.y), duration);
		amplitudeTween.SetEase(DG.Tweening.Ease.InOutQuad);

		if(speedTween != null) speedTween.Kill();
		speedTween = DG.Tweening.DOTween.To(() => speed, (x) => speed = x, UnityEngine.Random.Range(idleSpeed.x, idleSpeed.y), duration);
		speedTween.SetEase(DG.Tweening.Ease.InOutQuad);
	}

	protected override void Action() {
		particles.Play();
		BraviRix.instance.PlaySound("water_playground_ui", BraviRixSFX.Game_Playground);

		// sin(PI) is 0, so the bob restarts from the centre line and then heads downward with the
		// larger action amplitude and speed.
		time = Mathf.PI;
		amplitude = UnityEngine.Random.Range(actionAmplitude.x, actionAmplitude.y);
		speed = UnityEngine.Random.Range(actionSpeed.x, actionSpeed.y);

		// Idle then eases amplitude and speed back into the idle ranges over 3 seconds.
		Idle();
	}
}

public class PlaygroundToy_MerryGoRound : PlaygroundToy {
	public float spinTimeScale = 1f;
	DG.Tweening.Tweener tween;

	protected override void Setup() {
		base.Setup();
	}

	protected override void ResetToDefault() {
		base.ResetToDefault();

		// A looping animation with time scale 0 holds still until Action speeds it up.
		fateAnimator.Play("Scrub", FateLoopType.Loop);
		spinTimeScale = 0f;
	}

	protected override void Update() {
		base.Update();

		if(!shouldUpdateAnimation) {
			return;
		}

		// Applied every frame, because the tween only changes the field.
		fateAnimator.timeScale = spinTimeScale;
	}

	protected override void Action() {
		spinTimeScale = 4f;

		if(tween != null) {
			tween.Kill();
		}

		// Each tap restarts at 4 and eases to 0 over 2 seconds; InQuad makes the slowdown start
		// gently and steepen toward the end.
		tween = DG.Tweening.DOTween.To(() => spinTimeScale, (x) => spinTimeScale = x, 0f, 2f).SetEase(DG.Tweening.Ease.InQuad);

		BraviRix.instance.PlaySound("carousel_playground_ui", BraviRixSFX.Game_Playground);
	}

	protected override void Idle() {
		base.Idle();
	}
}

public class PlaygroundToy_Sandbox : PlaygroundToy {
	/// <summary>
	/// Stays at the maximum until Idle, called from Start, sets a real delay.
	/// </summary>
	float timeUntilAction = float.MaxValue;
	ParticleSystem particles;

	protected override void Setup() {
		base.Setup();

		if(transform.Find("Particles") != null) {
			particles = transform.Find("Particles").GetComponent<ParticleSystem>();
		}
	}

	protected override void ResetToDefault() {
		base.ResetToDefault();

		fateAnimator.SetSequence("Walk1");
		fateAnimator.currentSequenceTime = fateAnimator.currentSequence.duration;
	}

	protected override void Update() {
		base.Update();

		if(!shouldUpdateAnimation) {
			return;
		}

		var spot = spots[0];

		// Counts down only while the first spot is occupied.
		if(spot.occupied && timeUntilAction > 0f) {
			timeUntilAction -= Time.deltaTime;

			if(timeUntilAction < 0f) {
				Action();
			}
		}
	}

	protected override void Idle() {
		base.Idle();

		// The integer overload excludes the upper bound, so the delay is 4, 5, 6 or 7 seconds.
		timeUntilAction = UnityEngine.Random.Range(4, 8);
	}

	protected override void Action() {
		if(particles != null) {
			particles.Play();
			BraviRix.instance.PlaySound("sand_playground_ui", BraviRixSFX.Game_Playground);
			BraviRix.instance.PlaySound("sand_walking", BraviRixSFX.Game_Playground);
		}

		// Particles and sounds above still play when an animation is already running; only the
		// sequence step is skipped.
		if(fateAnimator.IsPlaying()) {
			return;
		}

		// Walk1 to Walk4 play in a cycle, one step per Action.
		switch(fateAnimator.currentSequence.name) {
			case "Walk1":
				fateAnimator.Play("Walk2");
				break;
			case "Walk2":
				fateAnimator.Play("Walk3");
				break;
			case "Walk3":
				fateAnimator.Play("Walk4");
				break;
			case "Walk4":
				fateAnimator.Play("Walk1");
				break;
		}

		Idle();
	}

	protected override void HandleAnimationCompleted(FateAnimator fateAnimator, FateSequenceData sequence) {}

	/// <summary>
	/// Animation triggers named FlipRight and FlipLeft turn the occupant to match the walk.
	/// </summary>
	protected override void HandleAnimationTrigger(FateAnimator fateAnimator, FateSequenceData sequence, FateTriggerData trigger) {
		var spot = spots[0];
		if(spot.occupied) {
			if(trigger.name == "FlipRight" && spot.occupied) {
				spot.daldedorRig.Turn(DaldedorDirection.Right);
			}
			if(trigger.name == "FlipLeft" && spot.occupied) {
				spot.daldedorRig.Turn(DaldedorDirection.Left);
			}
		}
	}

	protected override void HandleDaldedorAdded(PlaygroundDaldedorSpot spot, DaldedorData daldedorData, bool doAction) {
		// A new or departing occupant puts the sandbox back at rest on the end of Walk1.
		ResetToDefault();
		base.HandleDaldedorAdded(spot, daldedorData, doAction);
	}
	protected override void HandleDaldedorRemoved(PlaygroundDaldedorSpot spot, DaldedorData daldedorData) {
		ResetToDefault();
		base.HandleDaldedorRemoved(spot, daldedorData);
	}
}

public class PlaygroundToy_Slide : PlaygroundToy {
	float timeUntilAction = float.MaxValue;

	protected override void Setup() {
		base.Setup();
	}

	protected override void ResetToDefault() {
		base.ResetToDefault();

		fateAnimator.SetSequence("Climb");
		// Resting on the last frame of Climb means the next Action plays Slide.
		fateAnimator.currentSequenceTime = fateAnimator.currentSequence.duration;
	}

	protected override void Update() {
		base.Update();

		if(!shouldUpdateAnimation) {
			return;
		}

		var spot = spots[0];

		if(spot.occupied && timeUntilAction > 0f) {
			timeUntilAction -= Time.deltaTime;

			if(timeUntilAction < 0f) {
				Action();
			}
		}
	}

	protected override void Idle() {
		base.Idle();

		timeUntilAction = UnityEngine.Random.Range(4, 8);
	}

	protected override void Action() {
		if(fateAnimator.IsPlaying()) {
			return;
		}

		switch(fateAnimator.currentSequence.name) {
			case "Slide":
				fateAnimator.Play("Climb");
				break;
			case "Climb":
				fateAnimator.Play("Slide");

				// The integer Range returns 1 or 2, choosing one of two slide sounds.
				BraviRix.instance.PlaySound("play_slide_" + UnityEngine.Random.Range(1, 3), BraviRixSFX.Game_Playground);

				break;
		}

		Idle();
	}

	protected override void HandleAnimationCompleted(FateAnimator fateAnimator, FateSequenceData sequence) {}

	/// <summary>
	/// Triggers in the slide animation turn the occupant as it climbs and slides.
	/// </summary>
	protected override void HandleAnimationTrigger(FateAnimator fateAnimator, FateSequenceData sequence, FateTriggerData trigger) {
		var spot = spots[0];
		if(!spot.occupied) {
			return;
		}

		if(trigger.name == "FlipRight") {
			spot.daldedorRig.Turn(DaldedorDirection.Right);
		}
		if(trigger.name == "FlipLeft") {
			spot.daldedorRig.Turn(DaldedorDirection.Left);
		}
	}

	protected override void HandleDaldedorAdded(PlaygroundDaldedorSpot spot, DaldedorData daldedorData, bool doAction) {
		// Resets to the end of Climb before the base handler, which may call Action, so a new
		// occupant starts with a slide.
		ResetToDefault();
		base.HandleDaldedorAdded(spot, daldedorData, doAction);
	}
	protected override void HandleDaldedorRemoved(PlaygroundDaldedorSpot spot, DaldedorData daldedorData) {
		ResetToDefault();
		base.HandleDaldedorRemoved(spot, daldedorData);
	}
}
