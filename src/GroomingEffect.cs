/*
 * Mud and lint grooming effects and the bubbles and drips they spawn. GroomingEffect resets per
 * effect id, wobbles, shrinks away with ScaleHide, and spawns three Bubble objects around itself.
 * Each Bubble either counts down to make water drops from the shared pool or waits for its
 * BubblePop animation and then destroys itself. Both removal paths decrement
 * GroomingGame.effectCount and call CheckStageProgress.
 */
using UnityEngine;
using DG.Tweening;
using tk2dRuntime.TileMap;
using FateGames;

public class Bubble : MonoBehaviour {
	public float drip									= 0;
	public float pop									= 0;
	public float dripDelay								= 0;

	Sequence 											sequence;
	GroomingEffect 										effect;
	public FateSprite 									alignSprite;

	public FateAnimator 								animator;
	/// <summary>
	/// When a GroomingEffect is on the same object, drips are delegated to it. The completion
	/// handler subscribed here is removed in OnDestroy.
	/// </summary>
	void Awake () {
		effect											= GetComponent<GroomingEffect>();
		animator										= GetComponent<FateAnimator>();

		if (animator)
			animator.AnimationCompleted					+= HandleAnimationCompleted;

		Reset();
	}

	void OnDestroy() {
		if (animator)
			animator.AnimationCompleted					-= HandleAnimationCompleted;
	}

	void Reset() {
		drip											= 0;
		pop												= 1;
	}

	// Update is called once per frame
	void Update () {
		// Only drip bubbles, which AddBubbles sets to drip 1, count down. Each time dripDelay
		// falls below zero, one drop is made and a new 2–4 second wait begins.
		if (drip > 0) {

			dripDelay									-= Time.deltaTime;
			if (dripDelay < 0) {

				if (effect)
					effect.Drip();
				else
					Drip();

				dripDelay								= Random.Range(2f, 4f);
			}
		}
	}

	void Drip() {
		WaterDrop waterDrop								= WaterDrop.GetFreeDrop();
		
		if (waterDrop) {
			waterDrop.gameObject.SetActive(true);
			waterDrop.transform.position				= transform.position;
			waterDrop.Drop();
			dripDelay									= 0;
		}
	}

	public void Wobble() {
		float idleDuration								= 0.15f;
		Vector3 originalScale							= transform.localScale;

		// A wobble that is still playing is left alone, so repeated calls don't stack or record a
		// squashed scale as the rest scale. From (1,1) the scale goes to (1.2,0.8), then
		// (0.8,1.2), then back, 0.15 s per step.
		if (sequence != null) {
			
			if (sequence.IsPlaying())
				return;
			
			sequence.Kill();
		}

		
		sequence										= DOTween.Sequence();
		sequence.Append(transform.DOScale(new Vector3(originalScale.x * 1.2f, originalScale.y * 0.8f, 1), idleDuration));
		sequence.Append(transform.DOScale(new Vector3(originalScale.x * 0.8f, originalScale.y * 1.2f, 1), idleDuration));
		sequence.Append(transform.DOScale(originalScale, idleDuration));
		sequence.Play();
	}
	

	private void HandleAnimationCompleted(FateAnimator fateAnimator, FateSequenceData sequence) {

		if (sequence.name == "BubblePop") {

			// The search includes this bubble, so a length of 1 means it is the last one under the
			// parent. The parent then gets the shower drip setup before this bubble is destroyed
			// and counted off.
			Bubble[] siblings							= transform.parent.GetComponentsInChildren<Bubble>();
			if (siblings.Length == 1) 						GroomingGame.daldedor.SetupShowerDrip(gameObject.transform.parent.gameObject, alignSprite);

			DestroyImmediate (gameObject);
			GroomingGame.effectCount--;
			GroomingGame.CheckStageProgress();
		}
	}
}

public class GroomingEffect : MonoBehaviour {
	public EffectID 									id;
	public Daldedor_Grooming 							daldedor;
	public FateSprite 									alignSprite;

	public FateAnimator									rigAnimator;
	public FateAnimator 								animator;
	
	Sequence 											sequence;
	public float										progress;

	public float drip;

	void Awake () {
		Reset();
	}

	public void Reset () {
		Collider2D										collider = GetComponent<Collider2D>();
		progress										= 1;
		// Progress returns to 1 for every id, but only mud and lint restore scale, collider and
		// active state. Mud goes back to full size, and lint gets a new random size.
		switch (id) {
			
			case EffectID.mud:
				transform.localScale						= Vector3.one;

				if (collider)
					collider.enabled						= true;

				gameObject.SetActive(true);	
			break;

			case EffectID.lint:
				RandomScale();

				if (collider)
					collider.enabled						= true;

				gameObject.SetActive(true);	
				
			break;

		}

	
	}

	public void RandomScale() {
		float scale;
		
		// The integer Range excludes 3, so one call in three picks 0.5–1 and the others pick
		// 0.5–0.75.
		if (Random.Range(0, 3) == 0)
			scale										= Random.Range(0.5f, 1f);
		else
			scale										= Random.Range(0.5f, 0.75f);
		
		transform.localScale							= new Vector3(scale, scale, 1);
	}
	
	public bool Animating() {
		if (sequence != null && sequence.IsPlaying())
			return true;
		
		return false;
	}

	public void Wobble() {
		float idleDuration								= 0.15f;
		Vector3 originalScale							= transform.localScale;

		if (sequence != null) {
			
			if (sequence.IsPlaying())
				return;
			
			sequence.Kill();
		}

		
		sequence										= DOTween.Sequence();
		sequence.Append(transform.DOScale(new Vector3(originalScale.x * 1.2f, originalScale.y * 0.8f, 1), idleDuration));
		sequence.Append(transform.DOScale(new Vector3(originalScale.x * 0.8f, originalScale.y * 1.2f, 1), idleDuration));
		sequence.Append(transform.DOScale(originalScale, idleDuration));
		sequence.Play();
	}

	public void ScaleHide() {
		float duration									= 0.5f;
		// Killing old tweens keeps a running show tween from fighting the shrink. The collider is
		// disabled at once so the effect takes no more hits while it shrinks.
		transform.DOKill();
		transform.DOScale(Vector3.zero, duration).SetEase(Ease.InBack).OnComplete(ScaleHide_Complete);
		GetComponent<BoxCollider2D>().enabled = false;
	}

	void ScaleHide_Complete() {
		gameObject.SetActive(false);
		GroomingGame.effectCount -= 1;
		GroomingGame.CheckStageProgress();
		print ("EFFECTS: " + GroomingGame.effectCount);
	}

	public void ScaleShow() {
		float duration									= 2f;
		animator.alpha = 1;
		transform.localScale 							= Vector3.zero;
		transform.DOScale(Vector3.one, duration).SetEase(Ease.OutBack);
	}

	public void AddBubbles(bool waterDrips = false, FateSprite fateSprite = null) {
		int bubbleCount 								= 3;
		float baseDistance								= 100;
		float size 										= 0.5f;

		for (int i = 0; i < bubbleCount; i++) {
			Bubble bubble;
			if (waterDrips)
				bubble									= Instantiate(GroomingGame.instance.dripPrefab).GetComponent<Bubble>();
			else {

				bubble									= Instantiate(GroomingGame.instance.bubblePrefab).GetComponent<Bubble>();
				bubble.GetComponent<FateAnimator>().Play("BubbleIdle", FateLoopType.Loop);
			}

			bubble.transform.SetParent(transform.parent);
			bubble.transform.position					= transform.position;
			// Each bubble grows from zero to a size of 0.25–0.5 over 0.5, 0.75 and then 1 s. The
			// switch places them in a triangle scaled by that size: size 0.4 puts bubble 0 40 up
			// and bubble 1 40 right and 20 down.
			size										= Random.Range(0.25f, 0.5f);
			bubble.transform.localScale					= Vector3.one * size;
			bubble.transform.DOScale(Vector3.zero, 0.5f + (i * 0.25f)).SetEase(Ease.OutBack).From();

			bubble.alignSprite 							= fateSprite;
			
			switch (i) {
				
				case 0:
					bubble.transform.position		+= new Vector3(0, baseDistance * size, 0);
				break;
			
				case 1:
					bubble.transform.position		+= new Vector3(baseDistance * size, -baseDistance * size / 2, 0);
				break;
				
				case 2:
					bubble.transform.position		+= new Vector3(-baseDistance * size, -baseDistance * size / 2, 0);
				break;
			}

			if (waterDrips) {
				bubble.pop							= 0;
				bubble.drip							= 1;
				// A random first wait staggers the drips of the three bubbles.
				bubble.dripDelay					= Random.Range(0.25f, 4f);
			}
		}
	}

	public void Drip() {
		if (daldedor.jumpingIn) return;

		WaterDrop waterDrop								= WaterDrop.GetFreeDrop();
		
		if (waterDrop) {
			waterDrop.gameObject.SetActive(true);
			waterDrop.transform.position				= transform.position + new Vector3(0, -50f, 0);
			waterDrop.Drop();
		}
	}

	/// <summary>
	/// Once this is called, each completed animation restarts the animator and drops one drop 50
	/// units below the effect. No drop is made while the character is jumping in or while the pool
	/// has no free drop.
	/// </summary>
	public void SetAnimationHandler() {
		if(animator)
			animator.AnimationCompleted					+= HandleAnimationCompleted;
	}

	void OnDestroy() {
		if (animator)
			animator.AnimationCompleted					-= HandleAnimationCompleted;
	}

	void HandleAnimationCompleted(FateAnimator fateAnimator, FateSequenceData sequence) {
		animator.Play();
		Drip();
	}
}
