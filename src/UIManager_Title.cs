/*
 * Drives the title screen. Start picks localized logo sprites, loads an idle character rig under
 * each child of "Daldedor" with a clickable collider, and sets up the looping tile and prompt
 * animations. Starting content begins loading the audio bundle; its completion shows the tap
 * prompt, plays the launch VO and starts a repeating VO coroutine. Clicks on Start or Info are
 * ignored until the prompt's scale-in ends. BraviRix subscriptions are made in OnEnable and
 * removed in OnDisable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class UIManager_Title : UIManager
{
	public tk2dSprite logoBack;
	public tk2dSprite logoLabel;
	public tk2dSprite tapLabel;
	public InfoOverlay info;
	public Transform tiles;

	List<tk2dUIItem> daldedorItems;
	Transform tapToStart;
	bool allowStart = false;

	protected override void OnEnable()
	{
		base.OnEnable();

		BraviRix.instance.OnAssetBundleProgress += HandleAssetBundleProgress;
		// The completion handler is the only path that shows the prompt and sets allowStart, so it
		// must be subscribed before the download coroutine finishes.
		BraviRix.instance.OnAssetBundleComplete += HandleAssetBundleComplete;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		
		// daldedorItems is created in Start, so this loop throws if the object is disabled before
		// Start has run.
		info.OnClosed -= HandleInfoClosed;

		foreach (var item in daldedorItems)
		{
			item.OnClickUIItem -= HandleDaldedor;
		}

		BraviRix.instance.OnAssetBundleProgress -= HandleAssetBundleProgress;
		BraviRix.instance.OnAssetBundleComplete -= HandleAssetBundleComplete;
	}

	protected override void Start()
	{
		string localeString = CuriousLocalization.GetLanguage();

		logoBack.SetSprite("logo_bg_" + localeString);
		logoLabel.SetSprite("logo_" + localeString);
		tapLabel.SetSprite("start_" + localeString);

		info.Hide();
		info.OnClosed += HandleInfoClosed;

		Transform daldedorRoot = this.transform.Find("Daldedor");
		daldedorItems = new List<tk2dUIItem>();
		foreach (Transform daldedorHolder in daldedorRoot)
		{
			// Child names under "Daldedor" must match DaldedorID members exactly, or Enum.Parse
			// throws.
			DaldedorID daldedorID = (DaldedorID)Enum.Parse(typeof(DaldedorID), daldedorHolder.name);
			DaldedorData daldedorData = DaldedorData.DataForDaldedor(daldedorID);
			DaldedorRig rig = DaldedorLoader.Instance.LoadDaldedorRigIntoParent(daldedorData, daldedorHolder, LoadableScene.Title);
			rig.Idle(true);

			CircleCollider2D collider = daldedorHolder.gameObject.AddComponent<CircleCollider2D>();
			// Example: a size that casts to 200 with titleScale 0.5 gives radius 50. The offset
			// raises the centre by that radius, so the circle's bottom sits at the holder's
			// origin.
			collider.radius = (int)daldedorData.size * daldedorData.titleScale * 0.5f;
			collider.offset = Vector2.up * collider.radius;

			tk2dUIItem uiItem = daldedorHolder.gameObject.AddComponent<tk2dUIItem>();
			uiItem.OnClickUIItem += HandleDaldedor;
			daldedorItems.Add(uiItem);
		}

		// hide it and animate it in
		tapToStart = this.transform.Find("TapToStart");
		// Starts tilted 4 degrees and at zero scale, hidden; ShowTapToStart scales it in and rocks
		// it between 4 and -4 degrees.
		tapToStart.localEulerAngles = Vector3.forward * 4;
		tapToStart.localScale = Vector3.zero;

		SpinningRays rays = this.transform.Find("Rays").GetComponent<SpinningRays>();
		rays.Play();

		// Slides the tiles to local x -800 over 15 seconds at constant speed, then jumps back and
		// repeats forever.
		tiles.DOLocalMoveX(-800, 15).SetLoops(-1, LoopType.Restart).SetEase(Ease.Linear);

		base.Start();
	}

	void Update()
	{
		// hardware back button
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			HandleDeviceBackButton();
		}
	}

	public void HandleDeviceBackButton()
	{
		// The back key first closes an open info overlay; it quits only when none is open and only
		// on Android.
		if (info.gameObject.activeSelf)
		{
			info.Hide();
			return;
		}

		if (Application.platform == RuntimePlatform.Android)
		{
			Application.Quit();
		}
	}

	void ShowTapToStart()
	{
		// Scaling in ends with TapToStartShown, which is what enables starting.
		tapToStart.DOScale(Vector3.one, 1).SetEase(Ease.OutElastic).OnComplete(TapToStartShown);
		tapToStart.DOLocalRotate(Vector3.forward * -4, 2).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
		tapToStart.DOLocalMoveY(25, 1.8f).SetRelative(true).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
	}

	void TapToStartShown()
	{
		tapToStart.DOScale(Vector3.one * 1.05f, 1.2f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
		allowStart = true;
	}

	void HandleDaldedor(tk2dUIItem clickedItem)
	{
		DaldedorRig rig = clickedItem.GetComponentInChildren<DaldedorRig>();
		rig.Celebrate();
	}

	void HandleAssetBundleProgress(float percent)
	{
		Debug.Log("HandleAssetBundleProgress: " + percent);
	}

	void HandleAssetBundleComplete(bool success)
	{
		Debug.Log("HandleAssetBundleComplete: " + success);
		ShowTapToStart();
		
		// launch_01 plays now and VORoutine follows with launch_02 every 7 seconds; each PlayVO
		// stops any VO still playing.
		BraviRix.instance.PlayVO("launch_01", BraviRixVO.Title);
		StartVORoutine();
	}

	protected override void StartContent()
	{
		base.StartContent();
		StartCoroutine(BraviRix.instance.DownloadAssetBundle());
	}

	void StartVORoutine()
	{
		// Started by name so that StopCoroutine with the same name can end it.
		StartCoroutine("VORoutine");
	}

	void StopVORoutine()
	{
		StopCoroutine("VORoutine");
	}

	IEnumerator VORoutine()
	{
		while(true)
		{
			yield return new WaitForSeconds(7);
			BraviRix.instance.PlayVO("launch_02", BraviRixVO.Title);
		}
	}

	protected override void StopContent()
	{
		base.StopContent();
	}

	void HandleInfoClosed()
	{
		// Resumes the VO loop that opening the info overlay stopped.
		StartVORoutine();
	}

	protected override void HandleClick(tk2dUIItem clickedItem )
	{
		// Before the prompt finishes scaling in, both the start and info buttons do nothing.
		if (!allowStart) return;

		switch (clickedItem.name)
		{
			case "StartButton":
				StopVORoutine();
				BraviRix.instance.PlaySound("ui_play");
				LoaderManager.Instance.LoadScene(LoadableScene.Room_Hub);
				break;
			case "InfoButton":
				StopVORoutine();
				BraviRix.instance.PlaySound("ui_info_button");
				info.Show();
				break;
		}
	}
}
