/*
 * Runs the navigation overlay: the back, egg and skip buttons and an intro panel with a host
 * character. EventController events show, hide, highlight and enable the buttons; they are
 * subscribed in OnEnable and removed in OnDisable, and Awake must find every child by path before
 * that. All three buttons share down, up and click handlers, and HandleClick routes each tap by
 * which item was pressed. For the back button, LoaderManager's current scene picks a sound and a
 * scene to load. The intro disables the back and egg buttons, and a coroutine started by name
 * plays the host's voice lines and poses, then raises IntroHostDone.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class NavManager : MonoBehaviour
{
	GameObject backButtonAnchor;
	tk2dUIItem backButton;
	tk2dSprite backButtonIcon;
	
	GameObject eggButtonAnchor;
	tk2dUIItem eggButton;
	Transform eggButtonGlow;
	SpinningRays eggButtonRays;
	Transform backButtonGlow;
	SpinningRays backButtonRays;
	
	tk2dUIItem skipButton;
	
	EggProgressIndicator eggProgressBar;
	
	GameObject intro;
	tk2dUIItem introButton;
	HostRig introHost;
	/// <summary>
	/// Parallel arrays read with the same line index, so poses needs at least as many entries as
	/// voice lines.
	/// </summary>
	string[] introHostVOLines;
	string[] introHostPoses;
	
	/// <summary>
	/// Holds the highlight sequence started last, for either button; starting a new highlight
	/// replaces this reference.
	/// </summary>
	Sequence highlightButtonSequence;
	
	// ===============================================================
	// Init
	// ===============================================================
	void Awake()
	{
		// Children are found by hierarchy path; if a name does not match, Find returns null and
		// the chained call throws.
		backButtonAnchor = transform.Find("BackButtonAnchor").gameObject;
		backButton = backButtonAnchor.transform.Find("BackButton").GetComponent<tk2dUIItem>();
		backButtonIcon = backButton.transform.Find("Icon").GetComponent<tk2dSprite>();
		
		eggButtonAnchor = transform.Find("EggButtonAnchor").gameObject;
		eggButton = eggButtonAnchor.transform.Find("EggButton").GetComponent<tk2dUIItem>();
		
		backButtonGlow = backButton.transform.Find("Glow");
		eggButtonGlow = eggButton.transform.Find("Glow");
		
		backButtonRays = backButtonGlow.Find("Rays").GetComponent<SpinningRays>();
		eggButtonRays = eggButtonGlow.Find("Rays").GetComponent<SpinningRays>();
		
		// The glows start inactive, at zero scale, with their rays paused. The Highlight*Complete
		// methods restore this same state, so each highlight grows from zero.
		backButtonGlow.gameObject.SetActive(false);
		eggButtonGlow.gameObject.SetActive(false);
		
		backButtonGlow.localScale = Vector3.zero;
		eggButtonGlow.localScale = Vector3.zero;
		
		backButtonRays.Pause();
		eggButtonRays.Pause();
		
		// Skip Button
		skipButton = eggButtonAnchor.transform.Find("SkipButton").GetComponent<tk2dUIItem>();
		
		// Intro
		intro = transform.Find("Intro").gameObject;
		introButton = intro.GetComponent<tk2dUIItem>();
		introHost = intro.GetComponentInChildren<HostRig>();
		// Runs the host's own Awake now, because Unity does not call Awake on an inactive object
		// until it is first activated.
		introHost.Awake();
		introHost.gameObject.SetActive(false);
		intro.SetActive(false);
		
		// The skip button starts collapsed and disabled, with no tween.
		HideSkipButton(false);
	}
	
	// ===============================================================
	// Event Listeners
	// ===============================================================
	protected virtual void OnEnable()
	{
		// Each subscription here is removed in OnDisable; keep the two lists matched so no handler
		// stays attached to a disabled NavManager.
		EventController.Instance.OnSceneChanged += HandleSceneChanged;
		
		// Intro
		EventController.Instance.OnIntroStart += HandleIntroStart;
		EventController.Instance.OnIntroEnd += HandleIntroEnd;
		EventController.Instance.OnShowIntroHost += ShowIntroHost;
		
		// Reveal/hide buttons
		EventController.Instance.OnHideBackButton += HideBackButton;
		EventController.Instance.OnRevealBackButton += RevealBackButton;
		EventController.Instance.OnHideEggButton += HideEggButton;
		EventController.Instance.OnRevealEggButton += RevealEggButton;
		EventController.Instance.OnHideSkipButton += HideSkipButton;
		EventController.Instance.OnRevealSkipButton += RevealSkipButton;
		EventController.Instance.OnHighlightBackButton += HighlightBackButton;
		EventController.Instance.OnHighlightEggButton += HighlightEggButton;
		EventController.Instance.OnDisableIntroButton += DisableIntroButton;
		
		// Button listeners
		backButton.OnDownUIItem += HandleDown;
		backButton.OnUpUIItem += HandleUp;
		backButton.OnClickUIItem += HandleClick;
		
		eggButton.OnDownUIItem += HandleDown;
		eggButton.OnUpUIItem += HandleUp;
		eggButton.OnClickUIItem += HandleClick;
		
		skipButton.OnDownUIItem += HandleDown;
		skipButton.OnUpUIItem += HandleUp;
		skipButton.OnClickUIItem += HandleClick;
		
		// The intro panel's OnClick passes no item, so it has its own handler.
		introButton.OnClick += HandleIntroButton;
  	}
	
	protected virtual void OnDisable()
	{
		EventController.Instance.OnSceneChanged -= HandleSceneChanged;
		
		// Intro
		EventController.Instance.OnIntroStart -= HandleIntroStart;
		EventController.Instance.OnIntroEnd -= HandleIntroEnd;
		EventController.Instance.OnShowIntroHost -= ShowIntroHost;
		
		// Reveal/hide buttons
		EventController.Instance.OnHideBackButton -= HideBackButton;
		EventController.Instance.OnRevealBackButton -= RevealBackButton;
		EventController.Instance.OnHideEggButton -= HideEggButton;
		EventController.Instance.OnRevealEggButton -= RevealEggButton;
		EventController.Instance.OnHideSkipButton -= HideSkipButton;
		EventController.Instance.OnRevealSkipButton -= RevealSkipButton;
		EventController.Instance.OnHighlightBackButton -= HighlightBackButton;
		EventController.Instance.OnHighlightEggButton -= HighlightEggButton;
		EventController.Instance.OnDisableIntroButton -= DisableIntroButton;

		// Button listeners
		backButton.OnDownUIItem -= HandleDown;
		backButton.OnUpUIItem -= HandleUp;
		backButton.OnClickUIItem -= HandleClick;
		
		eggButton.OnDownUIItem -= HandleDown;
		eggButton.OnUpUIItem -= HandleUp;
		eggButton.OnClickUIItem -= HandleClick;
		
		skipButton.OnDownUIItem -= HandleDown;
		skipButton.OnUpUIItem -= HandleUp;
		skipButton.OnClickUIItem -= HandleClick;
		
		introButton.OnClick -= HandleIntroButton;
  	}
	
	void Update () 
	{
		// The hardware Escape key (Android back) goes through the same path as a tap, but only
		// while the back button is enabled and its anchor shown, so hidden or intro states ignore it.
		if(backButton.isActiveAndEnabled && Input.GetKeyDown(KeyCode.Escape))
		{
			HandleClick(backButton);
		}
	}
	
	// ===============================================================
	// INTRO
	// ===============================================================
	
	// Intro start!
	void HandleIntroStart()
	{
		// Only the egg and back buttons are disabled. The skip button is left to its own events,
		// and tapping the intro panel reveals it.
		DisableButtons();
		
		intro.SetActive(true);
		introButton.enabled = true;
		introHost.gameObject.SetActive(false);
	}
	
	// Intro end...
	void HandleIntroEnd()
	{
		EnableButtons();
		intro.SetActive(false);
		// If the intro ends before the routine finishes, the host is hidden here and IntroHostDone
		// is never raised, because that is the routine's last step.
		StopCoroutine("ShowIntoHostRoutine");
		introHost.gameObject.SetActive(false);
	}
	
	void DisableIntroButton()
	{
		// The panel stays visible, but its taps stop revealing the skip button until
		// HandleIntroStart turns it back on.
		introButton.enabled = false;
	}
	
	void HandleIntroButton()
	{
		// Each tap calls the reveal again; because RevealSkipButton kills any running tween first,
		// repeated taps restart the grow tween from the current scale.
		RevealSkipButton(true);
	}
	
	void ShowIntroHost(string[] voLines, string[] poses)
	{
		introHostVOLines = voLines;
		introHostPoses = poses;
		// Started by name, so HandleIntroEnd can stop it by the same name.
		StartCoroutine("ShowIntoHostRoutine");
	}
	
	/// <summary>
	/// Example: with lines L0 to L2 and poses A, B, C, it idles A and slides in. It plays L0, then
	/// "AIntoB" if the animator has that sequence, then idles B; it does the same for B to C. After
	/// L2 it tries no transition and slides out. introHostPoses[0] is read before the loop, so even
	/// an empty line list needs one pose.
	/// </summary>
	IEnumerator ShowIntoHostRoutine()
	{
		int numLines = introHostVOLines.Length;
		int lineIndex = 0;
		
		introHost.gameObject.SetActive(true);
		
		// Wait a frame before showing
		yield return new WaitForEndOfFrame();
		
		// The first pose is set before the host tweens in, so it appears already posed.
		introHost.Idle(introHostPoses[lineIndex], false);
		
		// Animate host in
		Sequence sequence = DOTween.Sequence();
		// Slides the host to local Y -1200 over half a second; the exit tween below moves it
		// further down, to -2500.
		sequence.Append(introHost.transform.DOLocalMoveY(-1200, .5f).SetEase(Ease.OutQuad));
		yield return sequence.WaitForCompletion();
		
		while(lineIndex < numLines)
		{
			// The VO set is the enum member whose name matches the current scene, so every scene
			// that runs an intro needs a BraviRixVO member with the same name or Enum.Parse
			// throws.
			BraviRixVO voSet = (BraviRixVO) System.Enum.Parse(typeof(BraviRixVO), LoaderManager.Instance.currentScene.ToString());
			BraviRix.instance.PlayVO(introHostVOLines[lineIndex], voSet);
			
			// Wait for VO
			yield return BraviRix.instance.WaitForBraviRixVOComplete();
			
			// Play pose sequence if it exists
			if(lineIndex < numLines - 1)
			{
				string transitionName = introHostPoses[lineIndex] + "Into" + introHostPoses[lineIndex+1];
				
				// A pose pair with no matching animator sequence is skipped, and the host switches
				// straight to the next idle pose.
				if(introHost.animator.sequencesByNameKeys.Contains(transitionName))
				{
					introHost.PlaySequence(transitionName);
					// Wait for animation
					yield return introHost.animator.WaitForFateAnimationComplete();
				}
				
				// Start pose for next line
				introHost.Idle(introHostPoses[lineIndex + 1], false);
			}
			
			lineIndex++;
		}
		
		// Animate host out
		sequence = DOTween.Sequence();
		// Inserting at time 0 into an empty sequence plays the same as Append.
		sequence.Insert(0, introHost.transform.DOLocalMoveY(-2500, .5f).SetEase(Ease.InQuad));
		yield return sequence.WaitForCompletion();
		
		introHost.gameObject.SetActive(false);
		// Raised only after the host is hidden, so listeners see the intro host fully gone.
		EventController.Instance.IntroHostDone();
	}
	
	// ===============================================================
	// Buttons
	// ===============================================================
	void DisableButtons()
	{
		// Disabling the back button also stops Escape handling in Update, which checks
		// isActiveAndEnabled.
		eggButton.enabled = false;
		backButton.enabled = false;
	}
	
	void EnableButtons()
	{
		eggButton.enabled = true;
		backButton.enabled = true;
	}
	
	void HighlightBackButton()
	{
		backButtonGlow.gameObject.SetActive(true);
		
		backButtonGlow.DOKill();
		backButtonRays.Play();
		
		highlightButtonSequence = DOTween.Sequence();
		// Unscaled update lets the glow animate even when Time.timeScale is zero. In total, 0.5 s
		// growing, a 3 s hold and 0.5 s shrinking make 4 s before the reset runs.
		highlightButtonSequence.SetUpdate(UpdateType.Normal, true);
		highlightButtonSequence.Append(backButtonGlow.DOScale(Vector3.one, .5f).SetEase(Ease.OutBack));
		highlightButtonSequence.AppendInterval(3);
		highlightButtonSequence.Append(backButtonGlow.DOScale(Vector3.zero, .5f).SetEase(Ease.InBack));
		highlightButtonSequence.OnComplete(HighlightBackButtonComplete);
		highlightButtonSequence.Play();
	}
	
	/// <summary>
	/// Also called directly from HandleSceneChanged to clear a highlight at once.
	/// </summary>
	void HighlightBackButtonComplete()
	{
		backButtonRays.Pause();
		backButtonGlow.gameObject.SetActive(false);
		backButtonGlow.localScale = Vector3.zero;
	}
	
	void HighlightEggButton()
	{
		eggButtonGlow.gameObject.SetActive(true);
		
		eggButtonGlow.DOKill();
		eggButtonRays.Play();
		
		highlightButtonSequence = DOTween.Sequence();
		highlightButtonSequence.Append(eggButtonGlow.DOScale(Vector3.one, .5f).SetEase(Ease.OutBack));
		highlightButtonSequence.AppendInterval(3);
		highlightButtonSequence.Append(eggButtonGlow.DOScale(Vector3.zero, .5f).SetEase(Ease.InBack));
		highlightButtonSequence.OnComplete(HighlightEggButtonComplete);
		// SetUpdate is called before Play, so it has the same unscaled-time effect as in
		// HighlightBackButton even though it comes after the Appends.
		highlightButtonSequence.SetUpdate(UpdateType.Normal, true);
		
		highlightButtonSequence.Play();
	}
	
	void HighlightEggButtonComplete()
	{
		eggButtonRays.Pause();
		eggButtonGlow.gameObject.SetActive(false);
		
		eggButtonGlow.localScale = Vector3.zero;
	}
	
	/// <summary>
	/// Reveal and hide change only scale and enabled. The anchor's active state belongs to
	/// HandleSceneChanged, so a button under an inactive anchor stays unseen whatever is done here.
	/// </summary>
	void RevealBackButton(bool animate)
	{
		Vector3 scale = Vector3.one;
		if(animate)
		{
			backButton.transform.DOScale(scale, .25f).SetEase(Ease.OutQuad).SetUpdate(UpdateType.Normal, true);
		}
		else
		{
			backButton.transform.localScale = scale;
		}
		
		// The button is enabled at once, before the grow tween ends, so it accepts taps while
		// still scaling up; the hide methods likewise disable at once.
		backButton.enabled = true;
	}
	
	void HideBackButton(bool animate)
	{
		Vector3 scale = Vector3.zero;
		if(animate)
		{
			backButton.transform.DOScale(scale, .25f).SetEase(Ease.InQuad).SetUpdate(UpdateType.Normal, true);
		}
		else
		{
			backButton.transform.localScale = scale;
		}
		
		backButton.enabled = false;
	}
	
	void RevealEggButton(bool animate)
	{
		// Skip and egg sit under the same anchor, so revealing the egg button always collapses
		// skip.
		HideSkipButton(animate);
		
		Vector3 scale = Vector3.one;
		if(animate)
		{
			eggButton.transform.DOScale(scale, .25f).SetEase(Ease.OutQuad).SetUpdate(UpdateType.Normal, true);
		}
		else
		{
			eggButton.transform.localScale = scale;
		}

		
		eggButton.enabled = true;
	}
	
	void HideEggButton(bool animate)
	{
		Vector3 scale = Vector3.zero;
		if(animate)
		{
			eggButton.transform.DOScale(scale, .25f).SetEase(Ease.InQuad).SetUpdate(UpdateType.Normal, true);
		}
		else
		{
			eggButton.transform.localScale = scale;
		}

		
		eggButton.enabled = false;
	}
	
	void RevealSkipButton(bool animate)
	{
		// The tween is killed without completing, so a running tween stops at its current scale
		// and the new one starts from there.
		DOTween.Kill(skipButton.transform, false);
		
		Vector3 scale = Vector3.one;
		if(animate)
		{
			skipButton.transform.DOScale(scale, .25f).SetEase(Ease.OutQuad).SetUpdate(UpdateType.Normal, true);
		}
		else
		{
			skipButton.transform.localScale = scale;
		}
		
		skipButton.enabled = true;
	}
	
	void HideSkipButton(bool animate)
	{
		DOTween.Kill(skipButton.transform, false);
		
		Vector3 scale = Vector3.zero;
		if(animate)
		{
			skipButton.transform.DOScale(scale, .25f).SetEase(Ease.InQuad).SetUpdate(UpdateType.Normal, true);
		}
		else
		{
			skipButton.transform.localScale = scale;
		}

		
		skipButton.enabled = false;
	}

	/// <summary>
	/// A press squashes the button to 0.9 at once. DOKill also cancels any reveal or hide tween
	/// still running on that button.
	/// </summary>
	void HandleDown(tk2dUIItem clickedItem)
	{
		clickedItem.transform.DOKill();
		clickedItem.transform.localScale = Vector3.one * .9f;
	}
	
	void HandleUp(tk2dUIItem clickedItem)
	{
		clickedItem.transform.DOKill();
		// Springs back to full size over 0.25 s with an OutBack overshoot of 5.
		clickedItem.transform.DOScale(Vector3.one * 1f, .25f).SetEase(Ease.OutBack, 5).SetUpdate(UpdateType.Normal, true);
	}
	
	void HandleClick(tk2dUIItem clickedItem)
	{
		// Two switches on the current scene: the first picks a sound, the second picks where to
		// go. Scenes in neither list, such as Title, send only the analytics event.
		if(clickedItem == backButton)
		{
			// Every button sends the same analytics shape: an action name plus the current scene's
			// name.
			Dictionary<string, object> properties = new Dictionary<string, object>();
			properties.Add("Scene", LoaderManager.Instance.currentScene.ToString());
			AnalyticsManager.TrackAction("BackButton", properties);
			
			switch(LoaderManager.Instance.currentScene)
			{
				case LoadableScene.Room_Hub:
				case LoadableScene.Room_Tower:
				case LoadableScene.Room_Lounge:
				case LoadableScene.Room_Playroom:
				case LoadableScene.Celebration:
				case LoadableScene.Game_Playground:
				case LoadableScene.Registry:
					BraviRix.instance.PlaySound("ui_back_1");
					break;
				case LoadableScene.Game_Feeding:
				case LoadableScene.Game_Flashlight:
				case LoadableScene.Game_Grooming:
				case LoadableScene.Game_Puzzles:
				case LoadableScene.Game_Stars:
				case LoadableScene.Game_Tunes:
				case LoadableScene.Game_Stories:
				case LoadableScene.Game_Stories_Select:
					BraviRix.instance.PlaySound("ui_back_2");
					break;
			}
			
			switch(LoaderManager.Instance.currentScene)
			{
				// Example: from Game_Tunes, the back button plays ui_back_2 and loads Room_Tower;
				// from Room_Hub, it plays ui_back_1 and loads Title.
				case LoadableScene.Room_Hub:
					LoaderManager.Instance.LoadScene(LoadableScene.Title);
					break;
				
				case LoadableScene.Room_Tower:
				case LoadableScene.Room_Lounge:
				case LoadableScene.Room_Playroom:
				case LoadableScene.Celebration:
				case LoadableScene.Game_Playground:
				case LoadableScene.Registry:
					LoaderManager.Instance.LoadScene(LoadableScene.Room_Hub);
					break;
				
				case LoadableScene.Game_Feeding:
				case LoadableScene.Game_Grooming:
					LoaderManager.Instance.LoadScene(LoadableScene.Room_Lounge);
					break;
				
				case LoadableScene.Game_Stars:
				case LoadableScene.Game_Tunes:
					LoaderManager.Instance.LoadScene(LoadableScene.Room_Tower);
					break;
				
				case LoadableScene.Game_Flashlight:
				case LoadableScene.Game_Puzzles:
				case LoadableScene.Game_Stories_Select:
					LoaderManager.Instance.LoadScene(LoadableScene.Room_Playroom);
					break;
					
				// Game_Stories loads no scene; it raises NavBackButton so a listener decides what
				// back means there.
				case LoadableScene.Game_Stories:
					EventController.Instance.NavBackButton();
					break;
				
			}
		}
		
		if(clickedItem == eggButton)
		{
			Dictionary<string, object> properties = new Dictionary<string, object>();
			properties.Add("Scene", LoaderManager.Instance.currentScene.ToString());
			AnalyticsManager.TrackAction("EggButton", properties);
			
			// The egg button's state is left as it is; the tap only raises ShowEggProgress.
			EventController.Instance.ShowEggProgress();
		}
		
		if(clickedItem == skipButton)
		{
			Dictionary<string, object> properties = new Dictionary<string, object>();
			properties.Add("Scene", LoaderManager.Instance.currentScene.ToString());
			AnalyticsManager.TrackAction("SkipButton", properties);
			
			EventController.Instance.SkipButton();
		}
	}
	
	void HandleSceneChanged(LoadableScene scene)
	{
		// The switch reads LoaderManager's current scene; the argument is used only in this log
		// line.
		Debug.Log("HandleSceneChanged: " + scene);
		HideSkipButton(false);
		
		// Defaults: both anchors shown with the back icon, which is what any scene the switch does
		// not list gets.
		string backButtonSpriteName = "BackButtonIcon";
		bool showBackButton = true;
		bool showEggButton = true;
		
		switch(LoaderManager.Instance.currentScene)
		{
			// Init and Title hide both anchors; Celebration hides only the back button.
			case LoadableScene.Init:
			case LoadableScene.Title:
				showBackButton = false;
				showEggButton = false;
				break;
				
			case LoadableScene.Celebration:
				showBackButton = false;
				showEggButton = true;
				break;
				
			case LoadableScene.Room_Hub:
				backButtonSpriteName = "BackButtonIcon";
				break;
				
			case LoadableScene.Room_Tower:
			case LoadableScene.Room_Lounge:
			case LoadableScene.Room_Playroom:
			case LoadableScene.Game_Playground:
			case LoadableScene.Registry:
				backButtonSpriteName = "HomeButtonIcon";
				break;
			
			case LoadableScene.Game_Feeding:
			case LoadableScene.Game_Flashlight:
			case LoadableScene.Game_Grooming:
			case LoadableScene.Game_Puzzles:
			case LoadableScene.Game_Stars:
			case LoadableScene.Game_Tunes:
			case LoadableScene.Game_Stories:
			case LoadableScene.Game_Stories_Select:
				backButtonSpriteName = "CloseButtonIcon";
				break;
		}
		
		backButtonIcon.SetSprite(backButtonSpriteName);
		backButtonAnchor.SetActive(showBackButton);
		eggButtonAnchor.SetActive(showEggButton);
		
		// Clears any highlight in progress, so a new scene starts with both glows reset.
		HighlightBackButtonComplete();
		HighlightEggButtonComplete();
	}
}
