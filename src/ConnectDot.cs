/*
 * A constellation dot that advances the drawing when a trigger collider enters it while it is the
 * constellation's next dot, then starts a line from its position. Its spinning guide star child
 * either pulses in a loop or shrinks away, and in the twinkle case it reappears as a twinkle
 * sprite that grows, settles and then keeps pulsing small while the dot fades. Each new animation
 * kills the previous sequence, so one guide star sequence runs at a time.
 */
using DG.Tweening;
using UnityEngine;

using TouchScript.Gestures;
using TouchScript;

using System;
using System.Linq;

public class ConnectDot : MonoBehaviour 
{
    GameObject guideStar;
    Sequence guideStarSequence;
    float twinkleDelay;
    public Constellation constellation;

    void Awake ()
    {
        guideStar = gameObject.FindInChildren("GuideStar");
        guideStar.SetActive(false);
    }

    void Update ()
    {
        guideStar.transform.rotation *= Quaternion.Euler(0,0,10*Time.deltaTime);
    }

    void OnTriggerEnter2D (Collider2D other)
    {
        // Only the expected next dot reacts, and nothing happens once every dot is connected.
        if (constellation.nextDot == this && !constellation.allDotsConnected)
        {
            constellation.GuideNextDot();
            // Checked again because GuideNextDot runs first and may change allDotsConnected.
            if (!constellation.allDotsConnected)
                constellation.StartLine(transform.position);
        }
    }

    public void ShowGuideStar (bool show, float delay = 0, bool twinkle = false)
    {
        if (guideStarSequence != null)
            guideStarSequence.Kill();

        guideStarSequence = DOTween.Sequence();

        float scale = 1.5f;
        if (show)
        {
            guideStar.SetActive(true);
            guideStar.transform.SetXY(transform.position);
            guideStar.transform.SetZLocal(1);
            guideStar.transform.localScale = Vector3.one * 0.3f;

            // Pulses from 0.3 to 1.5 over one second, ping-ponging forever.
            guideStarSequence.Append(guideStar.transform.DOScale(Vector3.one * scale,1)).SetEase(Ease.Linear);
            guideStarSequence.SetLoops(-1,LoopType.Yoyo);
            guideStarSequence.Play();
        }
        else
        {
            float tweenTime = 1;
            // A twinkle exit shrinks four times faster before the twinkle chain starts.
            if (twinkle)
                tweenTime = 0.25f;

            guideStarSequence.Append(guideStar.transform.DOScale(Vector3.zero,tweenTime)).SetEase(Ease.Linear);
            if (twinkle)
            {
                // Stored because the delay is applied later in HideGuideStar_Twinkle.
                twinkleDelay = delay;
                guideStarSequence.OnComplete(HideGuideStar_Twinkle);
            }
            else
                guideStarSequence.OnComplete(HideGuideStar_Complete);

            guideStarSequence.Play();
        }
    }

    public void HideGuideStar_Twinkle ()
    {
        if (guideStarSequence != null)
            guideStarSequence.Kill();

        guideStarSequence = DOTween.Sequence();
        guideStar.SetActive(true);

        tk2dSprite guideStarSprite = guideStar.GetComponent<tk2dSprite>();
        guideStarSprite.SetSprite("Twinkle");
        guideStar.transform.localScale = Vector3.zero;
        guideStar.transform.rotation = Quaternion.Euler(0,0,UnityEngine.Random.Range(0,360));
        guideStarSequence.Append(guideStar.transform.DOScale(Vector3.one * UnityEngine.Random.Range(0.5f,1f),1).SetEase(Ease.InOutSine));
        guideStarSequence.Append(guideStar.transform.DOScale(Vector3.one * UnityEngine.Random.Range(0.2f,0.3f),1).SetEase(Ease.InOutSine));
        // The delay holds back both random scale steps, and SmallTwinkle takes over when they
        // finish.
        guideStarSequence.SetDelay(twinkleDelay).OnComplete(SmallTwinkle);

        guideStarSequence.Play();

        tk2dSprite dotSprite = GetComponent<tk2dSprite>();
        dotSprite.DOFade(0,1).SetDelay(twinkleDelay);
    }

    public void SmallTwinkle()
    {
        // Captures the settled scale, between 0.2 and 0.3, and pulses between it and 1.5 times it.
        Vector3 origScale = guideStar.transform.localScale;
        if (guideStarSequence != null)
            guideStarSequence.Kill();

        guideStarSequence = DOTween.Sequence();
        guideStarSequence.Append(guideStar.transform.DOScale(origScale*1.5f,1).SetEase(Ease.Linear));
        guideStarSequence.SetLoops(-1,LoopType.Yoyo);
        guideStarSequence.Play();
    }

    void HideGuideStar_Complete ()
    {
        guideStar.SetActive(false);
    }

    public void Hide ()
    {
        float duration = 1;
        tk2dSprite dotSprite = GetComponent<tk2dSprite>();
        dotSprite.DOFade(0,duration);
    }
}
