/*
 * Each raiser checks its event for subscribers before invoking it, so raising an event nobody
 * listens to does nothing. Handlers run synchronously inside the raiser's call, in subscription
 * order, except in SkipButton, which drops repeated delegates. PauseContent and ResumeContent work
 * as a pair around Time.timeScale and share the remembered scale in timeScaleBeforePause.
 */
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// The game's event hub: each raiser raises its same-named On... event. A plain lazy singleton,
/// so static code can reach it before any scene object exists.
/// </summary>
public class EventController
{
	private static EventController instance;

	/// <summary>
	/// The instance is made on first read and never replaced, so subscriptions outlive scene loads;
	/// objects that subscribe must unsubscribe themselves, as UIManager does in OnDisable.
	/// </summary>
	public static EventController Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new EventController();
			}
			return instance;
		}
	}

	public event Action<LoadableScene> OnSceneChanged;
	public event Action OnIntroStart;
	public event Action OnIntroEnd;
	public event Action<string[], string[]> OnShowIntroHost;
	public event Action OnIntroHostDone;
	public event Action<UIManager_Hub> OnIntroEgg;
	public event Action OnHideIntroEgg;
	public event Action<bool> OnHideBackButton;
	public event Action<bool> OnRevealBackButton;
	public event Action<bool> OnHideEggButton;
	public event Action<bool> OnRevealEggButton;
	public event Action<bool> OnHideSkipButton;
	public event Action<bool> OnRevealSkipButton;
	public event Action OnHighlightBackButton;
	public event Action OnHighlightEggButton;
	public event Action OnDisableIntroButton;
	public event Action OnNavBackButton;
	public event Action OnShowEggProgress;
	public event Action OnSkipButton;
	public event Action OnDaldedorUnlocked;
	public event Action<float, Vector3> OnRoundProgress;
	public event Action<float> OnRoundProgressAnimationComplete;
	public event Action OnRoundComplete;
	public event Action OnNextRoundStarted;
	public event Action OnResetProgress;
	public event Action OnContentPause;
	public event Action OnContentResume;

	/// <summary>
	/// Starts at 1, so a ResumeContent with no earlier pause restores normal speed.
	/// </summary>
	private float timeScaleBeforePause = 1f;

	public void SceneChanged(LoadableScene scene) { if (OnSceneChanged != null) OnSceneChanged(scene); }
	public void IntroStart() { if (OnIntroStart != null) OnIntroStart(); }
	public void IntroEnd() { if (OnIntroEnd != null) OnIntroEnd(); }
	public void ShowIntroHost(string[] lines, string[] poses) { if (OnShowIntroHost != null) OnShowIntroHost(lines, poses); }
	public void IntroHostDone() { if (OnIntroHostDone != null) OnIntroHostDone(); }
	public void IntroEgg(UIManager_Hub hub) { if (OnIntroEgg != null) OnIntroEgg(hub); }
	public void HideIntroEgg() { if (OnHideIntroEgg != null) OnHideIntroEgg(); }
	public void HideBackButton(bool animate) { if (OnHideBackButton != null) OnHideBackButton(animate); }
	/// <summary>
	/// Only the back and skip reveals default animate to true; the other show and hide raisers need
	/// the argument.
	/// </summary>
	public void RevealBackButton(bool animate = true) { if (OnRevealBackButton != null) OnRevealBackButton(animate); }
	public void HideEggButton(bool animate) { if (OnHideEggButton != null) OnHideEggButton(animate); }
	public void RevealEggButton(bool animate) { if (OnRevealEggButton != null) OnRevealEggButton(animate); }
	public void HideSkipButton(bool animate) { if (OnHideSkipButton != null) OnHideSkipButton(animate); }
	public void RevealSkipButton(bool animate = true) { if (OnRevealSkipButton != null) OnRevealSkipButton(animate); }
	public void HighlightBackButton() { if (OnHighlightBackButton != null) OnHighlightBackButton(); }
	public void HighlightEggButton() { if (OnHighlightEggButton != null) OnHighlightEggButton(); }
	public void DisableIntroButton() { if (OnDisableIntroButton != null) OnDisableIntroButton(); }
	public void NavBackButton() { if (OnNavBackButton != null) OnNavBackButton(); }
	public void ShowEggProgress() { if (OnShowEggProgress != null) OnShowEggProgress(); }
	/// <summary>
	/// Distinct compares delegates by target and method, so only repeats of one object's same
	/// method collapse: an invocation list of A.h, A.h, B.h runs A.h, then B.h.
	/// </summary>
	public void SkipButton()
	{
		// A screen may subscribe its handler on top of the UIManager base doing so: each handler runs once.
		if (OnSkipButton != null) foreach (Delegate handler in OnSkipButton.GetInvocationList().Distinct()) ((Action)handler)();
	}
	public void DaldedorUnlocked() { if (OnDaldedorUnlocked != null) OnDaldedorUnlocked(); }
	public void RoundProgress(float progress, Vector3 sourcePoint) { if (OnRoundProgress != null) OnRoundProgress(progress, sourcePoint); }
	public void RoundProgressAnimationComplete(float progress) { if (OnRoundProgressAnimationComplete != null) OnRoundProgressAnimationComplete(progress); }
	public void RoundComplete() { if (OnRoundComplete != null) OnRoundComplete(); }
	public void NextRoundStarted() { if (OnNextRoundStarted != null) OnNextRoundStarted(); }
	/// <summary>
	/// Raises OnResetProgress, whose name differs from this raiser's.
	/// </summary>
	public void ResetRoundProgress() { if (OnResetProgress != null) OnResetProgress(); }

	/// <summary>
	/// Stops scaled time while a sequence such as the egg's plays over the content.
	/// </summary>
	public void PauseContent()
	{
		// Only a positive scale is saved, so a second pause in a row keeps the earlier value.
		// Example: pausing at 0.5 saves 0.5, a second pause sees 0 and leaves it, and one resume
		// restores 0.5.
		if (Time.timeScale > 0f)
		{
			timeScaleBeforePause = Time.timeScale;
		}
		Time.timeScale = 0f;
		if (OnContentPause != null) OnContentPause();
	}

	public void ResumeContent()
	{
		// Pauses are not counted, so one resume undoes any number of pauses.
		Time.timeScale = timeScaleBeforePause;
		if (OnContentResume != null) OnContentResume();
	}
}
