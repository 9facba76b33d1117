/*
 * Runs a looping carousel with one RegistrySpot per entry of the sorted data, built over several
 * frames by CreateCarousel. currentIndex is the fractional position that Update passes to
 * AdjustCarousel each frame once setup is done. Drags write it directly, releases coast it with
 * inertia, and DOTween tweens move it to the rounded targetIndex. When a tween ends, AdjustRigs
 * queues rigs for unlocked spots within two slots of the centre, and they load one at a time,
 * nearest first, each OnRigLoaded starting the next. Voice lines come from an intro coroutine that
 * reveals spots in a fixed order and an idle coroutine that restarts on each interaction.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;

public class UIManager_Registry : UIManager {

    /// <summary>
    /// Carousel position in index units; it can run past either end, because the layout, rig and
    /// click code all wrap it into 0..n-1.
    /// </summary>
    public float currentIndex;
    public GameObject prefabRegistrySpot;
    public Transform carousel;
    public tk2dUIItem backgroundButton;

    /// <summary>
    /// Whole-number destination of moves; next, previous and the lap choice for clicks are computed
    /// from it.
    /// </summary>
    private float targetIndex;
    private Tweener carouselTweener;
    tk2dUIItem draggingButton;

    /// <summary>
    /// Horizontal distance in world units that a press must move before it becomes a drag.
    /// </summary>
    int dragThreshold = 20;
    const int xOffset = RegistrySpot.xOffset;
    Vector3 dragStartPos;
    Vector3 dragPrevPos;
    float dragStartIndex;
    bool mightStartDragging;
    bool dragging;
    /// <summary>
    /// Index change per frame left over after a release; a nonzero value means the carousel is
    /// coasting.
    /// </summary>
    float dragInertia;

    RegistrySpot[] spots;
    Dictionary<DaldedorID, RegistrySpot> spotsByID;
    /// <summary>
    /// Spots waiting for a rig load, consumed one per OnRigLoaded.
    /// </summary>
    List<RegistrySpot> spotsToLoad;

    public Transform zigzags;
    public Transform introRays;
    public ParticleSystem introStars;
    public Renderer spotlightWide;
    public Renderer spotlightNarrow;
    public tk2dUIItem nextButton;
    public tk2dUIItem prevButton;

    protected override void OnEnable() {
        base.OnEnable();

        backgroundButton.OnDownUIItem += MightDrag;
        backgroundButton.OnRelease += StopDrag;

        // Reset to y = 0 so the endless zigzag loop begins from the same place on every enable.
        var p = zigzags.localPosition;
        p.y = 0;
        zigzags.localPosition = p;
        zigzags.DOLocalMoveY(-800, 12).SetLoops(-1).SetEase(Ease.Linear);
        zigzags.DOLocalMoveX(-400, 12).SetLoops(-1).SetEase(Ease.Linear);

        BraviRix.instance.OnVOComplete += HandleVOComplete;
        EventController.Instance.OnSkipButton += HandleSkipButton;
    }

    protected override void OnDisable() {
        base.OnDisable();

        backgroundButton.OnDownUIItem -= MightDrag;
        backgroundButton.OnRelease -= StopDrag;

        // spots is null until CreateCarousel starts filling it, and holds nulls until it is done.
        foreach (var spot in spots ?? new RegistrySpot[0]) {
            if (spot == null)
                continue;
            spot.OnRigLoaded -= HandleRigLoaded;
            spot.button.OnDownUIItem -= HandleSpotDown;
            spot.button.OnReleaseUIItem -= HandleSpotRelease;
            spot.button.OnClickUIItem -= HandleSpotClick;
        }

        zigzags.DOKill(false);
        BraviRix.instance.OnVOComplete -= HandleVOComplete;
        EventController.Instance.OnSkipButton -= HandleSkipButton;
    }


    protected override void Start() {
        spotsToLoad = new List<RegistrySpot>();

        isShowingIntro = ShouldShowIntro();

        // Rays start at zero scale and stars stopped; MoveAndRevealSpot animates both for each
        // reveal.
        introRays.localScale = Vector3.zero;
        introStars.Stop();

        StartCoroutine(CreateCarousel());
    }

    void Update() {
        // Spots do not exist until setup finishes, and a zero time scale freezes dragging and
        // layout.
        if (!isSetupComplete)
            return;

        if (Time.timeScale <= 0)
            return;

        UpdateDrag();
        AdjustCarousel();
    }


    protected override void StartContent() {
        base.StartContent();

        RestartIdleVO();
    }

    protected override void StopContent() {
        StopIdleVO();

        base.StopContent();
    }

    void RestartIdleVO() {
        // Started by name so it can be stopped by name; restarting it resets the 8 second wait
        // after every interaction.
        StopCoroutine("IdleVORoutine");
        StartCoroutine("IdleVORoutine");
    }

    void StopIdleVO() {
        StopCoroutine("IdleVORoutine");
    }

    int idleVOIndex = 0;
    /// <summary>
    /// Does nothing while isShowingIntro is true; otherwise, every 8 seconds when no voice line is
    /// playing, it alternates between two idle lines and waits for each to finish.
    /// </summary>
    IEnumerator IdleVORoutine() {
        while (!isShowingIntro) {
            yield return new WaitForSeconds(8);

            if (BraviRix.instance.IsAnyVOPlaying() == false) {
                string voName = idleVOIndex == 0 ? "registry_02" : "registry_03";
                BraviRix.instance.PlayVO(voName, BraviRixVO.Registry);
                idleVOIndex++;
                idleVOIndex %= 2;

                yield return BraviRix.instance.WaitForBraviRixVOComplete();
            }
        }
    }


    protected override void HandleSkipButton() {
        // Stops the intro and idle coroutines before leaving for the hub scene.
        StopAllCoroutines();
        BraviRix.instance.StopVO();
        IntroComplete();
        LoaderManager.Instance.LoadScene(LoadableScene.Room_Hub);
    }


    void SetupIntro() {
        currentIndex = 0;
        AdjustCarousel();
        AdjustRigs();

        EventController.Instance.HideEggButton(false);
        EventController.Instance.HideBackButton(false);

        // The arrows are pushed 400 units outward and slide back to x = 0 at the end of
        // IntroRoutine.
        nextButton.transform.localPosition += Vector3.right * 400;
        prevButton.transform.localPosition += Vector3.left * 400;
    }

    protected override void ShowIntro() {
        EventController.Instance.IntroStart();
        IntroSeen();

        StartCoroutine("IntroRoutine");
    }

    protected override void IntroComplete() {
        HideIntro(false);
    }

    /// <summary>
    /// Plays the opening line and reveals up to eight spots in a fixed order, the first without
    /// moving. It then plays three closing lines and reveals the back button during the last one.
    /// </summary>
    IEnumerator IntroRoutine() {
        BraviRix.instance.PlayVO("intro_10", BraviRixVO.Registry);
        yield return BraviRix.instance.WaitForBraviRixVOComplete();

        yield return MoveAndRevealSpot(DaldedorID.Pikachu, false);
        yield return MoveAndRevealSpot(DaldedorID.Chansey);
        yield return MoveAndRevealSpot(DaldedorID.Snorlax);
        yield return MoveAndRevealSpot(DaldedorID.Wobbuffet);
        yield return MoveAndRevealSpot(DaldedorID.AlolanRaichu);
        yield return MoveAndRevealSpot(DaldedorID.ZygardeCore);
        yield return MoveAndRevealSpot(DaldedorID.Magby);
        yield return MoveAndRevealSpot(DaldedorID.Elekid);

        BraviRix.instance.PlayVO("intro_12", BraviRixVO.Registry);
        var voYield = BraviRix.instance.WaitForBraviRixVOComplete();
        yield return voYield;
        BraviRix.instance.PlayVO("intro_13", BraviRixVO.Registry);
        voYield = BraviRix.instance.WaitForBraviRixVOComplete();
        yield return voYield;
        EventController.Instance.HighlightBackButton();
        BraviRix.instance.PlayVO("intro_14", BraviRixVO.Registry);
        voYield = BraviRix.instance.WaitForBraviRixVOComplete();
        // The back button appears while the last line is playing, because the wait is yielded only
        // afterwards.
        EventController.Instance.RevealBackButton(true);
        yield return voYield;

        nextButton.transform.DOLocalMoveX(0, 0.5f).SetEase(Ease.OutQuad);
        prevButton.transform.DOLocalMoveX(0, 0.5f).SetEase(Ease.OutQuad);
        IntroComplete();
    }

    IEnumerator MoveAndRevealSpot(DaldedorID id, bool doMove = true) {
        // Ids not allowed on this platform are skipped with no delay.
        if(DaldedorData.AllowedOnThisPlatform(id) == false) {
            yield break;
        }

        var spot = spotsByID[id];
        var soundName = "names_" + spot.daldedorData.name.ToLower();
        // Two ids use fixed registry lines instead of their name line, and the unmoved first
        // reveal uses the intro line.
        if (id == DaldedorID.Elekid)
            soundName = "registry_05";
        if (id == DaldedorID.Magby)
            soundName = "registry_04";

        if (doMove) {
            GotoIndex(spot.index);
            // Waits longer than GotoIndex's tween, which is capped at 0.5 s, before revealing.
            yield return new WaitForSeconds(1.125f);
        } else {
            soundName = "intro_11";
        }

        introRays.DOScale(Vector3.one * 2, 0.5f).SetEase(Ease.OutBack);
        introStars.Play();

        // Uses the rig that AdjustRigs loaded; during the intro LoadRig runs without fading, so
        // spots keep their silhouettes until they are revealed here.
        spot.FadeToRig(true);

        BraviRix.instance.PlayVO(soundName, BraviRixVO.Registry);
        // The wait object is taken before the fixed pause, so a reveal lasts at least 1.75 s and
        // until the line ends.
        var voYield = BraviRix.instance.WaitForBraviRixVOComplete();
        yield return new WaitForSeconds(1.75f);
        yield return voYield;

        introStars.Stop();
        yield return new WaitForSeconds(0.5f);

        introRays.DOScale(Vector3.zero, 0.75f).SetEase(Ease.InBack);
        yield return new WaitForSeconds(0.75f);
    }


    void CarouselCreated() {
        if (ShouldShowIntro())
            SetupIntro();

        SetupComplete();
    }


    IEnumerator CreateCarousel() {
        yield return new WaitForEndOfFrame();

        var sortedDaldedor = DaldedorData.GetSortedDaldedor();

        var numDaldedor = sortedDaldedor.Length;
        spots = new RegistrySpot[numDaldedor];
        spotsByID = new Dictionary<DaldedorID, RegistrySpot>();
        const int loadPerFrame = 3;

        for (var i = 0; i < numDaldedor; i++) {
            var daldedorData = sortedDaldedor[i];
            var instance = GameObject.Instantiate(prefabRegistrySpot);
            instance.transform.parent = carousel;
            instance.name = daldedorData.number + "-" + daldedorData.name;

            var spot = instance.GetComponent<RegistrySpot>();
            spot.index = i;
            spot.LoadDaldedor(daldedorData);
            spot.button.OnDownUIItem += HandleSpotDown;
            spot.button.OnReleaseUIItem += HandleSpotRelease;
            spot.button.OnClickUIItem += HandleSpotClick;
            spot.OnRigLoaded += HandleRigLoaded;
            spots[i] = spot;
            spotsByID.Add(daldedorData.id, spot);

            // Yields after spots 3, 6, 9 and so on, spreading instantiation over frames.
            if (i > 0 && i % loadPerFrame == 0)
                yield return new WaitForEndOfFrame();
        }

        // Places the spots and queues rigs before setup completes and Update takes over.
        AdjustCarousel();
        AdjustRigs();

        CarouselCreated();
    }


    void AdjustCarousel() {
        var n = spots.Length;
        var index = currentIndex;

        // Wraps into 0..n-1; e.g. with n = 10, -0.5 becomes 9.5.
        while (index < 0)
            index += n;
        while (index >= n)
            index -= n;

        for (var i = 0; i < n; i++) {
            var spot = spots[i];
            var relativeIndex = i;
            // Takes the nearer way around the loop: with n = 10 and index 0.5, spot 9 gets offset
            // -1.5 instead of 8.5, so it renders just left of centre.
            if (relativeIndex - index > n - 4)
                relativeIndex -= n;
            if (relativeIndex - index < (4 - n))
                relativeIndex += n;
            var relativeOffset = (relativeIndex - index);
            spot.RenderAtOffset(relativeOffset);
        }

        // Floor and ceil are wrapped too: index 9.5 with n = 10 gives spots 9 and 0.
        var floorIndex = Mathf.FloorToInt(index);
        while (floorIndex < 0)
            floorIndex += n;
        while (floorIndex >= n)
            floorIndex -= n;

        var ceilIndex = Mathf.CeilToInt(index);
        while (ceilIndex < 0)
            ceilIndex += n;
        while (ceilIndex >= n)
            ceilIndex -= n;

        var floorSpot = spots[floorIndex];
        var ceilSpot = spots[ceilIndex];

        var floorT = floorSpot.daldedorData.unlocked ? 1 : 0;
        var ceilT = ceilSpot.daldedorData.unlocked ? 1 : 0;

        // Light blends between the locked or unlocked states of the two nearest spots: index 2.25
        // with spot 2 unlocked and spot 3 locked gives 0.75, so alpha 0.1875.
        var lightAlpha = floorT + (ceilT - floorT) * (index - Mathf.FloorToInt(index));

        spotlightNarrow.material.SetColor("_StartColor", Color.white.WithAlpha(lightAlpha * 0.25f));
        spotlightWide.material.SetColor("_StartColor", Color.white.WithAlpha(lightAlpha * 0.25f));
    }


    /// <summary>
    /// Uses the same wrapping as AdjustCarousel, but runs only at build, at intro setup and when a
    /// tween completes, so rigs change only when the carousel settles.
    /// </summary>
    void AdjustRigs() {
        var n = spots.Length;
        var index = currentIndex;

        while (index < 0)
            index += n;
        while (index >= n)
            index -= n;

        for (var i = 0; i < n; i++) {
            var spot = spots[i];
            var relativeIndex = i;
            if (relativeIndex - index > n - 4)
                relativeIndex -= n;
            if (relativeIndex - index < (4 - n))
                relativeIndex += n;
            var relativeOffset = Mathf.Abs(relativeIndex - index);

            // Locked spots and spots more than two slots away lose their rig and any queued load;
            // the rest are queued once each.
            if (!spot.daldedorData.unlocked || relativeOffset > 2) {
                spot.UnloadRig();
                if (spotsToLoad.Contains(spot))
                    spotsToLoad.Remove(spot);
            } else if (!spotsToLoad.Contains(spot)) {
                spotsToLoad.Add(spot);
            }
        }

        // Starts the chain of loads; freeing unused assets follows any rig unloads above.
        LoadNextSpot();
        Resources.UnloadUnusedAssets();
    }


    void CarouselTweenComplete() {
        AdjustRigs();
    }


    /// <summary>
    /// Picks the queued spot with the smallest absolute world x and loads it, fading in only
    /// outside the intro. Its OnRigLoaded calls back here, so the queue drains one spot at a time.
    /// </summary>
    void LoadNextSpot() {
        if (spotsToLoad.Count <= 0)
            return;

        var spot = spotsToLoad[0];
        var minDistance = float.MaxValue;

        foreach (var s in spotsToLoad) {
            var distX = Mathf.Abs(s.transform.position.x);
            if (distX < minDistance) {
                spot = s;
                minDistance = distX;
            }
        }

        spotsToLoad.Remove(spot);
        spot.LoadRig(!isShowingIntro);
    }


    void HandleRigLoaded(RegistrySpot spot) {
        LoadNextSpot();
    }


    /// <summary>
    /// Presses on a spot can start a drag in the same way as presses on the background.
    /// </summary>
    void HandleSpotDown(tk2dUIItem button) {
        if (isShowingIntro)
            return;
        MightDrag(button);
    }

    void HandleSpotRelease(tk2dUIItem button) {
        if (isShowingIntro)
            return;

        // Only a real drag ends here; the background's release handler calls StopDrag
        // unconditionally.
        if (dragging)
            StopDrag();
    }

    void HandleSpotClick(tk2dUIItem button) {
        if (isShowingIntro)
            return;

        RestartIdleVO();

        if (!dragging) {
            var spot = button.GetComponent<RegistrySpot>();

            var index = currentIndex;
            // An index equal to spots.Length (a full lap) wraps to 0.
            while (index >= spots.Length)
                index -= spots.Length;
            while (index < 0)
                index += spots.Length;

            // Compares against the wrapped float index, so a spot counts as centred only when the
            // carousel rests exactly on it.
            if (spot.index == index) {
                // A centred spot with a loaded rig says its name and celebrates; otherwise a
                // generic line plays.
                if (spot.daldedorData.unlocked && spot.daldedorRig != null) {
                    var soundName = "names_" + spot.daldedorData.name.ToLower();
                    BraviRix.instance.PlayVO(soundName, BraviRixVO.Registry);
                    spot.daldedorRig.CelebrateRegistry();
                } else {
                    BraviRix.instance.PlayVO("egg_02", BraviRixVO.All);
                }
            } else {
                // The move goes to the same spot in the lap nearest targetIndex. Because
                // AdjustCarousel wraps, every lap renders the same.
                var target = spot.index + Mathf.RoundToInt((targetIndex - spot.index) / spots.Length) * spots.Length;
                // E.g. with 10 spots, targetIndex 12 and spot 3: (12 - 3)/10 = 0.9 rounds to 1, so
                // the target is 13.
                GotoIndex(target);
            }
        }
    }

    void HandleVOComplete(string id) {

    }

    protected override void HandleClick(tk2dUIItem clickedItem) {
        if (isShowingIntro)
            return;

        // Buttons are told apart by their GameObject name.
        switch (clickedItem.name) {
            case "NextButton":
                GotoNext();
                break;
            case "PrevButton":
                GotoPrev();
                break;
        }
    }


    void GotoNext() {
        BraviRix.instance.PlaySound("muted_click_ui", BraviRixSFX.Registry);
        GotoIndex(targetIndex + 1);
    }

    void GotoPrev() {
        BraviRix.instance.PlaySound("muted_click_ui", BraviRixSFX.Registry);
        GotoIndex(targetIndex - 1);
    }


    /// <summary>
    /// Rounds the target, clears any coasting and replaces the running tween. It takes 0.5 s per
    /// index of distance, capped at 0.5 s, so going from 2.8 to 3 takes 0.1 s. Completion runs
    /// AdjustRigs.
    /// </summary>
    void GotoIndex(float index) {
        targetIndex = index;
        targetIndex = Mathf.Round(targetIndex);
        dragInertia = 0;

        if (carouselTweener != null)
            carouselTweener.Kill(false);

        var moveTime = 0.5f * Mathf.Abs(targetIndex - currentIndex);
        moveTime = Mathf.Clamp(moveTime, 0, 0.5f);

        carouselTweener = DOTween.To(()=> {return currentIndex; }, x=> { currentIndex = x; }, targetIndex, moveTime).SetEase(Ease.OutQuad).OnComplete(CarouselTweenComplete);

        RestartIdleVO();
    }


    /// <summary>
    /// A press only arms a drag: the running tween is killed so the carousel holds still, and
    /// UpdateDrag starts the drag once the touch moves past dragThreshold.
    /// </summary>
    void MightDrag(tk2dUIItem button) {
        if (isShowingIntro)
            return;

        draggingButton = button;
        dragInertia = 0;
        mightStartDragging = true;
        dragging = false;

        if (carouselTweener != null)
            carouselTweener.Kill(false);

        var touchPos = Camera.main.ScreenToWorldPoint(draggingButton.Touch.position);
        dragStartPos = touchPos;
        dragPrevPos = touchPos;

        RestartIdleVO();
    }


    void StartDrag() {
        if (isShowingIntro)
            return;

        mightStartDragging = false;
        dragging = true;

        if (carouselTweener != null)
            carouselTweener.Kill(false);
        // Restarts from the current index and touch, so the carousel does not jump by the
        // threshold distance already moved.
        dragStartIndex = currentIndex;

        var touchPos = Camera.main.ScreenToWorldPoint(draggingButton.Touch.position);
        dragStartPos = touchPos;
        dragPrevPos = touchPos;
        RestartIdleVO();
    }

    void UpdateDrag() {
        var touchPos = Vector3.zero;
        // With no pressed item, the touch is treated as the origin.
        if (draggingButton != null)
            touchPos = Camera.main.ScreenToWorldPoint(draggingButton.Touch.position);

        var dragDelta = touchPos - dragStartPos;

        if (mightStartDragging) {
            if (Mathf.Abs(dragDelta.x) > dragThreshold) {
                StartDrag();
            }
        } else if (dragging) {
            // Dragging 450 units to the right moves the index back by 0.5.
            currentIndex = dragStartIndex - dragDelta.x / xOffset;
            // Inertia is half the per-frame touch motion in index units, averaged with its
            // previous value.
            var dragDist = (touchPos.x - dragPrevPos.x) / xOffset * 0.5f;
            dragInertia = Mathf.Lerp(dragInertia, dragDist, 0.5f);
            dragPrevPos = touchPos;
            targetIndex = currentIndex;
            RestartIdleVO();
        } else if (Mathf.Abs(dragInertia) > 0) {
            // Coasting applies the inertia each frame and decays it by 0.9 times deltaTime; once
            // it is at most 0.03 index per frame, the carousel snaps onward in the direction it
            // was moving.
            currentIndex -= dragInertia;
            if (Mathf.Abs(dragInertia) <= 30f / 1000) {
                // Negative inertia means the index is rising, so it snaps up: if this frame's step
                // leaves the index at 4.3 and inertia is -0.02, the target is 5 and the snap takes
                // 1.4 s.
                if (dragInertia < 0)
                    targetIndex = Mathf.Ceil(currentIndex);
                else
                    targetIndex = Mathf.Floor(currentIndex);

                // a little overkill, but the slower we're dragging, the longer it should take to snap to center

                var moveTime = Mathf.Abs(targetIndex - currentIndex) * 2;

                if (carouselTweener != null)
                    carouselTweener.Kill(false);

                carouselTweener = DOTween.To(()=> { return currentIndex; }, x=> { currentIndex = x; }, targetIndex, moveTime).SetEase(Ease.OutQuad).OnComplete(CarouselTweenComplete);

                dragInertia = 0;
            } else {
                dragInertia -= dragInertia * (0.9f * Time.deltaTime);
            }
            targetIndex = currentIndex;
        }
    }


    void StopDrag() {
        mightStartDragging = false;
        dragging = false;
        // A release with no inertia snaps to the nearest whole index; otherwise UpdateDrag coasts
        // and snaps later.
        if (Mathf.Abs(dragInertia) == 0)
            GotoIndex(Mathf.RoundToInt(currentIndex));
        RestartIdleVO();
    }

}
