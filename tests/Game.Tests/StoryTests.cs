/*
 * Sets up the story-book game as its scenes would hold it and reads books through simulated taps.
 * Shelf registers every LoadableScene name plus ten page scenes per book as build scenes. It hooks
 * sceneLoaded so each page scene gets its root and Game_Stories gets a reader. It then runs
 * GameStart, loads the audio bundle and builds the shelf on the select scene. Tests tap a book and
 * the page buttons and check the page number, words, voice line, highlighting and the end of the
 * round. Dispose removes the sceneLoaded handlers and the bundle file. StoryPageToyTests tests
 * single page toys with a camera and audio manager of its own.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class StoryTests : EngineTest, IDisposable
{
	/// <summary>
	/// Set by Reader when Game_Stories loads and null until then, which the loop in Tap allows for.
	/// </summary>
	StoryGameController story;
	GameObject openBook;
	GameObject shelf;

	// A page scene holds its root, named for its page.
	static void PageRoot(Scene scene, LoadSceneMode mode)
	{
		// Only page scenes, named StoryBook<book>_<page>, get a root.
		if (!scene.name.StartsWith("StoryBook"))
			return;
		Scene active = SceneManager.GetActiveScene();
		// New objects go into the active scene, so the page scene is made active just for the
		// root, then the previous scene is restored.
		SceneManager.SetActiveScene(scene);
		// The root is named after the page part of the scene name, e.g. StoryBook2_7 gives
		// PGRoot7.
		new GameObject("PGRoot" + scene.name.Substring(scene.name.IndexOf('_') + 1));
		SceneManager.SetActiveScene(active);
	}

	public void Dispose()
	{
		// xUnit disposes each test class instance after its test. Without this, the static
		// sceneLoaded event would keep calling this instance's handlers in later tests.
		SceneManager.sceneLoaded -= PageRoot;
		SceneManager.sceneLoaded -= Reader;
		if (File.Exists(BraviRixTests.bundlePath))
			File.Delete(BraviRixTests.bundlePath);
	}

	static GameObject At(GameObject root, string path)
	{
		// Each '/'-separated name is handed to GetNewChild in turn, starting at root, and the last
		// object reached is returned.
		foreach (string name in path.Split('/'))
			root = root.transform.GetNewChild(name);
		return root;
	}

	// The game started (with a bundle holding a 6 s narration of book 2's first page when asked) on the shelf, as its
	// scene holds it: a title and the three books.
	void Shelf(bool narration = false)
	{
		// Build scenes are every LoadableScene name, then StoryBook1_1 to StoryBook3_10.
		List<string> scenes = new List<string>(Enum.GetNames(typeof(LoadableScene)));
		for (int b = 1; b <= 3; b++)
			for (int p = 1; p <= 10; p++)
				scenes.Add("StoryBook" + b + "_" + p);
		SceneManager.SetBuildScenes(scenes.ToArray());
		// Hooked before GameStart runs, so every later scene load can add its page root or reader.
		SceneManager.sceneLoaded += PageRoot;
		SceneManager.sceneLoaded += Reader;
		if (narration)
			BraviRixTests.WriteBundle(("vo/game_stories/book2/stories_b2_01.wav", 6f));
		// GameStart.Start is private and static, so it is invoked by reflection.
		typeof(GameStart).GetMethod("Start", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
		// The bundle is read by starting the audio manager's download coroutine directly.
		BraviRix.instance.StartCoroutine(BraviRix.instance.DownloadAssetBundle());
		Frames(0.2f);
		LoaderManager.Instance.LoadScene(LoadableScene.Game_Stories_Select);
		shelf = new GameObject("Shelf");
		// The shelf stays inactive until its four items and its manager are all in place.
		shelf.SetActive(false);
		foreach (string item in new[] { "Title", "Book1", "Book2", "Book3" })
			At(shelf, item).AddComponent<tk2dUIItem>();
		shelf.AddComponent<UIManager_StoriesSelect>();
		shelf.SetActive(true);
		Frames(0.1f);
	}

	// The reader as its scene holds it, built as the scene loads.
	void Reader(Scene scene, LoadSceneMode mode)
	{
		if (scene.name != "Game_Stories")
			return;
		story = new GameObject("Reader").AddComponent<StoryGameController>();
		story.syllableCounter = story.gameObject.AddComponent<SyllableCounter>();
		openBook = story.openBook = new GameObject("OpenBook");
		// Both the right and the left text sides get a scaled canvas and an 800 × 200 text box.
		foreach (string side in new[] { "StoryTextBG", "StoryTextBGLEFT" })
		{
			At(openBook, side + "/Canvas").AddComponent<CanvasScaler>();
			GameObject box = At(openBook, side + "/Canvas/TextBox");
			box.AddComponent<RectTransform>().sizeDelta = new Vector2(800, 200);
			box.AddComponent<Text>();
		}
		foreach (string button in new[] { "BtnNext", "BtnPrevious", "StoryTextBGLEFT/BtnNextLEFT", "StoryTextBGLEFT/BtnPreviousLEFT" })
			At(openBook, button).AddComponent<tk2dUIItem>();
		// Creates Book/Cover/book_cover/CoverPage and puts the renderer on book_cover, CoverPage's
		// parent.
		At(new GameObject("Book"), "Cover/book_cover/CoverPage").transform.parent.gameObject.AddComponent<MeshRenderer>();
		story.bookBack = new GameObject("BookBack");
		tk2dSpriteCollectionData sprites = new GameObject("Sprites").AddComponent<tk2dSpriteCollectionData>();
		At(story.bookBack, "BookBackCover").AddComponent<tk2dSprite>().SetSprite(sprites, "");
		At(story.bookBack, "PagesClosed");
		story.pageLeft = new GameObject("PageLeft");
		story.outerMask = new GameObject("OuterMask");
		story.innerMask = new GameObject("InnerMask");
		story.innerMask.AddComponent<tk2dSprite>().SetSprite(sprites, "");
		story.theEnd = new GameObject("TheEnd").AddComponent<Text>();
		story.PageTurnMesh = new GameObject("PageTurn", typeof(Animator));
		story.pageCam = new GameObject("PageCam", typeof(Camera)).AddComponent<tk2dCamera>();
		story.pageFront = new Material((Shader)null);
		// The word prefab is a RectTransform root with a 100 × 50 Text child, registered under
		// Game_Stories/TextUI_Prefab so it can be loaded by that name.
		GameObject word = new GameObject("TextUI", typeof(RectTransform));
		At(word, "Text").AddComponent<RectTransform>().sizeDelta = new Vector2(100, 50);
		word.transform.GetChild(0).gameObject.AddComponent<Text>();
		EngineHost.RegisterPrefab("Game_Stories/TextUI_Prefab", word);
	}

	// A tap on the item, then the frames a book opening or a page turn takes.
	void Tap(GameObject root, string item)
	{
		tk2dUIItem ui = root.transform.Find(item).GetComponent<tk2dUIItem>();
		ui.HostPress(Vector2.zero);
		ui.HostRelease(Vector2.zero);
		// Always steps at least one 0.1 s frame, then keeps stepping while the reader exists and
		// reports isLoading, for at most 100 steps, 10 s in all.
		for (int i = 0; i < 100 && (i == 0 || (story != null && story.isLoading)); i++) Frames(0.1f);
	}

	// The book chosen on the shelf, open at its first page.
	void Open(int book, bool narration = false)
	{
		Shelf(narration);
		Tap(shelf, "Book" + book);
	}

	void Turn(string button)
	{
		Tap(openBook, button);
	}

	Text[] Words()
	{
		// GetComponentsInChildren returns the box's own Text first; skipping it leaves one Text
		// per word.
		return openBook.transform.Find("StoryTextBG/Canvas/TextBox").GetComponentsInChildren<Text>().Skip(1).ToArray();
	}

	[Fact]
	public void ABookTappedOnTheShelfOpensAtItsFirstPage()
	{
		Shelf();
		// Tapping the title keeps the shelf scene active. Tapping Book2 opens the reader at page 1
		// with book 2's first word, voice line and green back cover.
		Tap(shelf, "Title");
		Assert.Equal("Game_Stories_Select", SceneManager.GetActiveScene().name);
		Tap(shelf, "Book2");
		Assert.Equal("Game_Stories", SceneManager.GetActiveScene().name);
		Assert.Equal(1, story.currentPageNum);
		Assert.Equal("Deep", Words()[0].text);
		Assert.Equal("stories_b2_01", BraviRix.instance.CurrentVOID);
		Assert.Equal("GreenBack", story.bookBack.transform.Find("BookBackCover").GetComponent<tk2dSprite>().CurrentSprite.name);
	}

	[Fact]
	public void OpeningNarratesPageOneHighlightingWordsBySyllable()
	{
		Open(2, narration: true);
		Assert.Equal("stories_b2_01", BraviRix.instance.CurrentVOID);
		Text[] words = Words();
		Assert.Equal("Deep in the green forest lived Moss. Moss liked tall trees.", string.Join(" ", words.Select(w => w.text)));
		// Three quarters of the 6 s narration spread over the page's syllables.
		Assert.Equal(4.5f, story.syllableCounter.highlightSpeed * words.Sum(w => story.syllableCounter.CountSyllables(w.text)), 3);
		// The plain colour is taken from the second word before highlighting reaches it. After 0.3
		// s only the first word has changed, and 4.5 s later every word has.
		Color plain = words[1].color;
		Frames(0.3f);
		Assert.NotEqual(plain, words[0].color);
		Assert.Equal(plain, words[1].color);
		Frames(4.5f);
		Assert.All(words, w => Assert.NotEqual(plain, w.color));
	}

	[Fact]
	public void NextAndPreviousTurnPages()
	{
		Open(1);
		Turn("BtnNext");
		// Next moves to page 2 with its words and voice line, and Previous goes back to page 1.
		Assert.Equal(2, story.currentPageNum);
		Assert.Equal("Pip", Words()[0].text);
		Assert.Equal("stories_b1_02", BraviRix.instance.CurrentVOID);
		Turn("BtnPrevious");
		Assert.Equal(1, story.currentPageNum);
		Assert.Equal("Little", Words()[0].text);
		// Afterwards page 1's scene is loaded and page 2's is not.
		Assert.True(SceneManager.GetSceneByName("StoryBook1_1").IsValid());
		Assert.False(SceneManager.GetSceneByName("StoryBook1_2").IsValid());
	}

	[Fact]
	public void APageTurnRestoresTheActiveRenderTexture()
	{
		Open(1);
		Turn("BtnNext");
		Assert.Null(RenderTexture.active);
	}

	[Fact]
	public void TextKeepsItsScaleFromPageToPage()
	{
		Open(1);
		CanvasScaler scaler = openBook.transform.Find("StoryTextBG/Canvas").GetComponent<CanvasScaler>();
		Vector2 resolution = scaler.referenceResolution;
		Turn("BtnNext");
		Assert.Equal(resolution, scaler.referenceResolution);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void BackLeavesCompletingTheRoundOnceTheEndWasShown(bool readToEnd)
	{
		Open(1);
		bool completed = false;
		EventController.Instance.OnRoundComplete += () => completed = true;
		// Nine turns from page 1 reach page 10, the last of the ten pages, where the end text
		// shows.
		for (int i = 0; readToEnd && i < 9; i++)
			Turn("BtnNext");
		// The end text is set either way; only its object's activity depends on reaching the end.
		Assert.Equal(readToEnd, story.theEnd.gameObject.activeSelf);
		Assert.Equal("The End", story.theEnd.text);
		EventController.Instance.NavBackButton();
		Frames(0.1f);
		// Once the end was shown, Back completes the round and stays in the reader. Otherwise it
		// returns to the shelf without completing.
		Assert.Equal(readToEnd, completed);
		Assert.Equal(!readToEnd, SceneManager.GetActiveScene().name == "Game_Stories_Select");
	}

	[Theory]
	[InlineData("\nThe", 1)]
	[InlineData("hello!", 2)]
	[InlineData("wonderful", 3)]
	[InlineData("crab's", 1)]
	public void SyllablesCountVowelGroupsIgnoringBreaksAndPunctuation(string word, int syllables)
	{
		// A leading line break, the exclamation mark and the apostrophe add nothing: hello counts
		// e and o, and wonderful counts o, e and u.
		Assert.Equal(syllables, new GameObject().AddComponent<SyllableCounter>().CountSyllables(word));
	}

	[Theory]
	[InlineData(1)]
	[InlineData(2)]
	[InlineData(3)]
	public void EveryBookFileGivesTenPagesAndTheEnd(int book)
	{
		// Loads into StoryLoaderData's static pages and end, which the checks read directly.
		StoryLoaderData.LoadJsonStoryData(book);
		Assert.Equal(10, StoryLoaderData.pages.Count);
		Assert.Equal("The End", StoryLoaderData.end);
	}
}

/// <summary>
/// Tests single page toys outside the reader. Each test builds the camera and the audio manager
/// with Cam, then presses, drags or taps a toy and checks its path index, animation, copies or
/// sounds.
/// </summary>
public class StoryPageToyTests : EngineTest
{
	// The audio manager and a camera showing one world unit per pixel, centred on the origin.
	static Camera Cam()
	{
		UnityEngine.Object.DontDestroyOnLoad(new GameObject("Audio", typeof(BraviRix)));
		Camera cam = new GameObject("Cam").AddComponent<Camera>();
		// Tagged MainCamera so that Camera.main, used for every screen conversion below, finds it.
		cam.tag = "MainCamera";
		cam.orthographicSize = Screen.height / 2;
		cam.transform.position = new Vector3(0, 0, -10);
		return cam;
	}

	// The audio manager reads a bundle of the sound clips, a second each, as the title loads it.
	static void Sounds(params string[] clips)
	{
		// Each clip is written as sfx/<name>.wav, one second long, into the bundle the audio
		// manager downloads.
		BraviRixTests.WriteBundle(clips.Select(clip => ("sfx/" + clip + ".wav", 1f)).ToArray());
		BraviRix.instance.StartCoroutine(BraviRix.instance.DownloadAssetBundle());
		Frames(0.1f);
		// The file is deleted once the download has had its frames.
		File.Delete(BraviRixTests.bundlePath);
	}

	static int Playing(string clip)
	{
		// Counts the audio manager's sources playing a clip of that name, so a sound started twice
		// shows as 2.
		return BraviRix.instance.GetComponents<AudioSource>().Count(s => s.isPlaying && s.clip.name == clip);
	}

	static void Drag(tk2dUIItem item, params Vector2[] to)
	{
		// Presses at the item's own screen point. Each target then gets one second of frames, and
		// the release comes at the last target.
		item.HostPress(Camera.main.WorldToScreenPoint(item.transform.position));
		foreach (Vector2 p in to)
		{
			Input.mousePosition = Camera.main.WorldToScreenPoint(p);
			Frames(1f);
		}
		item.HostRelease(Input.mousePosition);
	}

	static InputSplineController PathDrag<T>(bool onlyForward = false) where T : InputSplineController
	{
		Cam();
		EditorPathCreator path = new GameObject("Path").AddComponent<EditorPathCreator>();
		// Four points 100 apart along x, so point i sits at x = 100 × i.
		path.points = new[] { new Vector3(0, 0), new Vector3(100, 0), new Vector3(200, 0), new Vector3(300, 0) };
		GameObject toy = new GameObject("Toy", typeof(tk2dUIItem));
		T spline = toy.AddComponent<T>();
		spline.pathCreator = path;
		spline.isOnlyForwardMoving = onlyForward;
		return spline;
	}

	[Fact]
	public void DraggingAlongAPathFollowsItsNearestPoint()
	{
		InputSplineController spline = PathDrag<InputSplineController>();
		// (190, 60) is about 61 from point 2 at (200, 0) and about 108 from point 1, so point 2 is
		// nearest.
		Drag(spline.GetComponent<tk2dUIItem>(), new Vector2(190, 60));
		Assert.Equal(2, spline.currentIndex);
		Assert.InRange(spline.transform.position.x, 195, 200);
		Assert.False(spline.isGrabbed);
	}

	[Theory]
	[InlineData(false, 0)]
	[InlineData(true, 3)]
	public void APathDragGoesBackOnlyWhenNotForwardOnly(bool onlyForward, int endIndex)
	{
		InputSplineController spline = PathDrag<InputSplineController>(onlyForward);
		Drag(spline.GetComponent<tk2dUIItem>(), new Vector2(300, 0), new Vector2(0, 0));
		// Dragged to the end and back to the start: a free path follows back to point 0, and a
		// forward-only one stays at point 3.
		Assert.Equal(endIndex, spline.currentIndex);
	}

	[Fact]
	public void MovingToAPointAheadStopsAtThatPoint()
	{
		InputSplineController spline = PathDrag<InputSplineController>();
		// After 5 s it rests at point 2 and is no longer moving.
		spline.MoveToIndex(2, true);
		Frames(5f);
		Assert.Equal(2, spline.currentIndex);
		Assert.False(spline.isMoving);
	}

	[Fact]
	public void PlayingThePathAfterTheWalkBackToTheStartGoesToItsEnd()
	{
		InputSplineController spline = PathDrag<InputSplineController>();
		spline.isResetToStartPos = true;
		// With isResetToStartPos, once released at the end it walks back to point 0.
		// PlayPath(false) then runs it to point 3, where it stops.
		Drag(spline.GetComponent<tk2dUIItem>(), new Vector2(300, 0));
		Frames(6f);
		Assert.Equal(0, spline.currentIndex);
		spline.PlayPath(false);
		Frames(6f);
		Assert.Equal(3, spline.currentIndex);
		Assert.False(spline.isMoving);
	}

	static void Tap(GameObject toy)
	{
		tk2dUIItem item = toy.GetComponent<tk2dUIItem>();
		item.HostPress(Camera.main.WorldToScreenPoint(toy.transform.position));
		// The release uses whatever Input.mousePosition holds, not the press point.
		item.HostRelease(Input.mousePosition);
		Frames(0.1f);
	}

	[Fact]
	public void DraggingAlongAPathScrubsItsAnimation()
	{
		// PathDrag returns the base type, so the cast recovers the scrub.
		StoryFateAnimationScrub scrub = (StoryFateAnimationScrub)PathDrag<StoryFateAnimationScrub>();
		FateAnimator flower = TestRigs.Animator("Flower", new[] { "Body" }, new[] { "Grow" });
		scrub.fateObj = new[] { flower };
		Drag(scrub.GetComponent<tk2dUIItem>(), new Vector2(200, 0));
		// Index 2 of 4 points: half the sequence.
		Assert.Equal(0.5f, flower.currentSequenceTime, 3);
	}

	[Fact]
	public void TappingTheClamOpensThenClosesIt()
	{
		Cam();
		GameObject clam = new GameObject("Clam", typeof(tk2dUIItem));
		ClamOpen open = clam.AddComponent<ClamOpen>();
		open.fateAnim = TestRigs.Animator("ClamFate", new[] { "Shell" }, new[] { "Open", "Close" });
		open.animations = new[] { "Open", "Close" };
		open.sfxFile = new[] { "clam_open", "clam_close" };
		// A second tap straight after the first leaves Open playing; after a second, a tap
		// switches to Close.
		Tap(clam);
		Tap(clam);
		Assert.Equal("Open", open.fateAnim.currentSequence.name);
		Frames(1f);
		Tap(clam);
		Assert.Equal("Close", open.fateAnim.currentSequence.name);
	}

	[Fact]
	public void TheDogDigsOnEachTapAndSometimesThrowsAGem()
	{
		Cam();
		GameObject dog = new GameObject("Dog", typeof(tk2dUIItem));
		// The dog stays inactive until its animators, sound and gem, with a two-point flight path,
		// are set.
		dog.SetActive(false);
		DogDig dig = dog.AddComponent<DogDig>();
		dig.dogFate = TestRigs.Animator("DogFate", new[] { "Body" }, new[] { "Dig" });
		dig.sandFate = TestRigs.Animator("Sand", new[] { "Grain" }, new[] { "Kick" });
		dig.sfxFile = new[] { "dig" };
		dig.gemSprite = new GameObject("Gem", typeof(tk2dSprite)).GetComponent<tk2dSprite>();
		InputSplineController flight = dig.gemSprite.gameObject.AddComponent<InputSplineController>();
		flight.pathCreator = new GameObject("GemPath").AddComponent<EditorPathCreator>();
		flight.pathCreator.points = new[] { Vector3.zero, new Vector3(1, 1) };
		dog.SetActive(true);
		int taps = 0;
		// Taps until the gem shows, at most ten times; each tap must leave both the dog and the
		// sand animating.
		while (!dig.gemSprite.gameObject.activeSelf && taps < 10)
		{
			Tap(dog);
			taps++;
			Assert.True(dig.dogFate.IsPlaying() && dig.sandFate.IsPlaying());
		}
		// Two to five taps are needed, and the gem shows on the last of them.
		Assert.InRange(taps, 2, 5);
		Frames(3f);
		// Three seconds after it shows, the gem is hidden again.
		Assert.False(dig.gemSprite.gameObject.activeSelf);
	}

	[Fact]
	public void ATapPlaysACopyOfTheAnimationWhereTapped()
	{
		Cam();
		FateAnimator sparkle = TestRigs.Animator("Sparkle", new[] { "Star" }, new[] { "Pop" });
		sparkle.gameObject.AddComponent<tk2dUIItem>();
		sparkle.gameObject.AddComponent<AnimeObjectAtPos>().onDownAnimName = "Pop";
		Tap(sparkle.gameObject);
		// Exactly one FateAnimator besides the original appears, playing Pop at the world point
		// under the pointer, and it is gone 1.2 s later.
		FateAnimator copy = Assert.Single(UnityEngine.Object.FindObjectsOfType<FateAnimator>(), f => f != sparkle);
		Assert.True(copy.IsPlayingSequence("Pop"));
		Assert.Equal(Camera.main.ScreenToWorldPoint(Input.mousePosition), copy.transform.position);
		Frames(1.2f);
		Assert.Single(UnityEngine.Object.FindObjectsOfType<FateAnimator>());
	}

	// A group of fish in a row, 100 apart, the first held and the pointer moved 200 up.
	static FreeFormFollow Group(int count, string sfx = "")
	{
		FreeFormFollow group = new GameObject("Group").AddComponent<FreeFormFollow>();
		group.sfxFile = sfx;
		group.objs = new GrabItem[count];
		for (int i = 0; i < count; i++)
		{
			GameObject fish = new GameObject("Fish" + i, typeof(tk2dUIItem));
			fish.transform.position = new Vector3(i * 100, 0);
			group.objs[i] = fish.AddComponent<GrabItem>();
			group.distances.Add(fish.transform.position);
		}
		group.objs[0].GetComponent<tk2dUIItem>().HostPress(Camera.main.WorldToScreenPoint(Vector3.zero));
		Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(0, 200));
		return group;
	}

	[Fact]
	public void DraggingOneOfAGroupBringsTheOthersAlong()
	{
		Cam();
		FreeFormFollow group = Group(4);
		// No exception is logged during the 3 s. Each fish ends within one unit of its start moved
		// 200 up, so the 100 spacing holds.
		Assert.DoesNotContain("Exception", Logged(() => Frames(3f)));
		for (int i = 0; i < 4; i++)
			Assert.True(Vector2.Distance(group.objs[i].transform.position, new Vector2(i * 100, 200)) < 1);
	}

	[Fact]
	public void DraggingAGroupPlaysItsSoundOnce()
	{
		Cam();
		Sounds("swish");
		Group(3, "swish");
		Frames(0.5f);
		// Three fish move, yet the swish plays once.
		Assert.Equal(1, Playing("swish"));
	}

	[Fact]
	public void AGrabPlaysItsPickUpAndDropSoundsOnce()
	{
		Cam();
		Sounds("ui_grab_item", "drop_item_ui");
		GameObject berry = new GameObject("Berry", typeof(tk2dUIItem));
		berry.AddComponent<GrabSFX>();
		Tap(berry);
		// One tap, a press and a release, starts the pick-up and the drop sound exactly once each.
		Assert.Equal(1, Playing("ui_grab_item"));
		Assert.Equal(1, Playing("drop_item_ui"));
	}

	[Fact]
	public void APhysicsDragMovesTheBodyTowardThePointerUntilReleased()
	{
		Cam();
		GameObject stone = new GameObject("Stone", typeof(Rigidbody2D), typeof(tk2dUIItem));
		GrabMoveRB grab = stone.AddComponent<GrabMoveRB>();
		grab.isForceMoved = false;
		grab.moveSpeed = 100;
		grab.particles = new ParticleSystem[0];
		// Not force-moved, at moveSpeed 100, toward a pointer 500 away: one second of frames moves
		// it 90 to 100 units.
		Drag(stone.GetComponent<tk2dUIItem>(), new Vector2(500, 0));
		// A second of moveSpeed toward the pointer, then it stays.
		float x = stone.transform.position.x;
		Assert.InRange(x, 90, 100);
		Frames(1f);
		Assert.False(grab.isGrabbed);
		// Once released it is no longer grabbed and does not move in the next second.
		Assert.Equal(x, stone.transform.position.x);
	}

	[Fact]
	public void APressOnAPhysicsToyPlaysItsSoundOnce()
	{
		Cam();
		Sounds("stone");
		GameObject stone = new GameObject("Stone", typeof(Rigidbody2D), typeof(tk2dUIItem));
		GrabMoveRB grab = stone.AddComponent<GrabMoveRB>();
		grab.particles = new ParticleSystem[0];
		grab.sfxFile = new[] { "stone" };
		Tap(stone);
		// One press starts the stone sound once.
		Assert.Equal(1, Playing("stone"));
	}
}
