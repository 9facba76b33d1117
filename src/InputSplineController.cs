/*
 * Moves an object along the points of pathCreator, either by dragging or by automatic playback.
 * While grabbed, FixedUpdate picks the path point nearest the pointer and lerps toward it.
 * Otherwise, once PlayPath or MoveToIndex sets isAutoPlay, it steps point by point toward
 * endIndexPoint and clears isMoving on arrival. Dragging wins over playback because the branches
 * are exclusive, and isProcessing, while true, blocks both grabbing and dragging. Other objects
 * can poll isMoving to learn when playback has ended.
 */
using UnityEngine;

public class InputSplineController : MonoBehaviour
{
    public EditorPathCreator pathCreator;
    private tk2dUIItem uiItem;
    public bool isGrabbed;
    private Vector3 grabOffset = Vector3.zero;
    public float speed = 5;
    public float disPointBuffer = 0.1f;
    public int currentIndex;
    public int priorIndex;
    private bool isAutoPlay;
    private int endIndexPoint = -1;
    private bool isMovingForward = true;
    public bool isMoving = false;

    private bool isObjToBeHidden;
    private bool isIndexReset;

    public bool isResetToStartPos;
    public string[] sfxFile;
    public BraviRixSFX sfxLocation;
    public bool isSFXLoop;
    public bool isProcessing;
    public bool isBtnDown;
    public bool isOnlyForwardMoving;

    private void OnEnable()
    {
        if (uiItem != null)
        {
            uiItem.OnDown += OnDown;
            uiItem.OnRelease += OnRelease;
        }
    }

    private void OnDisable()
    {
        if (uiItem != null)
        {
            uiItem.OnDown -= OnDown;
            uiItem.OnRelease -= OnRelease;
        }
    }

    private void Awake()
    {
        uiItem = GetComponent<tk2dUIItem>();
    }

    private void OnDown()
    {
        if (isGrabbed)
            return;

        if (isProcessing == true)
        {
            return;
        }

        if (sfxFile != null && sfxFile.Length > 0)
        {
            if (isSFXLoop)
            {
                BraviRix.instance.PlaySoundLooping(sfxFile[0], sfxLocation);
            }
            else
            {
                BraviRix.instance.PlaySound(sfxFile[0], sfxLocation);
            }
        }

        // Offset from pointer to object, added back in FixedUpdate so the object does not jump to
        // the touch point.
        grabOffset = transform.position - Camera.main.ScreenToWorldPoint(Input.mousePosition);

        isGrabbed = true;
        isBtnDown = true;
    }

    public void OnRelease()
    {
        if (isResetToStartPos)
        {
            // Returning to start plays backward to index 0: from index 3 it steps through 3, 2, 1
            // and 0, then stops.
            MoveToIndex(0, false);
        }

        if (sfxFile != null && sfxFile.Length > 0 && isSFXLoop)
        {
            BraviRix.instance.StopSoundLooping(sfxFile[0], sfxLocation);
        }
        isBtnDown = false;
        isGrabbed = false;
    }

    private void FixedUpdate()
    {
        if (isGrabbed == true && isProcessing == false)
        {
            var mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition) + grabOffset;
            // Starting bound, so the first point closer than 10000 units becomes the initial pick.
            float closestDistance = 10000;

            for (int i = 0; i < pathCreator.points.Length; i++)
            {
                // In forward-only mode, points before priorIndex are skipped, so dragging can
                // advance along the path but never pull the object back.
                if (isOnlyForwardMoving && i >= priorIndex || !isOnlyForwardMoving)
                {
                    var currentDistance = Vector2.Distance(mousePos, pathCreator.points[i]);
                    if (currentDistance < closestDistance)
                    {
                        closestDistance = currentDistance;
                        currentIndex = i;
                        priorIndex = currentIndex;
                    }
                }
            }

            // This branch sets the whole lerped position, including z, while playback below keeps
            // the object's own z.
            transform.position = Vector3.Lerp(transform.position, pathCreator.points[currentIndex], Time.deltaTime * speed);
        }
        else if (isAutoPlay == true)
        {
            // disPointBuffer is how close counts as reaching a point before moving on to the next
            // one.
            if (Vector2.Distance(transform.position, pathCreator.points[currentIndex]) <= disPointBuffer)
            {
                // Forward play with endIndexPoint equal to points.Length stops on the last index:
                // with 5 points the index climbs to 4, where 4 + 1 < 5 fails.
                if (currentIndex + 1 < endIndexPoint && isMovingForward == true)
                {
                    currentIndex++;
                }
                else if (currentIndex > endIndexPoint && isMovingForward == false)
                {
                    currentIndex--;
                }
                else if (currentIndex >= endIndexPoint - 1)
                {
                    isAutoPlay = false;
                    isMoving = false;
                    if (isObjToBeHidden == true)
                    {
                        gameObject.SetActive(false);
                    }
                    if (isIndexReset == true)
                    {
                        transform.position = new Vector3(pathCreator.points[0].x, pathCreator.points[0].y, transform.position.z);
                        currentIndex = 0;
                    }
                }
            }

            if (isMoving == true)
            {
                Vector3 posTarget = Vector3.Lerp(transform.position, pathCreator.points[currentIndex], Time.deltaTime * speed);
                transform.position = new Vector3(posTarget.x, posTarget.y, transform.position.z);
            }
        }
    }

    public void PlayPath(bool hideObjAtend, bool resetIndex = false)
    {
        isAutoPlay = true;
        isMoving = true;
        isObjToBeHidden = hideObjAtend;
        // This overload always plays forward, to the last point.
        isMovingForward = true;
        endIndexPoint = pathCreator.points.Length;
        isIndexReset = resetIndex;
    }

    public void PlayPath(bool hideObjAtend, bool movingForward, bool resetIndex = false)
    {
        isAutoPlay = true;
        isMoving = true;
        isObjToBeHidden = hideObjAtend;
        isMovingForward = movingForward;
        if (isMovingForward == true)
        {
            endIndexPoint = pathCreator.points.Length;
        }
        else
        {
            endIndexPoint = 0;
        }
        isIndexReset = resetIndex;
    }

    public void MoveToIndex(int posIndex, bool movingForward, bool resetIndex = false)
    {
        // Going forward the object stops one short of endIndexPoint, so it is one past the target.
        endIndexPoint = movingForward ? posIndex + 1 : posIndex;
        isAutoPlay = true;
        isMoving = true;
        isMovingForward = movingForward;
        isIndexReset = resetIndex;
    }

    public void UpdateEndPointIndex(int posIndex, bool movingForward)
    {
        // Changes where playback stops without restarting it or touching isAutoPlay and isMoving.
        endIndexPoint = movingForward ? posIndex + 1 : posIndex;
        isMovingForward = movingForward;
    }

}
