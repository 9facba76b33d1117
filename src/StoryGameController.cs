/*
 * Drives a book-reading screen that opens a picture book, shows one page scene at a time and reads
 * it aloud while highlighting the words. Start styles the chosen book, then OpenBook zooms in and
 * loads page 1. Each Next or Previous click runs a coroutine that changes currentPageNum and calls
 * LoadPageNumber, which adds that page's scene additively and lays the words out word by word.
 * OnSceneLoaded and WaitForAnimationCompletion then play a page-turn animation using a texture
 * captured from pageCam. After that they drop the old scene, time the word highlighting to the
 * voice clip and clear isLoading. isLoading is the shared flag that blocks clicks while any of
 * this runs.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class StoryGameController : MonoBehaviour
{
	private int _bookID = 1;

	private int _currentPageNum;

	private float turnTime = 2f;

	private int priorPage;

	/// <summary>
	/// Button items registered by SetButtonHandles, so OnEnable and OnDisable can attach and detach
	/// the same three handlers.
	/// </summary>
	private List<tk2dUIItem> items = new List<tk2dUIItem>();

	/// <summary>
	/// Scene of the page on screen, unloaded on the next turn; tempNewScene holds a page loaded by
	/// a backward turn until its animation ends.
	/// </summary>
	private Scene currentScene;

	private Scene tempNewScene;

	public tk2dCamera pageTurningCam;

	public tk2dCamera pageCam;

	public tk2dCamera mainCam;

	[HideInInspector]
	public bool isLoading;

	private bool isTurningLeft;

	/// <summary>
	/// True during a backward turn: the new page is drawn on the Invisible layer, captured into a
	/// texture and only then shown.
	/// </summary>
	private bool isRenderingLeft;

	private bool isRoundComplete;

	/// <summary>
	/// Set while the left-side words are being built; CheckPosition clears it, and
	/// WaitForLeftPageLoading waits for it.
	/// </summary>
	private bool isLoadingText;

	[HideInInspector]
	public bool isTextHighlighting;

	private bool isNavExit;

	private bool isLoadingPage;

	private GameObject btnNext;

	private GameObject btnPrevious;

	private GameObject btnNextLeft;

	private GameObject btnPreviousLeft;

	private Text textBox;

	private Text textBoxLeft;

	public Texture2D pageTexture;

	public Material pageFront;

	public GameObject PageTurnMesh;

	private LayerMask invisibleMask;

	private LayerMask storyMask;

	[HideInInspector]
	public List<string> storyText = new List<string>();

	private List<GameObject> storyTextObj = new List<GameObject>();

	private List<GameObject> storyTextObjLeft = new List<GameObject>();

	/// <summary>
	/// Original reference resolution for each canvas scaler, recorded the first time the scaler is
	/// seen.
	/// </summary>
	private Dictionary<CanvasScaler, Vector2> referenceResolutions = new Dictionary<CanvasScaler, Vector2>();

	private GameObject cover;

	private GameObject book;

	public GameObject bookBack;

	public GameObject openBook;

	public GameObject pageLeft;

	private Transform backCover;

	private Transform bookcover;

	public GameObject outerMask;

	public GameObject innerMask;

	public Text theEnd;

	public SyllableCounter syllableCounter;

	public int bookID
	{
		get
		{
			return _bookID;
		}
		private set
		{
			_bookID = value;
		}
	}

	public int currentPageNum
	{
		get
		{
			return _currentPageNum;
		}
		private set
		{
			_currentPageNum = value;
		}
	}

	private void OnEnable()
	{
		foreach (tk2dUIItem item in items)
		{
			if (item != null)
			{
				item.OnClickUIItem += HandleClick;
				item.OnDownUIItem += OnDown;
				item.OnReleaseUIItem += OnRelease;
			}
		}
	}

	private void OnDisable()
	{
		foreach (tk2dUIItem item in items)
		{
			if (item != null)
			{
				item.OnClickUIItem -= HandleClick;
				item.OnDownUIItem -= OnDown;
				item.OnReleaseUIItem -= OnRelease;
			}
		}
	}

	private void Awake()
	{
		// Layer masks are bit fields, so shifting 1 by the layer index gives a mask that selects
		// only that layer.
		invisibleMask = 1 << LayerMask.NameToLayer("Invisible");
		storyMask = 1 << LayerMask.NameToLayer("StoryBook");
	}

	private void Start()
	{
		SceneManager.sceneLoaded += OnSceneLoaded;
		EventController.Instance.OnNavBackButton += NavBackButton;
		EventController.Instance.OnContentResume += OnContentResume;
		Init();
		LoadBookNumber(UIManager_StoriesSelect.chosenBook);
		StartOpenBook();
	}

	private void OnDestroy()
	{
		SceneManager.sceneLoaded -= OnSceneLoaded;
		EventController.Instance.OnNavBackButton -= NavBackButton;
		EventController.Instance.OnContentResume -= OnContentResume;
		// Removes the end-of-book voice handler too, in case PlayVO subscribed it on the last page
		// and the clip never finished.
		BraviRix.instance.OnVOComplete -= OnENDVOComplete;
		StoryLoaderData.ClearData();
	}

	private void OnSceneLoaded(Scene newScene, LoadSceneMode lsMode)
	{
		UnLoadVO();
		if (!isRenderingLeft)
		{
			// Unity's null check also treats a texture removed by DestroyImmediate as null, so no
			// turn is animated while no page capture exists.
			if (pageTexture != null)
			{
				AnimatePageTurn();
			}
			LoadVO();
			currentScene = newScene;
			Resources.UnloadUnusedAssets();
		}
		else
		{
			// The new page scene is kept aside and its objects moved to the Invisible layer. With
			// pageCam culling only that layer, the new page can be captured without appearing on
			// screen yet.
			tempNewScene = newScene;
			Transform[] pageTransforms = GameObject.Find("PGRoot" + currentPageNum).GetComponentsInChildren<Transform>();
			foreach (Transform child in pageTransforms)
			{
				child.gameObject.layer = LayerMask.NameToLayer("Invisible");
			}
			pageCam.ScreenCamera.cullingMask = invisibleMask;
			StartCoroutine(WaitForLeftPageLoading());
		}
		// Objects named TempCam and TempUIManager are destroyed after every page load; clearing
		// isLoadingPage releases the wait in OpenBook.
		UnityEngine.Object.Destroy(GameObject.Find("TempCam"));
		UnityEngine.Object.Destroy(GameObject.Find("TempUIManager"));
		isLoadingPage = false;
	}

	private IEnumerator WaitForLeftPageLoading()
	{
		// The left-side text is laid out one frame after it is created, so the capture waits for
		// that layout plus one more frame before rendering.
		while (isLoadingText)
		{
			yield return null;
		}
		yield return null;
		RenderCameraTexture();
		AnimatePageTurn();
	}

	public void Init()
	{
		BraviRix.instance.LoadSFXSet(BraviRixSFX.Game_Stories);
		// Finds the right-side and left-side text boxes and the four page buttons by fixed paths
		// under openBook. Only BtnNext and BtnPrevious get click handlers.
		textBox = openBook.transform.Find("StoryTextBG/Canvas/TextBox").GetComponentInChildren<Text>(true);
		textBoxLeft = openBook.transform.Find("StoryTextBGLEFT/Canvas/TextBox").GetComponentInChildren<Text>(true);
		btnNext = openBook.transform.Find("BtnNext").gameObject;
		SetButtonHandles(btnNext);
		btnPrevious = openBook.transform.Find("BtnPrevious").gameObject;
		SetButtonHandles(btnPrevious);
		btnNextLeft = openBook.transform.Find("StoryTextBGLEFT/BtnNextLEFT").gameObject;
		btnPreviousLeft = openBook.transform.Find("StoryTextBGLEFT/BtnPreviousLEFT").gameObject;
		book = GameObject.Find("Book");
		pageLeft.SetActive(false);
		openBook.SetActive(false);
		cover = GameObject.Find("Book/Cover");
		backCover = bookBack.transform.Find("BookBackCover");
		bookcover = book.transform.Find("Cover/book_cover");
	}

	public void LoadBookNumber(int bookNumber)
	{
		bookID = bookNumber;
		Debug.Log("Load Book: " + bookID);
		StoryLoaderData.LoadJsonStoryData(bookID);
		LoadVO();
		// Only books 1 to 3 get their own back colour, cover texture and mask sprite; any other
		// number keeps whatever is already set.
		if (bookNumber == 1)
		{
			backCover.GetComponent<tk2dSprite>().SetSprite("BlueBack");
			bookcover.GetComponent<MeshRenderer>().material.mainTexture = Resources.Load("Game_Stories/Cover1") as Texture2D;
			innerMask.GetComponent<tk2dSprite>().SetSprite("MaskBlue");
		}
		else if (bookNumber == 2)
		{
			backCover.GetComponent<tk2dSprite>().SetSprite("GreenBack");
			bookcover.GetComponent<MeshRenderer>().material.mainTexture = Resources.Load("Game_Stories/Cover2") as Texture2D;
			innerMask.GetComponent<tk2dSprite>().SetSprite("MaskGreen");
		}
		else if (bookNumber == 3)
		{
			backCover.GetComponent<tk2dSprite>().SetSprite("RedBack");
			bookcover.GetComponent<MeshRenderer>().material.mainTexture = Resources.Load("Game_Stories/Cover3") as Texture2D;
			innerMask.GetComponent<tk2dSprite>().SetSprite("MaskRed");
		}
	}

	public void StartOpenBook()
	{
		PlayVO();
		StartCoroutine(OpenBook());
	}

	public void LoadPageNumber()
	{
		isLoadingPage = true;
		// StopCoroutine with a string stops only coroutines started by name, which is how
		// PlayStoryVO starts HighlightText.
		StopCoroutine("HighlightText");
		LoadPageSFX();
		// Scene names join the book and page numbers, e.g. book 2 page 3 loads "StoryBook2_3".
		SceneManager.LoadScene("StoryBook" + bookID + "_" + currentPageNum, LoadSceneMode.Additive);
		// A forward turn builds the words in the visible right text box now. A backward turn
		// builds them in the left box, which is captured into the turn texture.
		if (!isTurningLeft)
		{
			BreakUpStoryText(false);
			LoadStoryTextObjects(false);
			CheckButtonsEnabling();
		}
		else
		{
			BreakUpStoryText(true);
			LoadStoryTextObjects(true);
			CheckButtonsEnablingLeft();
		}
		Dictionary<string, object> contextData = new Dictionary<string, object>
		{
			{
				"Book",
				bookID.ToString()
			},
			{
				"Page",
				currentPageNum.ToString()
			}
		};
		AnalyticsManager.TrackAction("StoryPageViewed", contextData);
	}

	private void SetButtonHandles(GameObject btn)
	{
		// The item is taken from the button root for the list but looked up in its children for
		// subscribing, including inactive ones.
		items.Add(btn.GetComponent<tk2dUIItem>());
		btn.GetComponentInChildren<tk2dUIItem>(true).OnClickUIItem += HandleClick;
		btn.GetComponentInChildren<tk2dUIItem>(true).OnDownUIItem += OnDown;
		btn.GetComponentInChildren<tk2dUIItem>(true).OnReleaseUIItem += OnRelease;
	}

	private void HandleClick(tk2dUIItem clickedItem)
	{
		// isLoading acts as a lock: only one page change can be in progress, and it stays set
		// until the turn or the book opening finishes.
		if (isLoading)
		{
			return;
		}
		isLoading = true;
		BraviRix.instance.PlaySound("page_flip_button", BraviRixSFX.Game_Stories, 1f, 1f);
		// Dispatch goes by the clicked object's name, so the scene objects must keep the names
		// BtnNext and BtnPrevious.
		switch (clickedItem.name)
		{
		case "BtnNext":
			StartCoroutine(BtnNextPage());
			break;
		case "BtnPrevious":
			StartCoroutine(BtnPreviousPage());
			break;
		}
	}

	private void OnRelease(tk2dUIItem clickedItem)
	{
		// Killing running tweens first keeps a quick press and release from fighting over the
		// scale; OutBack with overshoot 5 lets the button spring slightly past full size.
		DOTween.Kill(clickedItem.transform);
		clickedItem.transform.DOScale(Vector3.one * 1f, 0.25f).SetEase(Ease.OutBack, 5f);
	}

	private void OnDown(tk2dUIItem clickedItem)
	{
		if (!isLoading)
		{
			DOTween.Kill(clickedItem.transform);
			clickedItem.transform.localScale = Vector3.one * 0.8f;
		}
	}

	private void AnimatePageTurn()
	{
		PageTurnMesh.SetActive(true);
		if (isTurningLeft)
		{
			PageTurnMesh.GetComponent<Animator>().Play("TurnStateLeft", 0, 0f);
		}
		else
		{
			PageTurnMesh.GetComponent<Animator>().Play("TurnState", 0, 0f);
		}
		// Random.Range with integers excludes the upper bound, so this picks "page_flip_1" or
		// "page_flip_2".
		BraviRix.instance.PlaySound("page_flip_" + UnityEngine.Random.Range(1, 3), BraviRixSFX.Game_Stories, 1f, 1f);
		StartCoroutine(WaitForAnimationCompletion());
	}

	/// <summary>
	/// The 0.3 second wait lets the button's release tween play before the page work starts.
	/// </summary>
	private IEnumerator BtnNextPage()
	{
		yield return new WaitForSeconds(0.3f);
		priorPage = currentPageNum;
		currentPageNum++;
		isTurningLeft = false;
		isRenderingLeft = false;
		// The current page is captured before its scene is unloaded. The turn mesh is parked in
		// its default state showing this capture while the next page loads.
		RenderCameraTexture();
		PageTurnMesh.SetActive(true);
		PageTurnMesh.GetComponent<Animator>().Play("DefaultState", 0, 0f);
		yield return null;
		if (currentScene.IsValid())
		{
			ClearSceneData();
			SceneManager.UnloadSceneAsync(currentScene);
			Resources.UnloadUnusedAssets();
		}
		Dictionary<string, object> contextData = new Dictionary<string, object>
		{
			{
				"Book",
				bookID.ToString()
			},
			{
				"Page",
				currentPageNum.ToString()
			}
		};
		AnalyticsManager.TrackAction("StoryNextButton", contextData);
		LoadPageNumber();
		// Reaching page 10 marks the round complete, so NavBackButton reports completion instead
		// of returning to book selection.
		if (currentPageNum == 10)
		{
			EndOfBook();
		}
	}

	private IEnumerator BtnPreviousPage()
	{
		// Nothing is captured here. The capture of the earlier page happens in
		// WaitForLeftPageLoading, after its scene has loaded.
		yield return new WaitForSeconds(0.3f);
		priorPage = currentPageNum;
		currentPageNum--;
		isTurningLeft = true;
		isRenderingLeft = true;
		Dictionary<string, object> contextData = new Dictionary<string, object>
		{
			{
				"Book",
				bookID.ToString()
			},
			{
				"Page",
				currentPageNum.ToString()
			}
		};
		AnalyticsManager.TrackAction("StoryPrevButton", contextData);
		LoadPageNumber();
	}

	private void EndOfBook()
	{
		isRoundComplete = true;
	}

	private void CheckButtonsEnabling()
	{
		// Previous is hidden on page 1 and Next from page 10 on, where the end text is shown in
		// its place.
		if (currentPageNum < 2)
		{
			btnPrevious.SetActive(false);
		}
		else
		{
			btnPrevious.SetActive(true);
		}
		if (currentPageNum > 9)
		{
			btnNext.SetActive(false);
			theEnd.gameObject.SetActive(true);
		}
		else
		{
			btnNext.SetActive(true);
			theEnd.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Mirrors CheckButtonsEnabling for the left-side copies shown in the backward-turn capture,
	/// without the end text.
	/// </summary>
	private void CheckButtonsEnablingLeft()
	{
		if (currentPageNum < 2)
		{
			btnPreviousLeft.SetActive(false);
		}
		else
		{
			btnPreviousLeft.SetActive(true);
		}
		if (currentPageNum > 9)
		{
			btnNextLeft.SetActive(false);
		}
		else
		{
			btnNextLeft.SetActive(true);
		}
	}

	private IEnumerator WaitForAnimationCompletion()
	{
		// One frame is skipped so the animator has entered the state Play requested before the
		// TurnPage and TurnPageLeft tags are polled.
		yield return null;
		while (PageTurnMesh.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsTag("TurnPage") || PageTurnMesh.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsTag("TurnPageLeft"))
		{
			yield return null;
		}
		// After a backward turn the hidden page is moved back to the StoryBook layer and its text
		// rebuilt on the right. The old scene is unloaded only a second later, after which
		// tempNewScene becomes the current scene.
		if (isTurningLeft)
		{
			Transform[] pageTransforms = GameObject.Find("PGRoot" + currentPageNum).GetComponentsInChildren<Transform>();
			foreach (Transform child in pageTransforms)
			{
				child.gameObject.layer = LayerMask.NameToLayer("StoryBook");
			}
			pageCam.ScreenCamera.cullingMask = storyMask;
			CheckButtonsEnabling();
			BreakUpStoryText(false);
			LoadStoryTextObjects(false);
			yield return new WaitForSeconds(1f);
			if (currentScene.IsValid())
			{
				ClearSceneData();
				SceneManager.UnloadSceneAsync(currentScene);
			}
			currentScene = tempNewScene;
			LoadVO();
		}
		if (isTurningLeft)
		{
			yield return null;
		}
		PageTurnMesh.SetActive(false);
		// The captured texture is destroyed once the turn has played, so each turn allocates a
		// fresh one in RenderCameraTexture.
		UnityEngine.Object.DestroyImmediate(pageTexture);
		Resources.UnloadUnusedAssets();
		SetPageHighlightTime();
		PlayStoryVO();
		isLoading = false;
	}

	public void PlayStoryVO()
	{
		StopCoroutine("HighlightText");
		ResetTextColor();
		PlayVO();
		// Started by name so that the string StopCoroutine calls elsewhere can stop it.
		StartCoroutine("HighlightText");
	}

	private void ResetTextColor()
	{
		for (int i = 0; i < storyTextObj.Count; i++)
		{
			storyTextObj[i].GetComponentInChildren<Text>().color = new Color(0.34509805f, 56f / 255f, 19f / 255f);
		}
	}

	private void SetPageHighlightTime()
	{
		int syllableCount = CountPageTextSyllables();
		float voTime = GetVOTime();
		// Gives each syllable a share of the clip length scaled by 0.75, e.g. a 6 second clip over
		// 20 syllables gives 6 / 20 * 0.75 = 0.225.
		float highlightSpeed = voTime / syllableCount * 0.75f;
		syllableCounter.highlightSpeed = highlightSpeed;
	}

	private int CountPageTextSyllables()
	{
		int syllableCount = 0;
		for (int i = 0; i < storyTextObj.Count; i++)
		{
			// Counts only the right-side words, which are the ones HighlightText walks through.
			syllableCount += syllableCounter.CountSyllables(storyTextObj[i].GetComponentInChildren<Text>().text);
		}
		return syllableCount;
	}

	private IEnumerator HighlightText()
	{
		isTextHighlighting = true;
		yield return new WaitForSeconds(0.1f);
		for (int i = 0; i < storyTextObj.Count; i++)
		{
			// Words are highlighted one after another, each waiting for the previous word's
			// highlight coroutine to end.
			yield return StartCoroutine(syllableCounter.WordHighlight(storyTextObj[i].GetComponentInChildren<Text>()));
		}
		isTextHighlighting = false;
	}

	private void ClearSceneData()
	{
		// Root objects are destroyed immediately, before UnloadSceneAsync, so the old page
		// vanishes in the same frame.
		if (currentScene.IsValid())
		{
			GameObject[] rootGameObjects = currentScene.GetRootGameObjects();
			foreach (GameObject rootObject in rootGameObjects)
			{
				UnityEngine.Object.DestroyImmediate(rootObject);
			}
		}
	}

	private void RenderCameraTexture()
	{
		// The active render texture is saved and restored so other rendering is not left pointing
		// at the temporary target.
		RenderTexture previousActive = RenderTexture.active;
		pageCam.ScreenCamera.targetTexture = new RenderTexture(2048, 2048, 24);
		RenderTexture.active = pageCam.ScreenCamera.targetTexture;
		pageCam.ScreenCamera.Render();
		RenderTexture targetTexture = pageCam.ScreenCamera.targetTexture;
		pageTexture = new Texture2D(2048, 2048);

		// ReadPixels copies from RenderTexture.active, which at this point holds the pageCam
		// render; Apply uploads the pixels so pageFront shows them.
		pageTexture.ReadPixels(new Rect(0f, 0f, pageTexture.width, pageTexture.height), 0, 0);
		pageTexture.Apply();
		pageFront.mainTexture = pageTexture;
		pageCam.ScreenCamera.targetTexture = null;
		RenderTexture.active = previousActive;
		UnityEngine.Object.Destroy(targetTexture);
	}

	private IEnumerator OpenBook()
	{
		isLoading = true;
		// currentPageNum starts at 0, so opening the book moves it to page 1.
		currentPageNum++;
		yield return StartCoroutine(ZoomInBook());

		outerMask.SetActive(true);
		theEnd.text = StoryLoaderData.end;
		bookBack.transform.Find("PagesClosed").transform.localScale = new Vector3(1.021f, 2.2f, 0.98f);
		openBook.SetActive(true);
		LoadPageNumber();
		yield return null;
		// isLoadingPage is cleared in OnSceneLoaded, so the cover opens only after page 1's scene
		// has loaded.
		while (isLoadingPage)
		{
			yield return null;
		}
		yield return new WaitForSeconds(0.3f);
		yield return StartCoroutine(OpenCover());
		pageLeft.SetActive(true);
		book.transform.Find("Cover/book_cover").GetComponent<MeshRenderer>().material.mainTexture = null;
		book.SetActive(false);
		innerMask.SetActive(true);
		SetPageHighlightTime();
		PlayStoryVO();
		Resources.UnloadUnusedAssets();
		isLoading = false;
	}

	private IEnumerator ZoomInBook()
	{
		// Only the book's own move is awaited; the other tweens use the same turnTime and run
		// alongside it.
		Tween bookTween = book.transform.DOLocalMove(new Vector3(-48f, -118f, 0f), turnTime);
		bookBack.transform.DOLocalMove(new Vector3(0f, -75f, 98f), turnTime);
		book.transform.DOScale(1.01f, turnTime);
		bookBack.transform.DOScale(1.0555f, turnTime);
		bookcover.DOScale(Vector3.one, turnTime);
		yield return bookTween.WaitForCompletion();
	}

	private IEnumerator OpenCover()
	{
		Transform coverPage = book.transform.Find("Cover/book_cover/CoverPage");
		// LocalAxisAdd rotates the cover a further 180 degrees about Y from its current angle,
		// swinging it open.
		Tween bookTween = cover.transform.DOLocalRotate(new Vector3(0f, 180f, 0f), turnTime, RotateMode.LocalAxisAdd).SetEase(Ease.InOutQuad);
		book.transform.DOScale(1f, turnTime);
		Tween coverTween = coverPage.DOScale(new Vector3(1f, 1f, 1.006f), turnTime);
		backCover.DOScaleX(1.06f, turnTime);
		yield return bookTween.WaitForCompletion();
		yield return coverTween.WaitForCompletion();
	}

	public void NavBackButton()
	{
		// isNavExit makes OnContentResume go back to book selection if content resumes after this
		// exit request.
		isNavExit = true;
		BraviRix.instance.StopVO();
		UnLoadVO();
		UnLoadPageSFX();
		if (isRoundComplete)
		{
			EventController.Instance.RoundComplete();
		}
		else
		{
			LoaderManager.Instance.LoadScene(LoadableScene.Game_Stories_Select, true);
		}
	}

	private void OnContentResume()
	{
		if (isNavExit)
		{
			LoaderManager.Instance.LoadScene(LoadableScene.Game_Stories_Select, true);
		}
	}

	private void LoadVO()
	{
		// The page number is padded to two digits, e.g. book 1 page 3 gives "stories_b1_03". The
		// enum member is looked up by name, one per book.
		string[] clipIDArray = new string[1] { "stories_b" + bookID + "_" + string.Format("{0:00}", currentPageNum) };
		BraviRix.instance.LoadVOClips(clipIDArray, (BraviRixVO)Enum.Parse(typeof(BraviRixVO), "Game_Stories__Book" + bookID));
	}

	private void UnLoadVO()
	{
		string[] clipIDArray = new string[1] { "stories_b" + bookID + "_" + string.Format("{0:00}", priorPage) };
		BraviRix.instance.UnloadVOClips(clipIDArray, (BraviRixVO)Enum.Parse(typeof(BraviRixVO), "Game_Stories__Book" + bookID));
	}

	private void PlayVO()
	{
		BraviRix.instance.PlayVO("stories_b" + bookID + "_" + string.Format("{0:00}", currentPageNum), (BraviRixVO)Enum.Parse(typeof(BraviRixVO), "Game_Stories__Book" + bookID));
		// On the final page, the end-of-book clip is queued to play after the page clip.
		if (currentPageNum == StoryLoaderData.pages.Count)
		{
			BraviRix.instance.OnVOComplete += OnENDVOComplete;
		}
	}

	private float GetVOTime()
	{
		return BraviRix.instance.GetVOTime("stories_b" + bookID + "_" + string.Format("{0:00}", currentPageNum), (BraviRixVO)Enum.Parse(typeof(BraviRixVO), "Game_Stories__Book" + bookID));
	}

	private void LoadPageSFX()
	{
		// Maps each book and page to one flat list index, ten entries per book: book 1 page 1
		// gives 0, book 2 page 3 gives 12.
		int sfxIndex = bookID * 10 + currentPageNum - 11;
		BraviRix.instance.LoadSFXClips(StoryBookSFXList.sfxList[sfxIndex].ToArray(), (BraviRixSFX)Enum.Parse(typeof(BraviRixSFX), "Game_Stories__Book" + bookID));
	}

	private void UnLoadPageSFX()
	{
		BraviRix.instance.UnloadSFXSet((BraviRixSFX)Enum.Parse(typeof(BraviRixSFX), "Game_Stories__Book" + bookID));
	}

	private void OnENDVOComplete(string ID)
	{
		// Unsubscribes first so the follow-up clip's own completion does not call this again.
		BraviRix.instance.OnVOComplete -= OnENDVOComplete;
		BraviRix.instance.PlayVO("general_09", BraviRixVO.Game_Stories);
	}

	private void BreakUpStoryText(bool isLeft)
	{
		if (isLeft)
		{
			// Marks left text as loading until CheckPosition has placed the words.
			isLoadingText = true;
		}
		ClearStoryText(isLeft);
		// Pages are stored from index 0, so page n reads entry n - 1; words are split on single
		// spaces.
		string[] words = StoryLoaderData.pages[currentPageNum - 1].Split(' ');
		for (int i = 0; i < words.Length; i++)
		{
			storyText.Add(words[i]);
		}
	}

	private void LoadStoryTextObjects(bool isLeft)
	{
		CanvasScaler canvasScaler;
		canvasScaler = ((!isLeft) ? openBook.transform.Find("StoryTextBG/Canvas").GetComponent<CanvasScaler>() : openBook.transform.Find("StoryTextBGLEFT/Canvas").GetComponent<CanvasScaler>());
		float textScale = 1f;
		// Screen width in inches picks a text scale: below 7 inches 6 inches gives 6 / 7 * 1.1 ≈
		// 0.94, between 7 and 10 inches 8 inches gives 0.88, and 10 inches or more leaves 1.
		float screenInches = Screen.width / Screen.dpi;
		if (screenInches < 7f)
		{
			textScale = screenInches / 7f * 1.1f;
		}
		else if (screenInches < 10f)
		{
			textScale = screenInches / 10f * 1.1f;
		}
		// Each scaler's own reference resolution is kept from its first page, so the scale is not
		// applied again on every page.
		if (!referenceResolutions.ContainsKey(canvasScaler))
		{
			referenceResolutions[canvasScaler] = canvasScaler.referenceResolution;
		}
		canvasScaler.referenceResolution = new Vector2(referenceResolutions[canvasScaler].x * textScale, referenceResolutions[canvasScaler].y * textScale);
		float textPosX = textBox.GetComponent<RectTransform>().anchoredPosition.x;
		for (int i = 0; i < storyText.Count; i++)
		{
			// Each word becomes its own prefab instance, so each can be placed and highlighted on
			// its own. Left-side words go to the Invisible layer for capture.
			GameObject wordObj = UnityEngine.Object.Instantiate(Resources.Load("Game_Stories/TextUI_Prefab")) as GameObject;
			wordObj.name = storyText[i];
			if (isLeft)
			{
				wordObj.transform.SetParent(textBoxLeft.transform);
				wordObj.layer = LayerMask.NameToLayer("Invisible");
			}
			else
			{
				wordObj.transform.SetParent(textBox.transform);
			}
			wordObj.transform.localScale = Vector3.one;
			wordObj.transform.localPosition = Vector3.zero;
			wordObj.GetComponentInChildren<Text>().text = storyText[i];
			if (isLeft)
			{
				storyTextObjLeft.Add(wordObj);
			}
			else
			{
				storyTextObj.Add(wordObj);
			}
		}
		// Layout is deferred to a coroutine so it can run after the new objects have been through
		// a frame.
		StartCoroutine(CheckPosition(textPosX, isLeft));
	}

	private IEnumerator CheckPosition(float textPos, bool isLeft)
	{
		// Word sizes are read from each word's first child, so one frame is waited before reading
		// them.
		yield return null;
		GameObject prevStoryObj = null;
		float posY = 66f;
		float posX = textPos;
		float buffer = 15f;
		int totalLineCount = 1;
		int currentLine = 0;
		List<GameObject> newLineObj = new List<GameObject>();
		GameObject lineObj = new GameObject("NewLineObj");
		newLineObj.Add(lineObj);
		// A word containing a newline begins a new line, so the line count is one plus the number
		// of such words; one empty line object is made per line.
		for (int k = 0; k < storyText.Count; k++)
		{
			if (storyText[k].Contains("\n"))
			{
				totalLineCount++;
				lineObj = new GameObject("NewLineObj");
				newLineObj.Add(lineObj);
			}
		}
		float[] totalLineSize = new float[totalLineCount];
		// Texts of one or two lines start at y 20 instead of 66; each new line sits 66 below the
		// previous word.
		if (totalLineCount == 1)
		{
			posY = 20f;
		}
		else if (totalLineCount == 2)
		{
			posY = 20f;
		}
		List<GameObject> storyObjs;
		if (isLeft)
		{
			storyObjs = storyTextObjLeft;
		}
		else
		{
			storyObjs = storyTextObj;
		}
		for (int i = 0; i < storyObjs.Count; i++)
		{
			if (prevStoryObj == null)
			{
				newLineObj[currentLine].AddComponent<RectTransform>();
				if (isLeft)
				{
					newLineObj[currentLine].transform.SetParent(textBoxLeft.transform);
				}
				else
				{
					newLineObj[currentLine].transform.SetParent(textBox.transform);
				}
				newLineObj[currentLine].transform.localPosition = Vector3.zero;
				storyObjs[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(posX, posY);
				storyObjs[i].transform.SetParent(newLineObj[currentLine].transform);
				// Each line's width is tracked as the sum of word widths plus a 15 unit gap per
				// word, for centring later.
				totalLineSize[currentLine] += storyObjs[i].transform.GetChild(0).GetComponent<RectTransform>().sizeDelta.x + buffer;
			}
			else
			{
				posX += prevStoryObj.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta.x + buffer;
				if (storyObjs[i].GetComponentInChildren<Text>().text.Contains("\n"))
				{
					currentLine++;
					newLineObj[currentLine].AddComponent<RectTransform>();
					if (isLeft)
					{
						newLineObj[currentLine].transform.SetParent(textBoxLeft.transform);
					}
					else
					{
						newLineObj[currentLine].transform.SetParent(textBox.transform);
					}
					newLineObj[currentLine].transform.localPosition = Vector3.zero;
					posY = prevStoryObj.GetComponent<RectTransform>().anchoredPosition.y - 66f;
					// Removes the first character, taken to be the newline that started this line,
					// before the word restarts at the left edge.
					storyObjs[i].GetComponentInChildren<Text>().text = storyObjs[i].GetComponentInChildren<Text>().text.Remove(0, 1);
					posX = textPos;
					totalLineSize[currentLine] = storyObjs[i].transform.GetChild(0).GetComponent<RectTransform>().sizeDelta.x + buffer;
					storyObjs[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(posX, posY);
					storyObjs[i].transform.SetParent(newLineObj[currentLine].transform);
				}
				else
				{
					storyObjs[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(posX, posY);
					storyObjs[i].transform.SetParent(newLineObj[currentLine].transform);
					totalLineSize[currentLine] += storyObjs[i].transform.GetChild(0).GetComponent<RectTransform>().sizeDelta.x + buffer;
				}
			}
			prevStoryObj = storyObjs[i];
		}
		for (int j = 0; j < totalLineCount; j++)
		{
			// Each line container is shifted by half the spare width, e.g. a box 800 wide with a
			// 500 wide line gives (800 - 500) / 2 = 150.
			float x = (textBox.GetComponent<RectTransform>().sizeDelta.x - totalLineSize[j]) / 2f;
			newLineObj[j].GetComponent<RectTransform>().anchoredPosition = new Vector2(x, newLineObj[j].GetComponent<RectTransform>().anchoredPosition.y);
		}
		if (isLeft)
		{
			isLoadingText = false;
		}
	}

	/// <summary>
	/// Destroy is deferred to the end of the frame, so the children stay in place while this index
	/// loop walks them. The line containers under the text box are removed here too.
	/// </summary>
	private void ClearStoryText(bool isLeft)
	{
		storyText.Clear();
		if (isLeft)
		{
			for (int i = 0; i < storyTextObjLeft.Count; i++)
			{
				UnityEngine.Object.Destroy(storyTextObjLeft[i]);
			}
			storyTextObjLeft.Clear();
			for (int j = 0; j < textBoxLeft.transform.childCount; j++)
			{
				UnityEngine.Object.Destroy(textBoxLeft.transform.GetChild(j).gameObject);
			}
		}
		else
		{
			for (int k = 0; k < storyTextObj.Count; k++)
			{
				UnityEngine.Object.Destroy(storyTextObj[k]);
			}
			storyTextObj.Clear();
			for (int l = 0; l < textBox.transform.childCount; l++)
			{
				UnityEngine.Object.Destroy(textBox.transform.GetChild(l).gameObject);
			}
		}
	}
}
