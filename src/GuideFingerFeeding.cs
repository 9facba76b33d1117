/*
 * Plays a hint: the finger fades in over a start transform, slides to a target transform up to
 * twice, then fades out and destroys itself. A mouse-button release while the hint is active cuts
 * it short.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class GuideFingerFeeding : MonoBehaviour
{
    public float timeToMove;


    Sequence seqMove;

    bool isFingerActive;
    // Update is called once per frame
    void Update()
    {

        if(isFingerActive)
        {
            if (Input.GetMouseButtonUp(0))
            {
                isFingerActive = false;
                // StopAllCoroutines stops only coroutines started on the finger; the move loop
                // started by FeedGameController ends through the isFingerActive check.
                this.StopAllCoroutines();
                seqMove.Kill();
                StartCoroutine(RemoveObject());
            }
        }
    }

    public IEnumerator MoveFingerToPos(Transform fromPosTran, Transform moveToPosTran, Vector3 offsetStart, Vector3 offsetEnd)
    {
        isFingerActive = true;
        GetComponent<tk2dSprite>().color = Color.clear;

        transform.position = new Vector3(fromPosTran.position.x + offsetStart.x, fromPosTran.position.y + offsetStart.y, transform.position.z + offsetStart.z);

        Tween colorTween = GetComponent<tk2dSprite>().DOColor(Color.white, 0.5f);
        yield return colorTween.WaitForCompletion();

        int repeatCount = 0;


        while (repeatCount < 2 && isFingerActive)
        {
            
            seqMove = DOTween.Sequence();
            // The target position also uses offsetStart.
            Vector3 movePos = new Vector3(moveToPosTran.position.x + offsetStart.x, moveToPosTran.position.y + offsetStart.y, transform.position.z + offsetStart.z);

            seqMove.Append(transform.DOMove(movePos, timeToMove));
            seqMove.AppendInterval(0.5f);
            // Only the first pass returns, to the start plus offsetEnd in half the time; the
            // second pass ends on the target.
            if (repeatCount < 1)
            {
                Vector3 returnPos = new Vector3(fromPosTran.position.x + offsetEnd.x, fromPosTran.position.y + offsetEnd.y, transform.position.z + offsetEnd.z);
                seqMove.Append(transform.DOMove(returnPos, timeToMove / 2));
            }
            seqMove.Play();
            repeatCount++;
            yield return seqMove.WaitForCompletion();
        }

        StartCoroutine(RemoveObject());
    }

    /// <summary>
    /// Fades to clear over 0.5 s, then destroys the finger.
    /// </summary>
    IEnumerator RemoveObject()
    {
        Tween colorTween = GetComponent<tk2dSprite>().DOColor(Color.clear, 0.5f);

        yield return colorTween.WaitForCompletion();
        Destroy(gameObject);
    }
}
