/*
 * Runs the tray of thumbnails that the player drags onto playground spots. Awake builds one
 * thumbnail per sorted entry. RefreshItems keeps the unlocked thumbnails that are not placed in
 * items, whose list order sets each thumbnail's slot. A press calls StartDraggingItem, and Update
 * turns it into a grab or a scroll, moves the grabbed thumbnail and reorders the list around it.
 * StopDragging then puts the thumbnail on a spot or back in the tray. placedItems and the progress
 * icons track how many are placed, and a new high is reported as round progress.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class PlaygroundTray : MonoBehaviour
{
    public GameObject prefabThumb;
    private tk2dUIScrollableArea scrollArea;
    private UIManager_Playground playground;

    private tk2dUIItem grabbedItem;
    private bool startGrab;
    /// <summary>
    /// World point where the press began; Update measures grab distance and angle from it.
    /// </summary>
    private Vector2 startGrabPosition = Vector2.zero;
    /// <summary>
    /// Offset between the press point and the item, so the item keeps its place under the finger
    /// instead of jumping.
    /// </summary>
    private Vector2 grabOffset = Vector2.zero;
    /// <summary>
    /// Update uses the min and max thresholds as world distances and the angle threshold as degrees
    /// from straight up.
    /// </summary>
    private float grabMinThreshold = 20f;
    private float grabMaxThreshold = 300f;
    private float grabAngleThreshold = 60f;
    private float dragSpeed = 20;
    private float snapSpeed = 15;
    private float suckSpeed = 10;
    /// <summary>
    /// Once set, this press can no longer become a grab; only StartDraggingItem clears it.
    /// </summary>
    private bool didScroll = false;
    /// <summary>
    /// Set back to zero every frame, and nonzero only while a started grab sits in the outer
    /// quarter of the screen.
    /// </summary>
    public float sideScrollSpeed { get; private set; }
    private float maxSideScrollSpeed = 1500;

    /// <summary>
    /// Spot the current thumbnail was lifted from; StopDragging falls back to it.
    /// </summary>
    private PlaygroundDaldedorSpot draggingFromSpot;

    /// <summary>
    /// Slot i is centred at x = i * 315 + 128 in content space, so slot 2 sits at 758.
    /// </summary>
    private int thumbWidth = 256;
    private int thumbSpacing = 315;

    private Tweener contentLengthTween;

    /// <summary>
    /// thumbs holds every thumbnail by id. items is the tray order of shown, unplaced thumbnails.
    /// placedItems maps ids on spots to their hidden thumbnails.
    /// </summary>
    private Dictionary<DaldedorID, GameObject> thumbs;
    private List<tk2dUIItem> items;
    private Dictionary<DaldedorID, tk2dUIItem> placedItems;

    private GameObject[] progressIcons;
    private List<DaldedorID> addedDaldedor;
    /// <summary>
    /// Highest placed count reached so far, so progress is reported only when a new high is hit.
    /// </summary>
    private int maxPlacedItems = 0;

    private Transform dragTransform = null;

    private tk2dUIItem introItem;
    [HideInInspector]
    public bool introItemMoved = false;
    [HideInInspector]
    public bool introPlaying = false;

    private void Awake()
    {
        // Must exist before RefreshItems, which reads it.
        placedItems = new Dictionary<DaldedorID, tk2dUIItem>();
        sideScrollSpeed = 0;
        playground = FindObjectOfType<UIManager_Playground>();
        scrollArea = GetComponentInChildren<tk2dUIScrollableArea>();
        DaldedorData[] allDaldedor = DaldedorData.GetSortedDaldedor();
        int count = allDaldedor.Length;
        thumbs = new Dictionary<DaldedorID, GameObject>();
        for(int i = 0; i < count; i++)
        {
            DaldedorID id = allDaldedor[i].id;
            GameObject thumb = Instantiate(prefabThumb);
            thumb.name = id.ToString();
            thumb.transform.parent = scrollArea.contentContainer.transform;
            thumb.transform.localScale = Vector3.one;
            thumb.transform.localRotation = Quaternion.identity;
            // Starts each thumbnail 1000 units below its row. RefreshItems snaps listed ones to y
            // = 0, while locked ones stay here, inactive.
            thumb.transform.localPosition = Vector3.right * (i * thumbSpacing + (thumbWidth * 0.5f)) + Vector3.down * 1000;
            tk2dSprite nameSprite = thumb.GetComponent<tk2dSprite>();
            nameSprite.SetSprite(id.ToString());
            GameObject shadow = thumb.transform.Find("Shadow").gameObject;
            shadow.GetComponent<tk2dSprite>().SetSprite(id.ToString());
            thumbs.Add(id, thumb);
        }
        RefreshItems();
        // The icon count is also the cap on placed thumbnails, and the children must be named
        // Icon1 to IconN.
        progressIcons = new GameObject[transform.Find("ProgressIcons").childCount];
        int progressIconCount = progressIcons.Length;
        for(int i = 0; i < progressIconCount; i++)
        {
            progressIcons[i] = transform.Find("ProgressIcons/Icon" + (i + 1)).gameObject;
            progressIcons[i].SetActive(false);
            progressIcons[i].transform.localScale = Vector3.zero;
        }
    }

    private void RefreshItems()
    {
        // Rebuilt from scratch on every call, so any drag-made order is replaced.
        items = new List<tk2dUIItem>();
        foreach(KeyValuePair<DaldedorID, GameObject> pair in thumbs)
        {
            DaldedorData data = DaldedorData.DataForDaldedor(pair.Key);
            GameObject thumb = pair.Value;
            // Placed thumbnails keep their hidden state instead of following the unlock flag.
            if(!placedItems.ContainsKey(pair.Key))
                thumb.SetActive(data.unlocked);
            if(!data.unlocked)
                continue;
            tk2dUIItem item = thumb.GetComponent<tk2dUIItem>();
            // Links the thumbnail's input to the scroll area's background item, which Update
            // releases once a grab starts.
            item.ManuallySetParent(scrollArea.backgroundUIItem);
            // The thumbnail being dragged and the placed ones get no slot.
            if(item != grabbedItem && !items.Contains(item) && !placedItems.ContainsKey(pair.Key))
                items.Add(item);
            if(data.id == DaldedorID.Pikachu)
                introItem = item;
        }
        // Snaps without easing, then tweens the scroll length to the new count.
        AdjustItemPositions(false);
        AdjustContentLength();
    }

    public void ResetAfterIntro()
    {
        // Ends any drag before placements are cleared, so StopDragging works on the old state.
        StopDragging();
        placedItems = new Dictionary<DaldedorID, tk2dUIItem>();
        foreach(PlaygroundToy toy in playground.toys)
            foreach(PlaygroundDaldedorSpot spot in toy.spots)
                spot.RemoveDaldedor(false);
        RefreshItems();
        AdjustIcons();

        // Puts the intro thumbnail back in the second slot when it was moved.
        if(introItemMoved)
        {
            if(items.Contains(introItem))
                items.Remove(introItem);
            items.Insert(1, introItem);
            AdjustItemPositions(false);
        }
    }

    private void OnEnable()
    {
        // Each subscription here is undone in OnDisable; thumbs is already filled because Awake
        // runs first.
        EventController.Instance.OnRoundProgressAnimationComplete += HandleProgress;
        foreach(KeyValuePair<DaldedorID, GameObject> pair in thumbs)
        {
            GameObject thumb = pair.Value;
            tk2dUIItem item = thumb.GetComponent<tk2dUIItem>();
            item.OnDownUIItem += HandleTrayButtonDown;
            item.OnReleaseUIItem += HandleTrayButtonRelease;
        }
        EventController.Instance.OnDaldedorUnlocked += RefreshItems;
    }

    private void OnDisable()
    {
        EventController.Instance.OnRoundProgressAnimationComplete -= HandleProgress;
        foreach(KeyValuePair<DaldedorID, GameObject> pair in thumbs)
        {
            GameObject thumb = pair.Value;
            tk2dUIItem item = thumb.GetComponent<tk2dUIItem>();
            item.OnDownUIItem -= HandleTrayButtonDown;
            item.OnReleaseUIItem -= HandleTrayButtonRelease;
        }
        EventController.Instance.OnDaldedorUnlocked -= RefreshItems;
    }

    private bool PointIsInTray(Vector3 point)
    {
        Bounds b = scrollArea.backgroundUIItem.GetComponent<BoxCollider2D>().bounds;
        // Copies the box's z so only x and y decide containment.
        point.z = b.center.z;
        return b.Contains(point);
    }

    private void Update()
    {
        // During the intro the drag follows a transform, so a mouse release must not end it.
        if(!introPlaying && Input.GetMouseButtonUp(0))
        {
            StopDragging();
        }

        sideScrollSpeed = 0;
        if(grabbedItem != null)
        {
            Vector2 touchPosition = Input.mousePosition;
            // A follow transform, if set, replaces the mouse as the drag point.
            if(dragTransform != null)
                touchPosition = Camera.main.WorldToScreenPoint(dragTransform.position);
            if(startGrab)
            {
                // Edge scroll grows linearly toward the screen side. At x/width 0.1 it is (1 -
                // 0.4) * -1500 = -900, and at 0.9 it is 0.6 * 1500 = 900.
                if((touchPosition.x / Screen.width) < 0.25f)
                {
                    sideScrollSpeed = (1f - (((touchPosition.x / Screen.width)) / 0.25f)) * -maxSideScrollSpeed;
                }
                else if((touchPosition.x / Screen.width) > 0.75f)
                {
                    sideScrollSpeed = ((touchPosition.x / Screen.width) - 0.75f) / 0.25f * maxSideScrollSpeed;
                }
            }
            Vector2 curPos = Camera.main.ScreenToWorldPoint(touchPosition);
            float dist = Vector2.Distance(curPos, startGrabPosition);
            // Angle from straight up, from 0 to 180, so a grab needs a mostly upward drag.
            float angle = Vector2.Angle(curPos - startGrabPosition, Vector2.up);
            if(!startGrab && !didScroll)
            {
                // Example: 25 units straight up starts a grab. 300 units sideways marks a scroll,
                // and this press never grabs. Sideways moves under 300 decide nothing yet.
                if(angle >= 0 && angle <= grabAngleThreshold)
                {
                    if(dist >= grabMinThreshold)
                    {
                        startGrab = true;
                        // Releasing the background stops the scroll area from tracking this press.
                        scrollArea.backgroundUIItem.Release();
                        BraviRix.instance.PlaySound("ui_grab_item");
                    }
                }
                else if(dist >= grabMaxThreshold)
                {
                    didScroll = true;
                }
            }
            if(startGrab)
            {
                Vector3 grabTarget = curPos - grabOffset;
                Vector3 currentPos = transform.position;
                // Ten units nearer the camera than the tray, so the dragged thumbnail draws in
                // front.
                grabTarget.z = currentPos.z - 10;
                float speed = dragSpeed;
                // Snapping is skipped while following a transform. There is room when fewer
                // thumbnails are placed than there are icons, or when this one is already placed
                // and is only moving.
                if(grabbedItem != null && startGrab && dragTransform == null)
                {
                    DaldedorID daldedor = (DaldedorID)System.Enum.Parse(typeof(DaldedorID), grabbedItem.name);
                    DaldedorData data = DaldedorData.DataForDaldedor(daldedor);
                    PlaygroundDaldedorSpot closest = FindClosestPlaygroundSpot(data, grabTarget);
                    bool enoughSpace = placedItems.Count < progressIcons.Length || placedItems.ContainsKey(daldedor);
                    if(enoughSpace && closest != null)
                    {
                        grabTarget.x = closest.transform.position.x;
                        // Raised by half a thumbnail width (128) above the spot.
                        grabTarget.y = closest.transform.position.y + (thumbWidth * 0.5f);
                        speed = snapSpeed;
                    }
                    else
                    {
                        speed = dragSpeed;
                    }
                }
                // Eases a share of deltaTime * speed each frame, about one third at 60 fps with
                // speed 20.
                grabbedItem.transform.position = Vector3.Lerp(grabbedItem.transform.position, grabTarget, Time.deltaTime * speed);
                // The index is taken before removal, so reinserting at the same index plays no
                // sound. An index of -1 leaves the thumbnail out of the tray, for example while it
                // is over the playground.
                int index = items.IndexOf(grabbedItem);
                if(items.Contains(grabbedItem))
                    items.Remove(grabbedItem);
                int newIndex = FindClosestIndexInItemsList(thumbSpacing);
                if(newIndex >= 0)
                    items.Insert(newIndex, grabbedItem);
                if(index != newIndex)
                {
                    BraviRix.instance.PlaySound("slide-" + UnityEngine.Random.Range(1, 3), BraviRixSFX.Game_Playground);
                }
            }
        }
        // Runs every frame, with or without a grab, so the other thumbnails ease into their slots.
        AdjustItemPositions(true);
    }

    private void AdjustItemPositions(bool animate)
    {
        int count = items.Count;
        for(int i = 0; i < count; i++)
        {
            tk2dUIItem item = items[i];
            // The grabbed thumbnail moves by itself in Update, and the others are placed only
            // along x.
            if(item == grabbedItem)
                continue;
            Vector3 target = Vector3.right * (i * thumbSpacing + (thumbWidth * 0.5f));
            if(animate)
            {
                item.transform.localPosition = Vector3.Lerp(item.transform.localPosition, target, Time.deltaTime * suckSpeed);
            }
            else
            {
                item.transform.localPosition = target;
            }
        }
    }

    private void AdjustContentLength()
    {
        // Each slot adds 315 to the scrollable length.
        float target = items.Count * thumbSpacing;
        if(contentLengthTween != null)
        {
            // Kill(false) stops the old tween where it is, so only one length tween runs at a
            // time.
            contentLengthTween.Kill(false);
        }
        contentLengthTween = DOTween.To(() => { return scrollArea.ContentLength; }, (float x) => { scrollArea.ContentLength = x; }, target, 0.5f);   
    }

    /// <summary>
    /// Slots are computed from list indices in content space and compared with the grabbed
    /// thumbnail converted into that space. Left of a slot centre means insert before it (i),
    /// otherwise after it (i + 1). Returns -1 when nothing qualifies.
    /// </summary>
    private int FindClosestIndexInItemsList(int threshold = int.MaxValue)
    {
        int index = -1;
        Vector2 closestDistance = Vector2.right * int.MaxValue;
        bool inTray = PointIsInTray(grabbedItem.transform.position);
        int count = items.Count;
        for(int i = 0; i < count; i++)
        {
            tk2dUIItem item = items[i];
            if(item == grabbedItem)
                continue;
            Vector3 itemPosition = Vector3.right * (i * thumbSpacing + (thumbWidth * 0.5f));
            Vector2 d = scrollArea.contentContainer.transform.InverseTransformPoint(grabbedItem.transform.position) - itemPosition;
            // threshold / 2 is integer division: 315 gives 157, a squared radius of 24649. The
            // default int.MaxValue makes every slot near.
            bool nearSlot = d.sqrMagnitude <= Mathf.Pow(threshold / 2, 2);
            if(inTray || nearSlot)
            {
                if(i == 0 || d.sqrMagnitude < closestDistance.sqrMagnitude)
                {
                    if(d.x < 0)
                    {    
                        // The slot must lie more than 315 past the scroll offset and more than 315
                        // short of offset + 1752. With offset 0 that is x in (315, 1437).
                        if(itemPosition.x > -scrollArea.contentContainer.transform.localPosition.x + thumbSpacing)
                        {
                            if(itemPosition.x < -scrollArea.contentContainer.transform.localPosition.x + 1752 - thumbSpacing)
                            {
                                index = i;
                                closestDistance = d;
                            }
                        }
                    }
                    else
                    {
                        if(itemPosition.x + thumbSpacing > -scrollArea.contentContainer.transform.localPosition.x + thumbSpacing)
                        {
                            if(itemPosition.x + thumbSpacing < -scrollArea.contentContainer.transform.localPosition.x + 1752 - thumbSpacing)
                            {
                                index = i + 1;
                                closestDistance = d;
                            }
                        }
                    }   
                }
            }
        }
        // With an empty list, only a point inside the tray gets slot 0.
        if(count == 0)
        {
            if(inTray)
                index = 0;
        }
        return index;
    }

    public tk2dUIItem GetItemForIntro()
    {
        return introItem;
    }

    public void StartDraggingItem(tk2dUIItem item, Vector2 touchPosition, Transform follow = null)
    {
        dragTransform = follow;
        grabbedItem = item;
        startGrabPosition = Camera.main.ScreenToWorldPoint(touchPosition);
        grabOffset = startGrabPosition - (Vector2)grabbedItem.transform.position;
        // Update decides later whether this press becomes a grab.
        startGrab = false;
        didScroll = false;
        playground.RestartIdleVO();
    }

    public void StartDraggingDaldedorFromSpot(DaldedorID id, PlaygroundDaldedorSpot spot, Vector2 touchPosition, Transform follow = null)
    {
        draggingFromSpot = spot;
        // The id must already be in placedItems, or the lookup throws.
        tk2dUIItem item = placedItems[id];
        Vector3 p = Camera.main.ScreenToWorldPoint(touchPosition);
        p.z = item.transform.position.z;
        item.transform.position = p;
        item.gameObject.SetActive(true);
        BraviRix.instance.PlaySound("ui_grab_item");
        StartDraggingItem(item, touchPosition, follow);
        // Set after StartDraggingItem, which clears it, so a lift from a spot is a grab at once
        // with no threshold.
        startGrab = true;
        didScroll = false;
        playground.RestartIdleVO();
    }

    private void HandleTrayButtonDown(tk2dUIItem clickedItem)
    {
        StartDraggingItem(clickedItem, clickedItem.Touch.position);
    }

    private void HandleTrayButtonRelease(tk2dUIItem clickedItem)
    {
        StopDragging();
    }

    public void StopDragging()
    {
        dragTransform = null;
        playground.RestartIdleVO();
        // A press that never became a grab only clears state. Otherwise the thumbnail goes to the
        // nearest allowed spot, or back to its old spot if that is on screen and the thumbnail is
        // not in the tray, or else into the tray.
        if(grabbedItem != null && startGrab)
        {
            DaldedorID daldedor = (DaldedorID)System.Enum.Parse(typeof(DaldedorID), grabbedItem.name);
            DaldedorData data = DaldedorData.DataForDaldedor(daldedor);
            PlaygroundDaldedorSpot closest = FindClosestPlaygroundSpot(data, grabbedItem.transform.position);
            bool enoughSpace = placedItems.Count < progressIcons.Length;
            bool canPlace = enoughSpace || placedItems.ContainsKey(daldedor);
            if(canPlace && closest != null)
            {
                AddDaldedorToSpot(data, closest);
            }
            else if(draggingFromSpot != null && SpotIsInView(draggingFromSpot) && !items.Contains(grabbedItem))
            {
                AddDaldedorToSpot(data, draggingFromSpot);
            }
            else
            {
                if(!items.Contains(grabbedItem))
                {
                    // The default threshold lets any slot match, and 0 is the fallback.
                    int index = FindClosestIndexInItemsList();
                    if(index < 0)
                    {
                        index = 0;
                    }
                    items.Insert(index, grabbedItem);
                }
                if(placedItems.ContainsKey(daldedor))
                {
                    placedItems.Remove(daldedor);
                }
                else if(!enoughSpace)
                {
                    if(!BraviRix.instance.IsAnyVOPlaying())
                        BraviRix.instance.PlayVO("playground_06", BraviRixVO.Game_Playground, 1f, 0, false);
                }
                DaldedorRemoved(daldedor);
            }
            BraviRix.instance.PlaySound("drop_item_ui");
            AdjustContentLength();
        }
        // Cleared on every path, including a tap.
        grabbedItem = null;
        draggingFromSpot = null;
    }

    private bool SpotIsInView(PlaygroundDaldedorSpot spot)
    {
        // Inclusive 0 to 1 on both axes counts as in view.
        Vector2 view = Camera.main.WorldToViewportPoint(spot.transform.position);
        if(view.x < 0 || view.x > 1)
        {
            return false;
        }
        if(view.y < 0 || view.y > 1)
        {
            return false;
        }
        return true;
    }

    private PlaygroundDaldedorSpot FindClosestPlaygroundSpot(DaldedorData daldedorData, Vector3 point)
    {
        // A point below y = -400 never matches a spot, so a release there sends the thumbnail back
        // to the tray.
        if(point.y < -400)
        {
            return null;
        }
        PlaygroundDaldedorSpot closest = null;
        float dist = float.MaxValue;
        foreach(PlaygroundToy toy in playground.toys)
        {
            foreach(PlaygroundDaldedorSpot spot in toy.spots)
            {
                // Only spots that accept this entry count, and on a tie the first spot found is
                // kept.
                if(spot.WillAllowDaldedor(daldedorData))
                {
                    Vector2 d = point - spot.transform.position;
                    if(d.sqrMagnitude < dist)
                    {
                        closest = spot;
                        dist = d.sqrMagnitude;
                    }
                }
            }
        }
        return closest;
    }

    private void AddDaldedorToSpot(DaldedorData daldedorData, PlaygroundDaldedorSpot spot)
    {
        spot.AddDaldedor(daldedorData);
        if(items.Contains(grabbedItem))
            items.Remove(grabbedItem);
        grabbedItem.gameObject.SetActive(false);
        // An already placed id keeps its entry, so moving between spots leaves the count
        // unchanged.
        if(!placedItems.ContainsKey(daldedorData.id))
            placedItems.Add(daldedorData.id, grabbedItem);
        DaldedorAdded(daldedorData.id, spot.transform.position);
    }

    private void DaldedorAdded(DaldedorID id, Vector3 point)
    {
        // With 5 icons, a first reach of 3 placed reports 0.6. Removing one and adding it back
        // reaches 3 again and reports nothing.
        if(placedItems.Count > maxPlacedItems)
        {
            maxPlacedItems = placedItems.Count;
            float percentage = (float)maxPlacedItems / progressIcons.Length;
            EventController.Instance.RoundProgress(percentage, point);
        }
        AdjustIcons();
        playground.RestartIdleVO();
    }

    private void DaldedorRemoved(DaldedorID id)
    {
        AdjustIcons();
        playground.RestartIdleVO();
    }

    private void AdjustIcons()
    {
        int count = progressIcons.Length;
        // The first placedItems.Count icons pop to full size, and the others shrink and then
        // deactivate.
        for(int i = 0; i < count; i++)
        {
            GameObject icon = progressIcons[i];
            if(i < placedItems.Count)
            {
                // An icon still shrinking from a hide is active, but is shown again too.
                if(!icon.activeSelf || icon.transform.localScale != Vector3.one)
                {
                    icon.SetActive(true);
                    icon.transform.DOKill();
                    icon.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);
                }
            }
            else
            {
                if(icon.activeSelf)
                {
                    // Killing without completing drops a pending hide callback, so an icon shown
                    // again is not switched off by it.
                    icon.transform.DOKill();
                    icon.transform.DOScale(Vector3.zero, 0.5f).SetEase(Ease.OutBack).OnComplete(() => { HideIconComplete(icon); });
                }
            }
        }
    }

    private void HideIconComplete(GameObject icon)
    {
        icon.SetActive(false);
    }

    private void HandleProgress(float percent)
    {
        // Only a report of exactly 1 ends the round, which DaldedorAdded produces when every icon
        // is filled.
        if(percent == 1f)
            EventController.Instance.RoundComplete();
    }
}
