/*
 * Drives a hub progress widget: a circular fill with flying particles and rays that tracks round
 * progress, and an egg that comes forward, cracks once per completed round and hatches a creature
 * after five cracks. Events from EventController enter through the Handle methods; progress flows
 * into UpdateFillPercent and ShowProgressParticles, whose last particle hides the rays and reports
 * back with RoundProgressAnimationComplete. Egg scenes run as one coroutine at a time, tracked in
 * eggRoutine, and they pause content while they play. The crack count is shared by every egg path
 * and persists in PlayerPrefs. Most tweens run on unscaled time.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;

#pragma warning disable 0414

public class EggProgressIndicator : MonoBehaviour
{
	/// <summary>
	/// Number of pooled progress particles, and also the particle count for a full 0-to-1 gain.
	/// </summary>
	private int progressParticlesPoolSize = 100;
	
	/// <summary>
	/// Seconds for the animated fill tween and the longest particle flight before distance scaling.
	/// </summary>
	private const float fillTweenTime = 1.25f;
	
	private MeshRenderer fillMask;
	private tk2dSlicedSprite fill;
	private Transform fillParticlesMask;
	
	/// <summary>
	/// Value the fill is currently drawn at, which lags behind currentProgress while the fill tween
	/// runs.
	/// </summary>
	private float fillPercent;
	/// <summary>
	/// Last progress accepted by HandleRoundProgress; particle counts are worked out from the gain
	/// over this value.
	/// </summary>
	private float currentProgress;
	private Tweener fillTweener;
	
	public GameObject[] prefabProgressParticles;
	private Transform progressParticlesHolder;
	private tk2dBaseSprite[] progressParticlesPool;
	private Sequence[] progressParticleSequences;
	/// <summary>
	/// Sequence of the most recently spawned particle; only its completion ends the progress
	/// animation.
	/// </summary>
	private Sequence latestSequence;
	/// <summary>
	/// Next pool slot to hand out; it wraps back to 0 at the pool size.
	/// </summary>
	private int progressParticlesPoolIndex;
	
	private Transform circle;
	private Transform fillParticlesHolder;
	private Transform glow;
	private SpinningRays rays;
	
	private Vector3 originalEggScale;
	private Vector3 originalEggLocalPosition;
	private Transform egg;
	private FateAnimator eggFate;
	private Transform eggGlow;
	private SpinningRays eggRays;
	private ParticleSystem[] eggParticles;
	private tk2dBaseSprite hatchFlash;
	private GameObject hatchBG;
	private tk2dBaseSprite hatchBGBack;
	private tk2dBaseSprite hatchBGZigZags;
	/// <summary>
	/// Zig-zag alpha read from the scene in SetupEgg, so the hatch background can be restored to it
	/// after fading it out.
	/// </summary>
	private float hatchBGZigZagsAlpha = 1f;
	private tk2dBaseSprite eggFade;
	private FateSprite eggGlowSprite;
	private FateSprite eggShadowSprite;
	/// <summary>
	/// Cracks needed to hatch; numCracksEarned is held to 0..5 and the value 5 means a hatch is
	/// due.
	/// </summary>
	private const int numCracksToHatch = 5;
	private int numCracksEarned;
	private float eggFadeTime = 0.5f;
	private float eggTweenTime = 0.75f;
	private float eggFadeAlpha = 0.6f;
	
	private Transform daldedorHolder;
	private DaldedorRig daldedorRig;
	
	/// <summary>
	/// Running egg coroutine; each Show method stops it before starting a new one, so only one egg
	/// scene runs at a time.
	/// </summary>
	private Coroutine eggRoutine;
	
	private tk2dUIItem eggButton;
	
	/// <summary>
	/// False while progress particles are in flight, which blocks the egg from being shown
	/// mid-animation.
	/// </summary>
	private bool allowShowEggProgress = true;
	
	/// <summary>
	/// Unity calls Awake before OnEnable, so eggFate is already assigned by SetupEgg when OnEnable
	/// subscribes to its animation events.
	/// </summary>
	private void Awake()
	{
		eggButton = GetComponent<tk2dUIItem>();
		
		// get the progress circle references
		circle = transform.Find("Circle");
		fillParticlesHolder = circle.Find("Particles");
		fillMask = circle.Find("FillMask").GetComponent<MeshRenderer>();
		fill = circle.Find("Fill").GetComponent<tk2dSlicedSprite>();
		fillParticlesMask = circle.Find("ParticleMask");
		
		// UpdateFillPercent must come after the fill and mask lookups above, because AdjustFill
		// reads them right away.
		ShowFillParticles();
		
		// reset progress
		UpdateFillPercent(0f, false);
		
		// setup particles
		SetupProgressParticles();
		
		// setup rays
		SetupRays();
		
		// setup egg
		SetupEgg();
	}
	
	private void OnEnable()
	{
		// Each subscription has a matching removal in OnDisable, so a disabled indicator stops
		// reacting to progress and egg events.
		EventController.Instance.OnIntroEgg += HandleIntroEgg;
		EventController.Instance.OnHideIntroEgg += HandleHideIntroEgg;
		EventController.Instance.OnResetProgress += HandleResetProgress;
		EventController.Instance.OnRoundProgress += HandleRoundProgress;
		EventController.Instance.OnRoundComplete += HandleRoundComplete;
		EventController.Instance.OnShowEggProgress += HandleShowEggProgress;
		eggFate.AnimationEventTriggered += HandleEggTrigger;
	}
	private void OnDisable()
	{
		EventController.Instance.OnIntroEgg -= HandleIntroEgg;
		EventController.Instance.OnHideIntroEgg -= HandleHideIntroEgg;
		EventController.Instance.OnResetProgress -= HandleResetProgress;
		EventController.Instance.OnRoundProgress -= HandleRoundProgress;
		EventController.Instance.OnRoundComplete -= HandleRoundComplete;
		EventController.Instance.OnShowEggProgress -= HandleShowEggProgress;
		eggFate.AnimationEventTriggered -= HandleEggTrigger;
	}
	
	
	// ================================================================
	// PROGRESS
	// ================================================================
	private void ResetProgress()
	{
		UpdateFillPercent(0f, false);
		currentProgress = 0f;
	}
	private void HandleResetProgress()
	{
		ResetProgress();
	}
	/// <summary>
	/// Progress that does not exceed the accepted value plays no animation and reports completion
	/// at once with the current value, so whoever waits on RoundProgressAnimationComplete still
	/// gets an answer.
	/// </summary>
	private void HandleRoundProgress(float progress, Vector3 sourcePoint)
	{
		if(currentProgress >= progress)
		{
			EventController.Instance.RoundProgressAnimationComplete(currentProgress);
			return;
		}
		
		// Only the fill and particles use the clamped percent; currentProgress below stores the
		// raw value.
		float percent = Mathf.Clamp01(progress);
		UpdateFillPercent(percent, true);
		// Runs before currentProgress is updated, because the particle count comes from the gain
		// over the old value.
		ShowProgressParticles(percent, sourcePoint);
		ShowRays();
		
		currentProgress = progress;
		
		// Reaching exactly 1 also asks for the back button to be hidden; it is revealed again at
		// the end of ShowEggRoutine.
		if(currentProgress == 1f)
		{
			EventController.Instance.HideBackButton(true);
		}
	}
	private void HandleRoundComplete()
	{
		// The count is capped at numCracksToHatch and saved before the crack scene starts, so the
		// earned crack persists even if the scene is cut short.
		numCracksEarned++;
		if(numCracksEarned >= numCracksToHatch)
		{
			numCracksEarned = numCracksToHatch;
		}
		
		SaveEggCracks();
		ShowEggCrack();
	}
	/// <summary>
	/// Showing the egg is skipped at full progress, while progress particles fly, while any voice
	/// line plays, or while the "tunes" sound plays.
	/// </summary>
	private void HandleShowEggProgress()
	{
		if(currentProgress >= 1f)
		{
			return;
		}
		
		if(!allowShowEggProgress)
		{
			return;
		}
		
		if(BraviRix.instance.IsAnyVOPlaying())
		{
			return;
		}
		
		if(BraviRix.instance.IsSoundIDPlaying("tunes"))
		{
			return;
		}
		
		ShowEgg();
	}
	// /PROGRESS
	// ================================================================
	
	// ================================================================
	// EGG
	// ================================================================
	private void HandleIntroEgg(UIManager_Hub hub)
	{
		ShowEggIntro(hub);
	}
	
	/// <summary>
	/// Cuts the intro short: it stops both intro coroutines and any egg routine, then snaps every
	/// egg, fade, glow and circle value straight to its resting state with no tweens.
	/// </summary>
	private void HandleHideIntroEgg()
	{
		LoadEggCracks();
		
		// Stopping by name works here because ShowEggIntro starts ShowEggIntroRoutine by name, and
		// that routine starts the wiggle routine by name.
		StopCoroutine("ShowEggIntroWiggleRoutine");
		StopCoroutine("ShowEggIntroRoutine");
		if(eggRoutine != null) StopCoroutine(eggRoutine);
		
		StopEggParticles(true);
		
		// Reloads the saved count first, so the resting frame shows the current number of cracks.
		eggFate.SetSequence("static_" + numCracksEarned, 0f, true, false, FateLoopType.Once);
		eggGlow.localScale = Vector3.zero;
		eggFade.color = eggFade.color.WithAlpha(0f);
		egg.localPosition = originalEggLocalPosition;
		egg.localScale = originalEggScale;
		eggGlowSprite.color = eggGlowSprite.color.WithAlpha(0f);
		eggShadowSprite.color = eggShadowSprite.color.WithAlpha(1f);
		circle.localScale = Vector3.one;
		ShowFillParticles();
		
		eggFade.gameObject.SetActive(false);
		eggRays.Pause();
		eggGlow.gameObject.SetActive(false);
		
		eggButton.enabled = true;
		EventController.Instance.ResumeContent();
	}
	
	private void HideCircle()
	{
		circle.DOKill();
		// The second SetUpdate argument makes the tween ignore Time.timeScale.
		circle.DOScale(new Vector3(0f, 0f, 1f), eggFadeTime).SetEase(Ease.InBack).SetUpdate(UpdateType.Normal, true);
	}
	private void ShowCircle()
	{
		circle.DOKill();
		circle.DOScale(Vector3.one, eggFadeTime).SetEase(Ease.OutBack).SetUpdate(UpdateType.Normal, true);
	}
	
	/// <summary>
	/// Fate trigger names containing "sfx" carry a sound id after a colon; for example a trigger
	/// named "sfx:crack" would play the sound "crack".
	/// </summary>
	private void HandleEggTrigger(FateAnimator animator, FateSequenceData sequence, FateTriggerData trigger)
	{
		if(trigger.name.Contains("sfx"))
		{
			string id = trigger.name.Split(':')[1];
			BraviRix.instance.PlaySound(id);
		}
	}
	
	private void SetupEgg()
	{
		// The count has to be loaded before the egg's static sequence is picked below, since the
		// sequence name includes it.
		LoadEggCracks();
		
		// The flash, hatch background and fade overlay live two levels up the hierarchy and start
		// hidden and fully transparent.
		hatchFlash = transform.parent.parent.Find("HatchFlash").GetComponent<tk2dBaseSprite>();
		hatchFlash.gameObject.SetActive(false);
		hatchFlash.color = hatchFlash.color.WithAlpha(0f);
		
		hatchBG = transform.parent.parent.Find("HatchBG").gameObject;
		hatchBG.SetActive(false);
		
		hatchBGBack = hatchBG.transform.Find("Back").GetComponent<tk2dBaseSprite>();
		hatchBGZigZags = hatchBG.transform.Find("ZigZags").GetComponent<tk2dBaseSprite>();
		hatchBGZigZagsAlpha = hatchBGZigZags.color.a;
		
		eggFade = transform.parent.parent.Find("EggFade").GetComponent<tk2dBaseSprite>();
		eggFade.gameObject.SetActive(false);
		eggFade.color = Color.clear;
		
		egg = transform.Find("EggHolder/Egg");
		Vector3 eggPosition = egg.position;
		// Places the egg one unit lower on z than the fade overlay; the local position is recorded
		// after this shift, so every later return to rest keeps it.
		eggPosition.z = eggFade.transform.position.z - 1f;
		egg.position = eggPosition;
		originalEggLocalPosition = egg.localPosition;
		
		eggFate = egg.Find("Fate").GetComponent<FateAnimator>();
		eggFate.SetSequence("static_" + numCracksEarned, 0f, true, false, FateLoopType.Once);
		
		eggGlowSprite = eggFate.GetLayerSprite("glow");
		// Glow starts invisible and shadow opaque; the egg routines swap these as the egg moves
		// forward and back.
		eggGlowSprite.colorMode = FateSpriteColorMode.OverrideAlpha;
		eggGlowSprite.alpha = 0f;
		eggShadowSprite = eggFate.GetLayerSprite("shadow");
		eggShadowSprite.colorMode = FateSpriteColorMode.OverrideAlpha;
		eggShadowSprite.alpha = 1f;
		
		originalEggScale = egg.localScale;
		
		eggGlow = egg.Find("Glow");
		eggRays = eggGlow.GetComponentInChildren<SpinningRays>();
		eggGlow.localScale = Vector3.zero;
		eggGlow.gameObject.SetActive(false);
		eggRays.Pause();
		
		eggParticles = egg.GetComponentsInChildren<ParticleSystem>();
		// Stops the egg's particle systems at setup without clearing them.
		StopEggParticles(false);
		
		daldedorHolder = egg.Find("Daldedor");
		daldedorHolder.gameObject.SetActive(false);
	}
	private void StartEggParticles()
	{
		foreach(ParticleSystem particleSystem in eggParticles)
		{
			particleSystem.Play();
		}
	}
	private void StopEggParticles(bool clear = false)
	{
		foreach(ParticleSystem particleSystem in eggParticles)
		{
			particleSystem.Stop();
			if(clear) particleSystem.Clear();
		}
	}
	
	private void ShowEgg()
	{
		if(eggRoutine != null) StopCoroutine(eggRoutine);
		
		eggRoutine = StartCoroutine(ShowEggRoutine(false));
	}
	private void ShowEggCrack()
	{
		if(eggRoutine != null) StopCoroutine(eggRoutine);
		
		eggRoutine = StartCoroutine(ShowEggRoutine(true));
	}
	private void ShowEggIntro(UIManager_Hub hub)
	{
		if(eggRoutine != null) StopCoroutine(eggRoutine);
		
		eggRoutine = StartCoroutine("ShowEggIntroRoutine", hub);
	}
	
	/// <summary>
	/// Plays the full egg scene. It brings the egg forward, then either plays a crack (shouldCrack)
	/// or just shows the current progress. After five cracks it hatches a creature and rebuilds a
	/// fresh egg, and then it returns everything to rest.
	/// </summary>
	private IEnumerator ShowEggRoutine(bool shouldCrack)
	{
		eggButton.enabled = false;
		
		BraviRix.instance.PlaySound("ui_egg");
		float delay = 0f;
		
		EventController.Instance.PauseContent();
		
		eggFade.gameObject.SetActive(true);
		
		// fade bg in, move egg in
		Sequence sequence = DOTween.Sequence();
		sequence.SetUpdate(UpdateType.Normal, true);
		// All parts start at time 0, so the circle shrinks, fill particles hide, the overlay fades
		// to 0.6 and the egg moves to world (0, 0, -910) at unit scale together.
		sequence.Insert(0f, circle.DOScale(new Vector3(0f, 0f, 1f), eggFadeTime).SetEase(Ease.InBack));
		sequence.InsertCallback(0f, HideFillParticles);
		sequence.Insert(0f, eggFade.DOFade(eggFadeAlpha, eggFadeTime).SetEase(Ease.InOutQuad));
		sequence.Insert(0f, egg.DOMove(Vector3.back * 910f, eggTweenTime).SetEase(Ease.InOutQuad));
		sequence.Insert(0f, egg.DOScale(Vector3.one, eggTweenTime).SetEase(Ease.InOutQuad));
		sequence.Insert(0f, eggGlowSprite.DOFade(1f, eggTweenTime).SetEase(Ease.InOutQuad));
		sequence.Insert(0f, eggShadowSprite.DOFade(0f, eggTweenTime).SetEase(Ease.InOutQuad));
		
		yield return sequence.WaitForCompletion();
		
		StartEggParticles();
		
		eggGlow.gameObject.SetActive(true);
		eggRays.Play();
		
		// scale in egg glow
		sequence = DOTween.Sequence();
		sequence.SetUpdate(UpdateType.Normal, true);
		sequence.Insert(0f, eggGlow.DOScale(Vector3.one, 0.75f).SetEase(Ease.OutBack));
		
		yield return sequence.WaitForCompletion();
		
		// determine egg vo
		string eggVOName = null;
		// A count of 5 has no case here, so a hatch plays no line in this step; "egg_07" plays
		// later in the hatch branch instead.
		switch(numCracksEarned)
		{
			case 0:
				eggVOName = "egg_01";
				break;
			case 1:
				eggVOName = "egg_03";
				break;
			case 2:
				eggVOName = "egg_04";
				break;
			case 3:
				eggVOName = "egg_05";
				break;
			case 4:
				eggVOName = "egg_06";
				break;
		}
		
		// show egg progress
		CustomYieldInstruction fateYield;
		if(shouldCrack)
		{
			// numCracksEarned was already raised by HandleRoundComplete, so after the second round
			// this plays "crack_2".
			eggFate.Play("crack_" + numCracksEarned);
			
			fateYield = eggFate.WaitForFateAnimationComplete();
			
			// The fill empties as the crack plays, so each round's progress starts from zero.
			ResetProgress();
		}
		else
		{
			eggFate.Play("progress_" + numCracksEarned);
			fateYield = eggFate.WaitForFateAnimationComplete();
		}
		
		// The voice line is waited on before the crack or progress animation, so the next step
		// starts only after both have finished.
		if(eggVOName != null)
		{
			BraviRix.instance.PlayVO(eggVOName, BraviRixVO.All);
			yield return BraviRix.instance.WaitForBraviRixVOComplete();
		}
		
		yield return fateYield;
		
		// check for hatch
		bool didHatch = false;
		CustomYieldInstruction voYield;
		// Only a count of exactly 5 hatches; on the crack path the count gets there through
		// HandleRoundComplete's cap.
		if(numCracksEarned == numCracksToHatch)
		{
			didHatch = true;
			
			// The count is zeroed and saved before the hatch plays, so a hatch cut short still
			// starts a new egg next time.
			numCracksEarned = 0;
			SaveEggCracks();
			
			DaldedorData data = LoadHatchingDaldedor();
			
			eggFate.Play("hatch");
			
			fateYield = eggFate.WaitForFateAnimationComplete();
			BraviRix.instance.PlaySound("egg_hatch_sfx");
			
			BraviRix.instance.PlayVO("egg_07", BraviRixVO.All);
			voYield = BraviRix.instance.WaitForBraviRixVOComplete();
			
			hatchFlash.gameObject.SetActive(true);
			hatchFlash.color = hatchFlash.color.WithAlpha(0f);
			sequence = DOTween.Sequence();
			sequence.SetUpdate(UpdateType.Normal, true);
			// The flash starts 0.75 s before the hatch animation ends and takes 0.5 s; with a 3 s
			// hatch it fades in from 2.25 s to 2.75 s.
			sequence.Insert(eggFate.currentSequence.duration - 0.75f, hatchFlash.DOFade(1f, 0.5f).SetEase(Ease.InQuad));
			
			yield return sequence.WaitForCompletion();
			
			yield return fateYield;
			yield return voYield;
			
			DaldedorUnlocks.UnlockDaldedor(data.id);
			
			Dictionary<string, object> contextData = new Dictionary<string, object>();
			contextData.Add("Scene", LoaderManager.Instance.currentScene.ToString());
			contextData.Add("Daldedor", data.name);
			AnalyticsManager.TrackAction("DaldedorHatched", contextData);
			
			// Holder goes to unit scale while the rig is lowered by its bounds' half-height, and
			// only then shrinks to 0.25 for the grow-in tween.
			daldedorHolder.localScale = Vector3.one;
			daldedorRig.transform.localPosition = Vector3.down * daldedorRig.animator.GetCurrentBounds().extents.y;
			
			daldedorHolder.localScale = Vector3.one * 0.25f;
			
			hatchBG.SetActive(true);
			hatchBGBack.color = hatchBGBack.color.WithAlpha(1f);
			hatchBGZigZags.color = hatchBGZigZags.color.WithAlpha(hatchBGZigZagsAlpha);
			eggFade.color = eggFade.color.WithAlpha(0f);
			
			// These loop without end (-1) and are stopped by the DOKill on the zig-zag transform
			// before the closing fade.
			hatchBGZigZags.transform.DOLocalMoveY(-800f, 12f).SetEase(Ease.Linear).SetLoops(-1).SetUpdate(UpdateType.Normal, true);
			hatchBGZigZags.transform.DOLocalMoveX(-400f, 12f).SetEase(Ease.Linear).SetLoops(-1).SetUpdate(UpdateType.Normal, true);
			
			eggFate.Play("appear");
			daldedorRig.CelebrateRegistry();
			
			// The name line uses the Registry voice set, matching the clip preloaded in
			// LoadHatchingDaldedor; each entry of voSets pairs with the same index in voNames.
			string[] voNames = new string[]{
				"egg_08",
				"names_" + data.name.ToLower(),
				"egg_08b",
				"egg_09"
			};
			BraviRixVO[] voSets = new BraviRixVO[]{
				BraviRixVO.All,
				BraviRixVO.Registry,
				BraviRixVO.All,
				BraviRixVO.All
			};
			BraviRix.instance.PlayVOChain(voNames, voSets);
			
			sequence = DOTween.Sequence();
			sequence.SetUpdate(UpdateType.Normal, true);
			daldedorHolder.gameObject.SetActive(true);
			sequence.Insert(0f, daldedorHolder.DOScale((Vector3.one * 0.7f), 0.9f).SetEase(Ease.OutBack));
			sequence.Insert(0f, hatchFlash.DOFade(0f, 0.75f).SetEase(Ease.OutQuad));
			
			yield return sequence.WaitForCompletion();
			
			yield return BraviRix.instance.WaitForBraviRixVOChainComplete();
			
			// The all-unlocked celebration plays once and is then marked as announced.
			if(DaldedorUnlocks.ShouldAnnounceAllUnlocked())
			{
				contextData = new Dictionary<string, object>();
				contextData.Add("Scene", LoaderManager.Instance.currentScene.ToString());
				AnalyticsManager.TrackAction("AllDaldedorHatched", contextData);
				
				BraviRix.instance.PlayVO("celebration_01", BraviRixVO.All);
				voYield = BraviRix.instance.WaitForBraviRixVOComplete();
				
				yield return voYield;
				
				DaldedorUnlocks.AnnouncedAllUnlocked();
			}
			
			sequence = DOTween.Sequence();
			sequence.SetUpdate(UpdateType.Normal, true);
			sequence.Insert(0f, eggGlow.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack));
			sequence.Insert(0f, daldedorHolder.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack));
			
			yield return sequence.WaitForCompletion();
			
			hatchFlash.gameObject.SetActive(false);
			
			
			ResetProgress();
			// The hatched egg is swapped for a fresh egg at crack 0 that grows in from zero scale.
			egg.localScale = Vector3.zero;
			eggFate.SetSequence("static_0", 0f, true, false, FateLoopType.Once);
			
			sequence = DOTween.Sequence();
			sequence.SetUpdate(UpdateType.Normal, true);
			sequence.Insert(0f, egg.DOScale(Vector3.one, eggTweenTime).SetEase(Ease.InOutQuad));
			
			BraviRix.instance.PlayVO("egg_10", BraviRixVO.All);
			voYield = BraviRix.instance.WaitForBraviRixVOComplete();
			
			yield return sequence.WaitForCompletion();
			
			StopEggParticles(false);
			eggFate.Play("progress_0");
			fateYield = eggFate.WaitForFateAnimationComplete();
			
			yield return voYield;
			yield return fateYield;
		}
		else
		{
			// Non-hatch path: after a 1 s realtime pause, a crack plays "general_07" and signals
			// the next round, and a plain progress view plays "egg_02".
			StopEggParticles(false);
			
			yield return new WaitForSecondsRealtime(1f);
			
			if(shouldCrack)
			{
				BraviRix.instance.PlayVO("general_07", BraviRixVO.All);
				voYield = BraviRix.instance.WaitForBraviRixVOComplete();
				EventController.Instance.NextRoundStarted();
			}
			else
			{
				BraviRix.instance.PlayVO("egg_02", BraviRixVO.All);
				voYield = BraviRix.instance.WaitForBraviRixVOComplete();
			}
		}
		
		// Sets the resting frame for the final count; after a hatch that count is 0.
		eggFate.SetSequence("static_" + numCracksEarned, 0f, true, false, FateLoopType.Once);
		
		sequence = DOTween.Sequence();
		sequence.SetUpdate(UpdateType.Normal, true);
		
		delay = 0f;
		// The hatch path already shrank the glow and creature, so only the non-hatch path shrinks
		// them here and holds the return for 0.75 s.
		if(!didHatch)
		{
			delay = 0.75f;
			sequence.Insert(0f, eggGlow.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack));
			sequence.Insert(0f, daldedorHolder.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack));
		}
		
		// fade bg out, move egg back
		sequence.Insert(delay, eggFade.DOFade(0f, eggFadeTime).SetEase(Ease.InOutQuad));
		
		hatchBGZigZags.transform.DOKill();
		sequence.Insert(delay, hatchBGBack.DOFade(0f, eggFadeTime).SetEase(Ease.InOutQuad));
		sequence.Insert(delay, hatchBGZigZags.DOFade(0f, eggFadeTime).SetEase(Ease.InOutQuad));
		
		sequence.Insert(delay, egg.DOLocalMove(originalEggLocalPosition, eggTweenTime).SetEase(Ease.InOutQuad));
		sequence.Insert(delay, egg.DOScale(originalEggScale, eggTweenTime).SetEase(Ease.InOutQuad));
		sequence.Insert(delay, eggGlowSprite.DOFade(0f, eggTweenTime).SetEase(Ease.InOutQuad));
		sequence.Insert(delay, eggShadowSprite.DOFade(1f, eggTweenTime).SetEase(Ease.InOutQuad));
		// The circle and fill particles come back 0.25 s after the egg starts moving back.
		sequence.Insert(delay + 0.25f, circle.DOScale(Vector3.one, eggFadeTime).SetEase(Ease.OutBack));
		sequence.InsertCallback(delay + 0.25f, ShowFillParticles);
		
		yield return sequence.WaitForCompletion();
		
		eggFade.gameObject.SetActive(false);
		hatchBG.gameObject.SetActive(false);
		eggRays.Pause();
		eggGlow.gameObject.SetActive(false);
		// Unloads the hatched rig and its name clip, if any, before asking Unity to release
		// unreferenced assets.
		UnloadDaldedor();
		Resources.UnloadUnusedAssets();
		
		eggButton.enabled = true;
		EventController.Instance.ResumeContent();
		EventController.Instance.RevealBackButton(true);
	}
	
	/// <summary>
	/// Picks the creature to hatch and loads its rig under the holder, set to animate on unscaled
	/// time and kept inactive until the hatch reveal.
	/// </summary>
	private DaldedorData LoadHatchingDaldedor()
	{
		DaldedorData data = DaldedorUnlocks.RandomDaldedorToHatch();
		daldedorRig = DaldedorLoader.Instance.LoadDaldedorRigIntoParent(data, daldedorHolder, LoadableScene.Registry);
		daldedorRig.animator.ignoreGlobalTimeScale = true;
		daldedorRig.animator.Draw();
		daldedorRig.Idle(false);
		daldedorRig.HideShadow();
		daldedorHolder.gameObject.SetActive(false);
		
		string vo = "names_" + data.name.ToLower();
		// The creature's name voice line is preloaded so it can play in the chain without a load
		// delay, and is unloaded in UnloadDaldedor.
		BraviRix.instance.LoadVOClips(vo, BraviRixVO.Registry);
		
		return data;
	}
	/// <summary>
	/// Returns early when nothing was loaded, so the routine's cleanup can call it on every path.
	/// </summary>
	private void UnloadDaldedor()
	{
		if(daldedorRig == null) return;
		string vo = "names_" + daldedorRig.data.name.ToLower();
		BraviRix.instance.UnloadVOClips(vo, BraviRixVO.Registry);
		Destroy(daldedorRig.gameObject);
		daldedorRig = null;
	}
	
	/// <summary>
	/// First-time egg introduction, led by the hub's host rig through lines "intro_16" to
	/// "intro_19". The egg appears at world (450, 0, -910) at 0.75 scale and wiggles until near the
	/// end, when it returns to rest as in ShowEggRoutine.
	/// </summary>
	private IEnumerator ShowEggIntroRoutine(UIManager_Hub hub)
	{
		eggButton.enabled = false;
		
		float delay = 0f;
		
		EventController.Instance.PauseContent();
		
		yield return new WaitForSecondsRealtime(0.5f);
		
		BraviRix.instance.PlayVO("intro_16", BraviRixVO.Room_Hub, 1f, 0.25f).SetID("egg_intro");
		
		CustomYieldInstruction voYield = BraviRix.instance.WaitForBraviRixVOComplete();
		
		// Each line pairs a host pose idle with a pose transition played while the voice line
		// plays or right after it ends.
		hub.introHostRig.Idle("Pose1", false);
		
		EventController.Instance.RevealEggButton(false);
		
		circle.localScale = Vector3.zero;
		HideFillParticles();
		eggFate.SetSequence("static_0", 0f, true, false, FateLoopType.Once);
		
		eggFade.gameObject.SetActive(true);
		
		Sequence sequence = DOTween.Sequence();
		sequence.SetUpdate(UpdateType.Normal, true);
		egg.position = Vector3.back * 910f + Vector3.right * 450f;
		egg.localScale = Vector3.zero;
		sequence.Insert(0f, eggFade.DOFade(eggFadeAlpha, eggFadeTime).SetEase(Ease.InOutQuad));
		sequence.Insert(0f, egg.DOScale(Vector3.one * 0.75f, eggTweenTime).SetEase(Ease.InOutQuad));
		sequence.Insert(0f, eggGlowSprite.DOFade(1f, eggTweenTime).SetEase(Ease.InOutQuad));
		sequence.Insert(0f, eggShadowSprite.DOFade(0f, eggTweenTime).SetEase(Ease.InOutQuad));
		
		yield return sequence.WaitForCompletion();
		
		eggGlow.gameObject.SetActive(true);
		eggRays.Play();
		StartEggParticles();
		
		sequence = DOTween.Sequence();
		sequence.SetUpdate(UpdateType.Normal, true);
		sequence.Insert(0f, eggGlow.DOScale(Vector3.one, 0.75f).SetEase(Ease.OutBack));
		
		yield return sequence.WaitForCompletion();
		
		// Started by name so that this routine and HandleHideIntroEgg can stop it by name.
		StartCoroutine("ShowEggIntroWiggleRoutine");
		
		yield return voYield;
		
		hub.introHostRig.PlaySequence("Pose1Into11");
		
		CustomYieldInstruction fateYield = hub.introHostRig.animator.WaitForFateAnimationComplete();
		
		yield return fateYield;
		
		BraviRix.instance.PlayVO("intro_17", BraviRixVO.Room_Hub, 1f, 0.25f).SetID("egg_intro");
		
		voYield = BraviRix.instance.WaitForBraviRixVOComplete();
		
		hub.introHostRig.Idle("Pose11", false);
		
		yield return voYield;
		
		hub.introHostRig.PlaySequence("Pose11Into3");
		
		fateYield = hub.introHostRig.animator.WaitForFateAnimationComplete();
		
		yield return fateYield;
		
		BraviRix.instance.PlayVO("intro_18", BraviRixVO.Room_Hub, 1f, 0.25f).SetID("egg_intro");
		
		voYield = BraviRix.instance.WaitForBraviRixVOComplete();
		
		hub.introHostRig.Idle("Pose3", false);
		
		yield return voYield;
		
		hub.ContinueEggIntro();
		
		StopEggParticles(false);
		
		yield return new WaitForSecondsRealtime(1f);
		
		StopCoroutine("ShowEggIntroWiggleRoutine");
		
		BraviRix.instance.PlayVO("intro_19", BraviRixVO.Room_Hub, 1f, 0.25f).SetID("egg_intro");
		
		voYield = BraviRix.instance.WaitForBraviRixVOComplete();
		
		eggFate.SetSequence("static_0", 0f, true, false, FateLoopType.Once);
		
		sequence = DOTween.Sequence();
		sequence.SetUpdate(UpdateType.Normal, true);
		
		delay = 0.75f;
		sequence.Insert(0f, eggGlow.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack));
		
		// fade bg out, move egg back
		sequence.Insert(delay, eggFade.DOFade(0f, eggFadeTime).SetEase(Ease.InOutQuad));
		
		sequence.Insert(delay, egg.DOLocalMove(originalEggLocalPosition, eggTweenTime).SetEase(Ease.InOutQuad));
		sequence.Insert(delay, egg.DOScale(originalEggScale, eggTweenTime).SetEase(Ease.InOutQuad));
		sequence.Insert(delay, eggGlowSprite.DOFade(0f, eggTweenTime).SetEase(Ease.InOutQuad));
		sequence.Insert(delay, eggShadowSprite.DOFade(1f, eggTweenTime).SetEase(Ease.InOutQuad));
		sequence.Insert(delay + 0.25f, circle.DOScale(Vector3.one, eggFadeTime).SetEase(Ease.OutBack));
		sequence.InsertCallback(delay + 0.25f, ShowFillParticles);
		
		yield return sequence.WaitForCompletion();
		
		if(voYield != null)
		{
			yield return voYield;
		}
		
		eggFade.gameObject.SetActive(false);
		eggRays.Pause();
		eggGlow.gameObject.SetActive(false);
		
		EventController.Instance.ResumeContent();
		
		eggButton.enabled = true;
	}
	
	/// <summary>
	/// Plays the crack-0 progress wiggle, then waits a random 1 to 2 realtime seconds, and repeats
	/// until stopped by name.
	/// </summary>
	private IEnumerator ShowEggIntroWiggleRoutine()
	{
		while(true)
		{
			eggFate.Play("progress_0");
			yield return eggFate.WaitForFateAnimationComplete();
			yield return new WaitForSecondsRealtime(Random.Range(1f, 2f));
		}
	}
	
	/// <summary>
	/// A saved count of 5 or more (a hatch that was due but never shown) is reset to 0 and saved,
	/// so loading never starts with a pending hatch.
	/// </summary>
	private void LoadEggCracks()
	{
		numCracksEarned = PlayerPrefs.GetInt("numCracksEarned", 0);
		if(numCracksEarned >= numCracksToHatch)
		{
			numCracksEarned = 0;
			SaveEggCracks();
		}
		Debug.Log("LoadEggCracks: " + numCracksEarned);
	}
	private void SaveEggCracks()
	{
		// Saved at once rather than waiting for the application to quit.
		PlayerPrefs.SetInt("numCracksEarned", numCracksEarned);
		PlayerPrefs.Save();
	}
	// /EGG
	// ================================================================
	
	// ================================================================
	// RAYS
	// ================================================================
	private void SetupRays()
	{
		// get the glow and ray references
		glow = circle.Find("Glow");
		// The circle's glow starts at zero scale, inactive, with its rays paused; ShowRays and
		// HideRays toggle it.
		rays = glow.GetComponentInChildren<SpinningRays>();
		
		// turn rays off
		glow.localScale = Vector3.zero;
		glow.gameObject.SetActive(false);
		rays.Pause();
	}
	private void ShowRays()
	{
		glow.gameObject.SetActive(true);
		
		glow.DOKill();
		// The glow grows in after a 0.5 s delay; DOKill first replaces any half-run show or hide
		// tween on it.
		glow.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack).SetDelay(0.5f).OnComplete(ShowRaysComplete);
		
		rays.Play();
	}
	
	private void ShowRaysComplete()
	{
		
	}
	
	/// <summary>
	/// Shrinks the glow, then HideRaysComplete deactivates it and reports the given progress as the
	/// finished animation value.
	/// </summary>
	private void HideRays(float percent)
	{
		glow.DOKill();
		glow.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack).OnComplete(() => {
			HideRaysComplete(percent);
		});
	}
	private void HideRaysComplete(float percent)
	{
		rays.Pause();
		glow.gameObject.SetActive(false);
		
		EventController.Instance.RoundProgressAnimationComplete(percent);
	}
	// /RAYS
	// ================================================================
	
	// ================================================================
	// FILL
	// ================================================================
	private void UpdateFillPercent(float percent, bool animated, float delay = 0.5f)
	{
		if(animated)
		{
			if(fillTweener != null)
			{
				fillTweener.Kill();
			}
			
			fillTweener = DOTween.To(()=>fillPercent, x=>fillPercent = x, percent, fillTweenTime).SetDelay(delay).SetEase(Ease.InOutQuad).OnUpdate(AdjustFill);
		}
		else
		{
			fillPercent = percent;
			AdjustFill();
		}
	}
	private void AdjustFill()
	{
		// Fill height is 40 + 210 × percent, so 0 gives 40, 0.5 gives 145 and 1 gives 250; the
		// particle mask rises by the same 210 × percent above the fill's position.
		fillPercent = Mathf.Clamp01(fillPercent);
		
		Vector2 dimensions = fill.dimensions;
		
		dimensions.y = 40f + 210f * fillPercent;
		
		fill.dimensions = dimensions;
		
		fillParticlesMask.localPosition = fill.transform.localPosition + Vector3.up * (dimensions.y - 40f);
		
		// Copies the mask renderer's material onto the fill on every adjustment.
		fill.GetComponent<MeshRenderer>().material = fillMask.material;
	}
	
	private void HideFillParticles()
	{
		fillParticlesHolder.gameObject.SetActive(false);
	}
	private void ShowFillParticles()
	{
		fillParticlesHolder.gameObject.SetActive(true);
	}
	// /FILL
	// ================================================================
	
	// ================================================================
	// PROGRESS PARTICLES
	// ================================================================
	private void SetupProgressParticles()
	{
		// setup container object
		GameObject holderObject = new GameObject();
		holderObject.name = "ProgressParticlesHolder";
		progressParticlesHolder = holderObject.transform;
		progressParticlesHolder.parent = transform;
		progressParticlesHolder.localPosition = Vector3.zero;
		progressParticlesHolder.localScale = Vector3.one;
		progressParticlesHolder.localRotation = Quaternion.identity;
		
		// setup particle pool
		progressParticlesPool = new tk2dBaseSprite[progressParticlesPoolSize];
		progressParticleSequences = new Sequence[progressParticlesPoolSize];
		
		for(int i = 0; i < progressParticlesPoolSize; i++)
		{
			// Needs at least two entries in prefabProgressParticles.
			int particleIndex = (i % 3 == 0) ? 0 : 1;
			
			GameObject particleObject = Instantiate(prefabProgressParticles[particleIndex]);
			particleObject.name = prefabProgressParticles[particleIndex].name;
			particleObject.transform.parent = progressParticlesHolder;
			particleObject.transform.localPosition = Vector3.zero;
			particleObject.transform.localScale = Vector3.one;
			particleObject.transform.localRotation = Quaternion.identity;
			particleObject.SetActive(false);
			
			tk2dBaseSprite particle = particleObject.GetComponent<tk2dBaseSprite>();
			
			progressParticlesPool[i] = particle;
		}
	}
	private void ShowProgressParticles(float percent, Vector3 sourcePoint)
	{
		// The egg button and egg progress stay blocked until the last particle of this batch
		// completes.
		eggButton.enabled = false;
		
		allowShowEggProgress = false;
		
		// Moves the source onto the holder's depth so the particles fly in a single z plane.
		sourcePoint.z = progressParticlesHolder.position.z;
		
		// Only the gain since the last progress spawns particles, e.g. going from 0.3 to 0.5 with
		// a pool of 100 shows 20 particles; a gain below 0.01 still shows one.
		float progressDelta = Mathf.Clamp01(percent - currentProgress);
		
		// At least one particle flies, since only the last one's completion hides the rays,
		// re-enables the egg button and allows egg progress again.
		int particlesToShow = Mathf.Max(1, Mathf.FloorToInt(progressParticlesPoolSize * progressDelta));
		for(int i = 0; i < particlesToShow; i++)
		{
			// get the particle and its sequence
			tk2dBaseSprite particle = progressParticlesPool[progressParticlesPoolIndex];
			Sequence inProgressSequence = progressParticleSequences[progressParticlesPoolIndex];
			
			if(inProgressSequence != null)
			{
				// kill the in progress animation for this particle
				inProgressSequence.Kill();
			}
			
			// reconfigure it
			particle.gameObject.SetActive(true);
			particle.transform.position = sourcePoint + (Vector3)(Random.insideUnitCircle * 150f);
			particle.scale = Vector3.one * Random.Range(0.25f, 0.8f);
			particle.color = Color.white.WithAlpha(0f);
			
			// setup new animations
			Sequence sequence = DOTween.Sequence();
			float time = Random.Range(0.25f, fillTweenTime);
			// The last particle always gets the full base time, so it is the slowest of the batch
			// and its completion comes last.
			if(i == (particlesToShow - 1)) time = fillTweenTime;
			
			float distance = (progressParticlesHolder.position - sourcePoint).magnitude;
			// Flight time scales with distance to the holder plus 0.5 s; at 750 units a full 1.25
			// s becomes 0.625 + 0.5 = 1.125 s.
			time *= distance / 1500f;
			
			time += 0.5f;
			
			// Particles are staggered 25 ms apart; the 20th starts at 0.475 s.
			float delay = i * 0.025f;
			
			Vector3 targetPoint = progressParticlesHolder.position + (Vector3)(Random.insideUnitCircle * 100f);
			
			sequence.Insert(delay + time * 0f, particle.transform.DOMove(targetPoint, time * 1f).SetEase(Ease.InOutQuad));
			sequence.Insert(delay + time * 0f, particle.DOFade(Random.Range(0.5f, 1f), 0.25f).SetEase(Ease.OutQuad));
			// The fade-out starts 0.35 s before arrival and takes 0.25 s, so the particle is
			// invisible for the last 0.1 s of its move.
			sequence.Insert(delay + (time - 0.35f), particle.DOFade(0f, 0.25f).SetEase(Ease.InQuad));
			sequence.Insert(delay + time * 0f, particle.DOScale(particle.scale * 0.5f, time).SetEase(Ease.InQuad));
			
			// Only the batch's last particle gets a completion callback.
			if(i == (particlesToShow - 1))
			{
				sequence.OnComplete(()=>{
					ProgressParticleTweenComplete(particle, percent, sequence);
				});
			}
			
			latestSequence = sequence;
			
			sequence.Play();
			
			progressParticleSequences[progressParticlesPoolIndex] = sequence;
			
			progressParticlesPoolIndex++;
			if(progressParticlesPoolIndex >= progressParticlesPoolSize) progressParticlesPoolIndex = 0;
		}
		
		ShowRays();
		
		BraviRix.instance.PlaySound("power_up_egg_2");
	}
	/// <summary>
	/// Every finishing particle is hidden, but the follow-up runs only if no newer batch has
	/// replaced latestSequence: it hides the rays with the accepted progress, plays the egg's
	/// progress wiggle and unblocks the egg button and egg progress.
	/// </summary>
	private void ProgressParticleTweenComplete(tk2dBaseSprite particle, float percent, Sequence sequence)
	{
		particle.gameObject.SetActive(false);
		
		if(sequence == latestSequence)
		{
			HideRays(currentProgress);
			eggFate.Play("progress_" + numCracksEarned);
			allowShowEggProgress = true;
			
			eggButton.enabled = true;
		}
	}
	// /PROGRESS PARTICLES
	// ================================================================
}
