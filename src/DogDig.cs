/*
 * Each press makes a dog dig: it plays the dog FateAnimator, a random sound from sfxFile, and sand
 * kicks through KickSand. After a random 2 to 5 presses, counted in pressCount, a gem is shown
 * with a random Diamond sprite name and sent along its InputSplineController path. isBtnDown makes
 * each press count once until it is released.
 */
using System.Collections;
using UnityEngine;

public class DogDig : MonoBehaviour
{
    public FateAnimator sandFate;
    public FateAnimator dogFate;
    private tk2dUIItem uiItem;
    private bool isBtnDown;
    public float rotationAmount = 1f;
    public tk2dSprite gemSprite;
    private bool isGemMoving;
    public float timeResetScene = 1;
    private int pressCount = 0;
    public string[] sfxFile;
    public BraviRixSFX sfxLocation;
    private int numPressesNeeded = 1;

    private void Update()
    {
        if (isGemMoving == true && gemSprite.transform.GetComponent<InputSplineController>().isMoving == false)
        {
            isGemMoving = false;
            gemSprite.gameObject.SetActive(false);
        }
    }

    private void OnEnable()
    {
        uiItem.OnDown += OnDown;
        uiItem.OnRelease += OnRelease;
    }

    private void OnDisable()
    {
        uiItem.OnDown -= OnDown;
        uiItem.OnRelease -= OnRelease;
    }

    private void Awake()
    {
        uiItem = GetComponent<tk2dUIItem>();
        gemSprite.gameObject.SetActive(false);
        GenerateRandomGemPress();
    }

    private void OnDown()
    {
        if (isBtnDown == false)
        {
            isBtnDown = true;
            pressCount++;
            // Stopping by name first restarts the sand timing from this press instead of running
            // two timers.
            StopCoroutine("KickSand");
            StartCoroutine("KickSand");
            dogFate.Play();

            // The int Random.Range excludes its max, so any sfxFile entry can be picked.
            BraviRix.instance.PlaySound(sfxFile[Random.Range(0, sfxFile.Length)], sfxLocation);
            // Presses keep counting while the gem is still travelling, so once the count is
            // reached the gem appears on the first press after it stops.
            if (gemSprite.GetComponent<InputSplineController>().isMoving == false)
            {
                // With numPressesNeeded 3 the gem appears on the third press.
                if (numPressesNeeded <= pressCount)
                {
                    gemSprite.transform.GetComponent<InputSplineController>().PlayPath(true, true);
                    int ranIndex = (int)Random.Range(1f, 3f);
                    gemSprite.SetSprite("Diamond" + ranIndex);
                    gemSprite.gameObject.SetActive(true);
                    GenerateRandomGemPress();
                }
            }
        }
    }

    private void OnRelease()
    {
        isBtnDown = false;
    }

    private IEnumerator KickSand()
    {
        // Sand plays every 0.45 s for the length of the dog's current sequence; with a 1 s
        // sequence it fires at about 0, 0.45 and 0.9 s.
        var endTime = Time.time + dogFate.currentSequence.duration;
        var startTime = Time.time;
        int count = 0;
        while (endTime > Time.time)
        {
            if (Time.time > startTime + (0.45f * count))
            {
                count++;
                sandFate.Play();
            }
            yield return null;
        }
    }

    private void GenerateRandomGemPress()
    {
        pressCount = 0;
        // Gives 2 to 5 presses, and resetting pressCount here makes each gem need a fresh count.
        numPressesNeeded = Random.Range(2, 6);
    }
}
