/*
 * Makes an object hover: each cycle moves it by a random offset within xRange and yRange, then
 * back to startingPos, with each leg taking the same 1 to 1.5 s, until isAnimating is cleared or
 * Reset is called.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class ObjectHover : MonoBehaviour
{
    public Vector3 startingPos;

    Sequence seq;
    public bool isAnimating = true;
    public Vector2 xRange = Vector2.zero;
    public Vector2 yRange = Vector2.zero;
    public bool useLocalPosition = true;

    // Use this for initialization
    void Start ()
    {
        // Otherwise startingPos keeps its inspector value.
        if (useLocalPosition)
            startingPos = transform.localPosition;

        StartCoroutine(AnimateObject());
    }

    public IEnumerator AnimateObject()
    {


        while (isAnimating && this != null && transform != null)
        {
            seq = DOTween.Sequence();
            float ranTime = Random.Range(1f, 1.5f);
            // The move is relative, so startingPos.z is added to z as well.
            seq.Append(transform.DOLocalMove(new Vector3(RandomPosX(), RandomPosY(), startingPos.z), ranTime).SetRelative().SetEase(Ease.InOutSine));
            seq.Append(transform.DOLocalMove(startingPos, ranTime).SetEase(Ease.InOutSine));
            

            seq.Play();
            yield return seq.WaitForCompletion();
        }
    }

    float RandomPosX()
    {
        return Random.Range(xRange.x, xRange.y);
    }

    float RandomPosY()
    {
        return Random.Range(yRange.x, yRange.y);
    }

    /// <summary>
    /// Stops the loop and snaps back to startingPos; it does not restart hovering.
    /// </summary>
    public void Reset()
    {
        StopAllCoroutines();
        seq.Kill();
        transform.localPosition = startingPos;
    }
}
