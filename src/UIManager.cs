using System.Collections;
using UnityEngine;

/// <summary>
/// Base of every screen: sets up the content, then shows the intro once (remembered in PlayerPrefs
/// under the object's name), or the secondary intro, or starts the content; stops it when left.
/// </summary>
public class UIManager : MonoBehaviour
{
	// set in the scene on screens that have an intro
	public bool hasIntro;

	// lines and poses the intro host speaks in the default intro
	public string[] introHostVOLines;
	public string[] introHostPoses;

	protected bool isShowingIntro;
	protected bool isIntroComplete;
	protected bool isShowingSecondaryIntro;
	protected bool isSetupComplete;
	protected bool isContentStarted;

	tk2dUIItem[] childItems;

	protected virtual void Awake()
	{
	}

	protected virtual void OnEnable()
	{
		EventController.Instance.OnIntroHostDone += IntroHostDone;
		EventController.Instance.OnSkipButton += HandleSkipButton;

		// buttons of the screen that nothing else wires report here by name
		childItems = GetComponentsInChildren<tk2dUIItem>(true);
		foreach (tk2dUIItem item in childItems)
		{
			item.OnClickUIItem += HandleClick;
		}
	}

	protected virtual void OnDisable()
	{
		EventController.Instance.OnIntroHostDone -= IntroHostDone;
		EventController.Instance.OnSkipButton -= HandleSkipButton;

		foreach (tk2dUIItem item in childItems)
		{
			item.OnClickUIItem -= HandleClick;
		}

		// the screen is being left
		if (isContentStarted)
		{
			StopContent();
		}
	}

	protected virtual void Start()
	{
		SetupContent();
	}

	protected virtual void SetupContent()
	{
		SetupComplete();
	}

	/// <summary>
	/// The intro or content begins on the next frame, so an override may still act on
	/// ShouldShowIntro() after calling this.
	/// </summary>
	protected virtual void SetupComplete()
	{
		isSetupComplete = true;
		StartCoroutine(BeginRoutine());
	}

	IEnumerator BeginRoutine()
	{
		yield return null;

		if (ShouldShowIntro())
		{
			LoadIntro();
			ShowIntro();
		}
		else if (ShouldShowSecondaryIntro())
		{
			LoadSecondaryIntro();
			ShowSecondaryIntro();
		}
		else
		{
			StartContent();
		}
	}

	protected virtual void StartContent()
	{
		isContentStarted = true;
	}

	protected virtual void StopContent()
	{
		isContentStarted = false;
	}

	// ===============================================================
	// Intro
	// ===============================================================
	protected bool ShouldShowIntro()
	{
		return hasIntro && PlayerPrefs.GetInt(name + "-SeenIntro", 0) <= 0;
	}

	protected void IntroSeen()
	{
		PlayerPrefs.SetInt(name + "-SeenIntro", 1);
		PlayerPrefs.Save();
	}

	protected virtual void LoadIntro()
	{
		EventController.Instance.IntroStart();
	}

	protected virtual void ShowIntro()
	{
		IntroSeen();
		isShowingIntro = true;
		EventController.Instance.ShowIntroHost(introHostVOLines, introHostPoses);
	}

	void IntroHostDone()
	{
		// a host that finishes after a skip no longer leads anywhere
		if (isShowingIntro)
		{
			HandleIntroHostDone();
		}
	}

	protected virtual void HandleIntroHostDone()
	{
		IntroComplete();
	}

	protected virtual void IntroComplete()
	{
		isIntroComplete = true;
		HideIntro();
	}

	protected virtual void HideIntro(bool revealButtons = true)
	{
		isShowingIntro = false;
		isShowingSecondaryIntro = false;
		EventController.Instance.IntroEnd();
		EventController.Instance.HideSkipButton(true);

		if (revealButtons)
		{
			EventController.Instance.RevealBackButton(true);
			EventController.Instance.RevealEggButton(true);
		}

		if (!isContentStarted)
		{
			StartContent();
		}
	}

	// ===============================================================
	// Secondary intro
	// ===============================================================
	protected virtual bool ShouldShowSecondaryIntro()
	{
		return false;
	}

	protected void SecondaryIntroSeen()
	{
		PlayerPrefs.SetInt(name + "-SeenSecondaryIntro", 1);
		PlayerPrefs.Save();
	}

	protected virtual void LoadSecondaryIntro()
	{
		EventController.Instance.IntroStart();
	}

	protected virtual void ShowSecondaryIntro()
	{
		SecondaryIntroSeen();
		isShowingSecondaryIntro = true;
	}

	protected virtual void SecondaryIntroComplete()
	{
		HideIntro();
	}

	// ===============================================================
	// Buttons
	// ===============================================================
	protected virtual void HandleSkipButton()
	{
		if (isShowingIntro)
		{
			BraviRix.instance.StopVO();
			IntroComplete();
		}
	}

	protected virtual void HandleClick(tk2dUIItem clickedItem)
	{
	}
}
