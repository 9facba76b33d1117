/*
 * Drives one draggable grooming tool: while its GrabItem is held, it reports to GroomingGame for
 * voice prompts, tilts its sprite toward the Daldedor, wears down the mud or lint effects it
 * overlaps, and fades a looping sound up and down. Trigger callbacks keep the list of overlapped
 * GroomingEffects and the isTouching flag current, and Update reads them each frame. The bandaid
 * tool works differently: touching a collider named "Bruise" tweens it there, shows a bandaid on
 * the Daldedor, lowers GroomingGame.effectCount and asks GroomingGame.CheckStageProgress whether
 * the stage is done. Volume changes do nothing until StartToolLoopSound has set a loop name.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class GroomingTool : MonoBehaviour
{

    public GroomingToolID id;
    /// <summary>
    /// Taken in Awake; the bandaid tool is snapped back here after each bruise is covered.
    /// </summary>
    public Vector3 originalPosition{get; private set;}
    protected GrabItem grabItem;
    protected bool wasFixing;
    private Vector3 prevPosition;
    private float angle;
    private float setAngle;
    private tk2dSprite sprite;

    private bool isTouching;
    /// <summary>
    /// Effects the tool overlaps right now; Reset replaces it with an empty list.
    /// </summary>
    private List<GroomingEffect> currEffectList;

    private string loopSoundName;
    private float loopSoundVolume;
    /// <summary>
    /// While above zero the loop fades up. Sponge and brush count it down, and each counted stroke
    /// sets it back to .25, so stopping scrubbing lets the sound fade. Sprayer and dryer never
    /// count it down, so after StartToolLoopSound sets it to 1 their loop stays up while held in
    /// their stage.
    /// </summary>
    private float loopSoundCooldown;
    /// <summary>
    /// Volume change per second; at 4 a fade between 0 and 1 takes about a quarter of a second.
    /// </summary>
    private float loopSoundSpeed = 4;

    public virtual void Awake()
    {

        grabItem = GetComponent<GrabItem>();
        // Falls back to the parent's GrabItem; the event subscriptions below need one on this
        // object or its parent.
        if (!grabItem)
        {
            grabItem = transform.parent.GetComponent<GrabItem>();
        }
        originalPosition = transform.position;

        Transform spriteTransform = transform.Find("Sprite");
        if (spriteTransform)
        {
            sprite = spriteTransform.GetComponent<tk2dSprite>();
        }

        grabItem.OnGrabbed += OnGrabbed;
        grabItem.OnReleased += OnReleased;

        // Creates currEffectList before any trigger callback can use it.
        Reset();

    }

    public virtual void Reset()
    {
        wasFixing = false;
        currEffectList = new List<GroomingEffect>();
    }

    public virtual void Update()
    {

        if (grabItem.grabbed)
        {
            GroomingGame.CheckToolVO(id);

            if (GroomingGame.stage != id)
            {
                // Wrong tool for the current stage: fade the loop out and stop it.
                LowerLoopSoundVolume(true);
            }
            else
            {
                if (loopSoundCooldown > 0 && id != GroomingToolID.sprayer && id != GroomingToolID.dryer)
                {
                    loopSoundCooldown -= Time.deltaTime;
                }
                if (loopSoundCooldown > 0)
                {
                    RaiseLoopSoundVolume();
                }
                else
                {
                    LowerLoopSoundVolume(false);
                }
            }

            if (isTouching)
            {
                if ((id == GroomingToolID.sponge && GroomingGame.stage == GroomingToolID.sponge) ||
                    (id == GroomingToolID.brush && GroomingGame.stage == GroomingToolID.brush))
                {

                    // An effect only wears down once the tool has moved more than 50 units from
                    // the last counted position, so holding still does not scrub.
                    if (Vector3.Distance(prevPosition, transform.position) > 50)
                    {
                        UpdateCurrentEffects();
                        prevPosition = transform.position;
                        loopSoundCooldown = .25f;
                    }
                }

                if (id == GroomingToolID.sponge || id == GroomingToolID.brush)
                {
                    // Tilts toward the Daldedor only when more than 100 units above it, clamped to
                    // 45..135 and shifted by -90. For example an angle of 30 is clamped to 45 and
                    // gives a -45 degree tilt; being too low gives 90, so no tilt.
                    float cap = 45;
                    if (transform.position.y > GroomingGame.daldedor.transform.position.y + 100)
                    {
                        setAngle = ZB_Utilities.AngleFromPoints(transform.position, GroomingGame.daldedor.transform.position);
                    }
                    else
                    {
                        setAngle = 90;
                    }
                    if (setAngle < 90 - cap)
                    {
                        setAngle = 90 - cap;
                    }
                    if (setAngle > 90 + cap)
                    {
                        setAngle = 90 + cap;
                    }
                    setAngle -= 90;
                }
                else
                {
                    setAngle = 0;
                }
            }

            // The bandaid starts fixing every frame while held in its stage, touching or not.
            if (id == GroomingToolID.bandaid && GroomingGame.stage == GroomingToolID.bandaid)
            {
                GroomingGame.daldedor.StartFixingAnimation(this);
                wasFixing = true;
            }

        }
        else
        {
            // Letting go of a tool that was fixing tells the Daldedor to stop.
            if (wasFixing)
            {
                StopFixing();
            }
            setAngle = 0;
            LowerLoopSoundVolume(true);
        }

        if (!isTouching)
        {
            setAngle = 0;
        }
        // Eases toward the target angle; at 60 fps each frame covers about a sixth of the
        // remaining gap.
        angle = Mathf.Lerp(angle, setAngle, Time.deltaTime * 10);
        if (sprite)
        {
            sprite.transform.localRotation = Quaternion.Euler(0, 0, angle);
        }
    }

    public void StopFixing()
    {
        wasFixing = false;
        GroomingGame.daldedor.stopFixing = true;
    }

    private void TweenToPosition(Vector3 position)
    {
        
        // Clearing grabbed and disabling the collider keeps Update and the triggers from acting on
        // the tool during the 0.25 second move.
        grabItem.grabbed = false;
        grabItem.isReturnable = false;
        GetComponent<Collider2D>().enabled = false;
        wasFixing = false;
        transform.DOMove(new Vector3(position.x, position.y, transform.position.z), 0.25f).OnComplete(TweenToPosition_Complete);
    }
    private void TweenToPosition_Complete()
    {
        GroomingGame.daldedor.ShowBandaid(name, true);
        // The count must drop before CheckStageProgress, which advances the stage only once it
        // reaches zero. The tool then reappears at its start, growing from zero scale after a 3
        // second delay.
        GroomingGame.effectCount--;
        GroomingGame.CheckStageProgress();
        transform.position = originalPosition;
        transform.localScale = Vector3.zero;
        transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack).SetDelay(3);
        GetComponent<Collider2D>().enabled = true;
        grabItem.isReturnable = true;

        BraviRix.instance.PlaySound("band_aid_sfx", BraviRixSFX.Game_Grooming, 1, 1);
    }

    private void UpdateCurrentEffects()
    {

        if (currEffectList.Count == 0) return;

        // Each stroke takes .3 off an effect that is not mid-animation; from 1 it goes .7, .4, .1,
        // then -.2 hides it. Mud only reacts to the sponge and also gets AddBubbles(false); lint
        // only reacts to the brush.
        foreach (GroomingEffect currEffect in currEffectList)
        {
            if (currEffect.progress > 0)
            {
                if (currEffect.name.Contains("Mud") && id == GroomingToolID.sponge)
                {
                    if (!currEffect.Animating())
                    {
                        currEffect.progress -= .3f;
                        if (currEffect.progress <= 0)
                        {
                            currEffect.ScaleHide();
                            currEffect.AddBubbles(false);
                        }
                        else
                        {
                            currEffect.Wobble();
                        }
                    }
                }
                if (currEffect.name.Contains("Lint") && id == GroomingToolID.brush)
                {
                    if (!currEffect.Animating())
                    {
                        currEffect.progress -= .3f;
                        if (currEffect.progress <= 0)
                        {
                            currEffect.ScaleHide();
                        }
                        else
                        {
                            currEffect.Wobble();
                        }
                    }
                }
            }
        }
    }

    void OnTriggerEnter2D(Collider2D collider)
    {
        // Triggers are ignored unless the tool is held.
        if (!grabItem.grabbed)
        {
            return;
        }
        GroomingEffect groomEffect = collider.gameObject.GetComponent<GroomingEffect>();
        if (groomEffect && !currEffectList.Contains(groomEffect))
        {
            currEffectList.Add(groomEffect);
        }

        if (collider.name == "Bruise" && id == GroomingToolID.bandaid)
        {
            TweenToPosition(collider.transform.position);
        }

        if (collider.name.Contains("Daldedor"))
        {
            isTouching = true;
            CheckFixing();
        }
    }

    void OnTriggerStay2D(Collider2D collider)
    {
        if (!grabItem.grabbed)
        {
            return;
        }
        // Retries each frame while touching, since wasFixing is only set once IsFixing reports
        // true.
        if (collider.name.Contains("Daldedor") && isTouching && !wasFixing)
        {
            CheckFixing();
        }
    }

    void CheckFixing()
    {
        if ((id == GroomingToolID.sponge && GroomingGame.stage == GroomingToolID.sponge) ||
            (id == GroomingToolID.brush && GroomingGame.stage == GroomingToolID.brush))
        {
            GroomingGame.daldedor.StartFixingAnimation(this);
            if (GroomingGame.daldedor.IsFixing())
            {
                wasFixing = true;
            }
        }
    }

    void OnTriggerExit2D(Collider2D collider)
    {

        // An exit from a collider that is no longer active and enabled changes nothing, so its
        // effect stays listed and isTouching stays as it was.
        if (!collider.isActiveAndEnabled)
        {
            return;
        }

        GroomingEffect groomEffect = collider.gameObject.GetComponent<GroomingEffect>();
        if (groomEffect)
        {
            currEffectList.Remove(groomEffect);
        }

        if (collider.name.Contains("Daldedor"))
        {
            isTouching = false;
            // The bandaid keeps fixing after leaving the body; the other tools stop.
            if (wasFixing && id != GroomingToolID.bandaid)
            {
                GroomingGame.daldedor.stopFixing = true;
                wasFixing = false;
            }
        }
    }

    void OnGrabbed()
    {
        // CheckToolVO counts this down while the wrong tool is held, so the first prompt comes
        // about one second after grabbing.
        GroomingGame.instance.voDelay = 1;
    }

    void OnReleased()
    {
    }

    public void StartToolLoopSound()
    {
        if (id == GroomingToolID.bandaid) return;

        // A name is chosen only when the volume is zero; otherwise the current loop is restarted
        // at its current volume.
        if (loopSoundVolume <= 0)
        {
            switch (id)
            {
                case GroomingToolID.sponge:
                    loopSoundName = "sponge_loop";
                    break;
                case GroomingToolID.sprayer:
                    loopSoundName = "shower_loop_sfx";
                    break;
                case GroomingToolID.dryer:
                    loopSoundName = "hair_dryer_loop";
                    break;
                case GroomingToolID.brush:
                    loopSoundName = "hair_brush_loop_sfx";
                    break;
            }
        }
        loopSoundCooldown = 1;
        BraviRix.instance.PlaySoundLooping(loopSoundName, BraviRixSFX.Game_Grooming, loopSoundVolume);
    }

    public void StopToolLoopSound()
    {
        if (id == GroomingToolID.bandaid) return;

        if (string.IsNullOrEmpty(loopSoundName)) return;
        BraviRix.instance.StopSoundLooping(loopSoundName, BraviRixSFX.Game_Grooming);
        loopSoundName = string.Empty;
    }

    private void RaiseLoopSoundVolume()
    {
        if (id == GroomingToolID.bandaid) return;

        if (string.IsNullOrEmpty(loopSoundName)) return;

        if (loopSoundVolume < 1)
        {
            loopSoundVolume += (Time.deltaTime * loopSoundSpeed);
            BraviRix.instance.SetSoundLoopingVolume(loopSoundName, BraviRixSFX.Game_Grooming, loopSoundVolume);
        }
    }

    private void LowerLoopSoundVolume(bool stopWhenDone)
    {
        if (id == GroomingToolID.bandaid) return;

        if (string.IsNullOrEmpty(loopSoundName)) return;

        if (loopSoundVolume > 0)
        {
            loopSoundVolume -= (Time.deltaTime * loopSoundSpeed);
            if (loopSoundVolume < 0) loopSoundVolume = 0;
            // Reaching zero with stopWhenDone stops the loop and clears its name, so raising has
            // no effect until StartToolLoopSound runs again; without it the loop keeps playing
            // silently.
            if (loopSoundVolume > 0 || !stopWhenDone)
            {
                BraviRix.instance.SetSoundLoopingVolume(loopSoundName, BraviRixSFX.Game_Grooming, loopSoundVolume);
            }
            else if (stopWhenDone)
            {
                BraviRix.instance.StopSoundLooping(loopSoundName, BraviRixSFX.Game_Grooming);
                loopSoundName = string.Empty;
            }
        }
    }

    public void Release()
    {
        grabItem.Release();
    }

}
