/*
 * Drives one creature rig built on a FateAnimator. Awake finds the child animator, collects the
 * mirrored and unmirrored layer names, faces the rig left and prepares the shadow. Setup(data)
 * then hides the helper layers, attaches any special effect such as fire, and loads the creature's
 * sound clips. The public action methods reopen the eyes and play a named sequence, and
 * HandleAnimationCompleted moves each finished one-shot sequence on to the next state, usually
 * Idle or the next grooming state. Each LateUpdate keeps the fire and shadow following their
 * animated layers, and a coroutine blinks the eyes while Idle plays. Review mode sets inReview,
 * which turns off the completion chaining and the grooming-game calls, and then loops through
 * every supported sequence.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Expects a child named "Daldedor" carrying the FateAnimator and a child named "Shadow" carrying a
/// tk2dSprite; both are found by name, in Awake and SetupShadow.
/// </summary>
public class DaldedorRig : MonoBehaviour
{
    /// <summary>
    /// Picks an extra per-rig effect, set in the inspector and handled by SpecialSetup and
    /// SpecialUpdate; None adds nothing.
    /// </summary>
    public enum SpecialType
    {
        None,
        Fire
    }
    /// <summary>
    /// Assigned in Awake; every animation, layer and eye method uses it, so nothing here works
    /// before Awake has run.
    /// </summary>
    [HideInInspector]
    public FateAnimator animator;
    /// <summary>
    /// Assigned only by Setup, so it stays null until Setup runs; the audio methods check it for
    /// null before use.
    /// </summary>
    [HideInInspector]
    public DaldedorData data;

    public SpecialType specialType;
    GameObject fire;
    FateSprite fireSprite;
    /// <summary>
    /// Set only by StartRigReview; while true, HandleAnimationCompleted does nothing and the
    /// grooming methods skip their GroomingGame calls.
    /// </summary>
    bool inReview;

    public tk2dSprite shadow { get; private set; }
    /// <summary>
    /// Alpha used by SetShadowColor and by the GroomingIn fade-in, so the shadow always ends at
    /// this transparency whatever colour is passed.
    /// </summary>
    float shadowAlpha = 0.25f;
    /// <summary>
    /// These two record the real shadow's x scale and the animated Shadow layer's x scale at setup.
    /// ShadowUpdate scales the real shadow by the animated layer's change against its starting
    /// scale. Both stay 1 when the rig has no animated shadow.
    /// </summary>
    float shadowBaseScale = 1f;
    float animatedShadowBaseScale = 1f;

    public DaldedorDirection facingDirection { get; private set; }

    /// <summary>
    /// x is the minimum and y the maximum for Random.Range: the eyes stay open for 1 to 10 seconds,
    /// then stay closed for 0.05 to 0.5 seconds.
    /// </summary>
    Vector2 blinkIntervalRange = new Vector2(1f, 10f);
    Vector2 blinkTimeRange     = new Vector2(0.05f, 0.5f);

    /// <summary>
    /// Eye sets are numbered from 0 to numEyeSets-1. Set 0 uses plain layer names and the others
    /// add a suffix, such as "Eye Near 2".
    /// </summary>
    int numEyeSets = 1;

    /// <summary>
    /// Filled once in SetupMirroring. A layer name lands in at most one list, because "Unmirrored"
    /// has a lowercase m and so does not contain "Mirrored".
    /// </summary>
    List<string> mirroredLayerNames;
    List<string> unmirroredLayerNames;

    bool hasAnimatedShadow;
    FateSprite shadowSprite;

    void Awake()
    {
        // Order matters here: SetupMirroring must fill the name lists before SetDirection walks
        // them, and SetDirection then calls Open, which needs them too.
        animator = transform.Find("Daldedor").GetComponent<FateAnimator>();

        SetupMirroring();
        SetDirection(DaldedorDirection.Left);
        // SetupShadow switches the animator to "Default", so the mirroring lists come from
        // whatever sequence was current before this call.
        SetupShadow();
    }

    void OnEnable()
    {
        // Subscribing here and unsubscribing in OnDisable stops a disabled rig from reacting to
        // completions. The coroutine is started by its string name so that StopCoroutine with the
        // same string can stop it.
        animator.AnimationCompleted += HandleAnimationCompleted;
        StartCoroutine("BlinkRoutine");
    }

    void OnDisable()
    {
        animator.AnimationCompleted -= HandleAnimationCompleted;
        StopCoroutine("BlinkRoutine");
    }

    void OnDestroy()
    {
        // Clips are loaded only after Setup supplies data, so they are unloaded only when data
        // exists.
        if(data != null)
            UnloadAudio();
    }

    void LateUpdate()
    {
        // Runs after every Update of the frame, so the fire and shadow copy layer positions as
        // they stand after this frame's Update calls.
        SpecialUpdate();
        ShadowUpdate();
    }

    public void Setup(DaldedorData data)
    {
        this.data = data;

        // This id has three eye sets. The count must be set before Open runs so that all three
        // sets are reset.
        if(data.id == DaldedorID.Combee)
            numEyeSets = 3;

        Open();
        SetupHiddenLayers();
        SpecialSetup();
        LoadAudio();
    }

    void SetupShadow()
    {
        shadow = transform.Find("Shadow").GetComponent<tk2dSprite>();
        SetShadowColor(Color.black);

        animator.SetSequence("Default");
        // Marks the rig as having an animated shadow if any layer of the Default sequence is named
        // exactly "Shadow".
        foreach(FateLayerData layerData in animator.currentSequence.layers)
        {
            if(layerData.name == "Shadow")
                hasAnimatedShadow = true;
        }

        if(hasAnimatedShadow)
        {
            // The animated Shadow layer becomes a hidden placeholder. Its sprite is only read for
            // position and scale, while the tk2d shadow does the drawing.
            animator.SetLayerPlaceholder("Shadow", true);
            animator.SetLayerVisibility("Shadow", false);
            shadowSprite = animator.GetLayerSprite("Shadow");
            shadowBaseScale = shadow.transform.localScale.x;
            animatedShadowBaseScale = shadowSprite.GetScale().x;
        }
    }

    void SetupMirroring()
    {
        mirroredLayerNames = new List<string>();
        unmirroredLayerNames = new List<string>();
        // Reads the layers of the animator's current sequence at Awake time.
        foreach(FateLayerData layerData in animator.currentSequence.layers) 
        {
            if(layerData.name.Contains("Mirrored"))
                mirroredLayerNames.Add(layerData.name);

            if(layerData.name.Contains("Unmirrored"))
                unmirroredLayerNames.Add(layerData.name);
        }
    }

    void SpecialSetup()
    {
        // Only Fire has setup work; None falls through with nothing added.
        switch(specialType)
        {
            case SpecialType.Fire : SetupFire(); break;
        }
    }

    void SetupFire()
    {
        string path = "Shared/Prefabs/DaldedorExtras/Fire";
        // Loads the prefab from Resources and parents it under the rig with an identity local
        // transform, so it takes on the rig's sign-flipped x scale when it faces right.
        fire = Instantiate(Resources.Load<GameObject>(path));
        fire.name = "Fire";
        // The fire animation starts stopped; UpdateFire, Idle and EndIdle decide when it plays.
        fire.GetComponent<tk2dSpriteAnimator>().playAutomatically = false;
        fire.GetComponent<tk2dSpriteAnimator>().Stop();
        fire.transform.parent        = transform;
        fire.transform.localScale    = Vector3.one;
        fire.transform.localPosition = Vector3.zero;
        fire.transform.localRotation = Quaternion.identity;

        // The FirePlaceholder layer is hidden and serves only as the point the fire object
        // follows.
        fireSprite = animator.GetLayerSprite("FirePlaceholder");
        animator.SetLayerPlaceholder("FirePlaceholder", true);
        animator.SetLayerVisibility("FirePlaceholder", false);

        UpdateFire();
    }

    void SetupHiddenLayers()
    {
        // Hides EffectSpot1 through EffectSpot10 and marks them as placeholders. The bandaid and
        // bruise layers are only hidden.
        int numEffectSpots = 10;
        for(int i = 0; i < numEffectSpots; i++)
        {
            string layerName = "EffectSpot" + (i+1);
            animator.SetLayerVisibility(layerName, false);
            animator.SetLayerPlaceholder(layerName, true);
        }

        animator.SetLayerVisibility("BandaidGreen", false);
        animator.SetLayerVisibility("BandaidYellow", false);
        animator.SetLayerVisibility("BandaidRed", false);
        animator.SetLayerVisibility("Bruise", false);
    }

    void ShadowUpdate()
    {
        if(hasAnimatedShadow)
        {
            // The shadow follows the animated layer only along x. It keeps its own y and z, so it
            // stays on the ground while the body moves.
            Vector3 shadowSpritePosition = shadowSprite.transform.position;
            shadowSpritePosition.y = shadow.transform.position.y;
            shadowSpritePosition.z = shadow.transform.position.z;
            shadow.transform.position = shadowSpritePosition;

            bool shouldScale = true;
            // Scaling is skipped during GroomingIn and GroomingOut because those methods tween the
            // shadow's scale with DOTween, and this per-frame write would override the tween.
            if(animator.currentSequence.name == "GroomingIn")
                shouldScale = false;
            if(animator.currentSequence.name == "GroomingOut")
                shouldScale = false;

            if(shouldScale)
            {
                float scale = shadowSprite.GetScale().x;
                // Example: real shadow base 1.2, animated layer base 0.8. When the layer reaches
                // 1.0, the scale becomes 1.0 / 0.8 * 1.2 = 1.5 on x and y.
                shadow.transform.localScale = Vector2.one * (scale / animatedShadowBaseScale) * shadowBaseScale;
            }
        }
    }

    void SpecialUpdate()
    {
        switch(specialType)
        {
            case SpecialType.Fire : UpdateFire(); break;
        }
    }

    void UpdateFire()
    {
        // Snaps the fire to the placeholder layer every frame.
        if(fireSprite != null)
            fire.transform.position = fireSprite.transform.position;

        if(fire != null) {
            // The fire animates only while a sequence other than Default is playing; otherwise it
            // is stopped.
            if(animator.currentSequence.name != "Default" && animator.IsPlaying())
                fire.GetComponent <tk2dSpriteAnimator>().Play();
            else
                fire.GetComponent <tk2dSpriteAnimator>().Stop();
        }
    }

    void LoadAudio()
    {
        if(data == null) return;

        // Builds the clip names from the lowercased creature name plus a suffix, e.g. "Foo" gives
        // foo_celebration, foo_sad and foo_yuck. UnloadAudio builds the same names, and the play
        // methods use the same suffixes.
        List<string> soundList = new List<string>();
        string nameLower = data.name.ToLower();
        soundList.Add(nameLower + "_celebration");
        soundList.Add(nameLower + "_sad");
        soundList.Add(nameLower + "_yuck");

        BraviRix.instance.LoadSFXClips(soundList.ToArray(), BraviRixSFX.Daldedor);
    }

    void UnloadAudio()
    {
        if(data == null) return;

        List<string> soundList = new List<string>();
        string nameLower = data.name.ToLower();
        soundList.Add(nameLower + "_celebration");
        soundList.Add(nameLower + "_sad");
        soundList.Add(nameLower + "_yuck");

        BraviRix.instance.UnloadSFXClips(soundList.ToArray(), BraviRixSFX.Daldedor);
    }

    public void Idle(bool randomizeStartTime = false)
    {
        Open();
        // SetSequence comes before reading duration, so the random start point falls within Idle's
        // own length.
        animator.SetSequence("Idle");
        float startTime = 0f;
        // Random.value falls in [0, 1], so the start is spread across the loop, which keeps
        // several rigs from idling in step.
        if(randomizeStartTime)
            startTime = Random.value * animator.currentSequence.duration;
        // Idle loops, so it never fires the completion handler and stays until another action
        // replaces it.
        animator.Play("Idle", startTime, FateLoopType.Loop);
        if(fire != null)
            fire.GetComponent<tk2dSpriteAnimator>().Play();
    }

    public void EndIdle(bool randomizeStartTime = false)
    {
        Open();
        // Same as Idle, but for the loop reached after EndTap completes.
        animator.SetSequence("EndIdle");
        float startTime = 0f;
        if(randomizeStartTime)
            startTime = Random.value * animator.currentSequence.duration;
        animator.Play("EndIdle", startTime, FateLoopType.Loop);
        if(fire != null)
            fire.GetComponent<tk2dSpriteAnimator>().Play();
    }
    
    /// <summary>
    /// Chains finished one-shot sequences into their next state. Looping sequences and names not
    /// listed here end without any follow-up.
    /// </summary>
    void HandleAnimationCompleted(FateAnimator animator, FateSequenceData sequence)
    {
        if(inReview) return;

        switch(sequence.name)
        {
            case "Action"                               : Idle(); break;
            case "Sing"                                 : Idle(); break;
            case "Default"                              : Idle(); break;
            case "RegistryCelebration"                  : Idle(); break;
            case "FancyCelebration"                     : Idle(); break;
            case "Celebration"                          : Idle(); break;
            case "EndTap"                               : EndIdle(); break;
            case "GroomingIdleFixing-GroomingIdle"      : Grooming_Idle(); break;
            // When the jump-in finishes, the game's current creature counts the effects to clear
            // and completes its jump, and then the rig settles into the sad idle.
            case "GroomingIn"                           : GroomingGame.daldedor.CountEffectsToClear(); GroomingGame.daldedor.JumpIn_Complete(); Grooming_IdleSad(); break;
            case "GroomingIdleFixing-GroomingIdleSad"   : Grooming_IdleSad(); break;
            case "GroomingIdleSad-GroomingIdleFixing"   : Grooming_IdleFixing(); break;
            case "GroomingIdle-GroomingIdleFixing"      : Grooming_IdleFixing(); break;
            case "GroomingCelebration"                  : GroomingOut(); break;
            // Moves the game on to the next creature, then after 0.5 seconds calls GroomingIn by
            // name with its default delay of 0.
            case "GroomingOut"                          : GroomingGame.NextDaldedor(); Invoke("GroomingIn", 0.5f); break;
            case "FeedingDisgust"                       : Idle(); break;
            case "FeedingCelebration"                   : Idle(); break;
            // The Turn sequence only shows the turn. Flip commits the new facing through
            // SetDirection, and then the rig idles.
            case "Turn"                                 : Flip(); Idle(); break;
        }
    }



    public void SetShadowColor(Color color)
    {
        shadow.color = color.WithAlpha(shadowAlpha);
    }

    public void SetDirection(DaldedorDirection direction)
    {
        // None is treated as Left, so facingDirection is never None after this call.
        facingDirection = direction;
        if(facingDirection == DaldedorDirection.None)
            facingDirection = DaldedorDirection.Left;

        bool isFacingRight = (facingDirection == DaldedorDirection.Right);
        Vector3 localScale = transform.localScale;
        // Facing right makes x negative and facing left makes it positive; Abs keeps the size, so
        // repeated calls never double-flip.
        if(isFacingRight)
            localScale.x = -Mathf.Abs(localScale.x);
        else 
            localScale.x = Mathf.Abs(localScale.x);
        transform.localScale = localScale;

        // Mirrored layers show only when facing right and unmirrored layers only when facing left.
        // Open then resets the eye layers for the new facing.
        foreach(string layerName in mirroredLayerNames) 
            animator.SetLayerVisibility(layerName, isFacingRight);

        foreach(string layerName in unmirroredLayerNames)
            animator.SetLayerVisibility(layerName, !isFacingRight);

        Open();
    }

    public void Turn(DaldedorDirection direction)
    {
        // Does nothing when the rig already faces the requested direction.
        if(facingDirection == direction)
            return;

        Open();
        // With a Turn sequence, facingDirection is not changed here; the completion handler's Flip
        // commits it. From Right, the scale is first made positive and Turn plays backward; from
        // Left it plays forward. Both layer sets stay visible for the turn. Without a Turn
        // sequence, the rig flips at once.
        if(animator.sequencesByName.ContainsKey("Turn"))
        {
            if(facingDirection == DaldedorDirection.Right)
            {
                Vector3 localScale = transform.localScale;
                localScale.x = Mathf.Abs(localScale.x);
                transform.localScale = localScale;
                animator.PlayBackward("Turn");
            }else
                animator.Play("Turn", FateLoopType.Once);

            foreach(string layerName in mirroredLayerNames) 
                animator.SetLayerVisibility(layerName, true);

            foreach(string layerName in unmirroredLayerNames)
                animator.SetLayerVisibility(layerName, true);
        }else
        {
            Flip();
            Idle();
        }
    }

    public void Flip()
    {
        // Left becomes Right and anything else becomes Left.
        DaldedorDirection newDirection = DaldedorDirection.Left;
        if(facingDirection == DaldedorDirection.Left)
            newDirection = DaldedorDirection.Right;

        SetDirection(newDirection);
    }



	
    public void Sing()
    {
        Open();
        animator.Play("Sing", FateLoopType.Once);
    }

    public void EndTap()
    {
        Open();
        animator.Play("EndTap", FateLoopType.Once);

        PlayCelebrateSound();
    }

    public void Celebrate()
    {
        Open();
        animator.Play(RandomCelebrationName(), FateLoopType.Once);

        PlayCelebrateSound();
    }

    public void CelebrateTunes()
    {
        Open();
        string celebrationName = RandomCelebrationName();
        // A rig with a SingCelebration sequence always uses it here instead of a random
        // celebration.
        if(animator.sequencesByName.ContainsKey("SingCelebration"))
            celebrationName = "SingCelebration";

        animator.Play(celebrationName, FateLoopType.Once);

        PlayCelebrateSound();
    }

    public void CelebrateRegistry()
    {
        Open();
        // Falls back to a random celebration when the rig has no registry-specific one.
        if(animator.sequencesByName.ContainsKey("RegistryCelebration"))
            animator.Play("RegistryCelebration", FateLoopType.Once);
        else
            animator.Play(RandomCelebrationName(), FateLoopType.Once);

        PlayCelebrateSound();
    }

    string RandomCelebrationName()
    {
        // There is a 50% chance of FancyCelebration, but only if the rig has it; otherwise
        // Celebration is used.
        if(Random.value < 0.5f && animator.sequencesByName.ContainsKey("FancyCelebration"))
            return "FancyCelebration";

        return "Celebration";
    }

    void PlayCelebrateSound()
    {
        if(data != null) {
            string soundName = data.name.ToLower() + "_celebration";
            BraviRix.instance.PlaySound(soundName, BraviRixSFX.Daldedor);
        }
    }

    public void FeedingChewing()
    {
        Open();
        animator.Play("FeedingChewing", FateLoopType.Once);
    }

    public void FeedingCelebration()
    {
        Open();
        animator.Play("FeedingCelebration", FateLoopType.Once);
    }

    public void FeedingDisgust()
    {
        Open();
        animator.Play("FeedingDisgust", FateLoopType.Once);

        if(data != null) {
            string soundName = data.name.ToLower() + "_yuck";
            BraviRix.instance.PlaySound(soundName, BraviRixSFX.Daldedor);
        }
    }

    public void GroomingIn(float delay = 0f)
    {
        Open();
        animator.Play("GroomingIn", FateLoopType.Once);
        // The shadow starts clear and half size, then tweens to shadowAlpha and full scale over
        // 0.25 seconds after the delay. ShadowUpdate skips scaling during GroomingIn so the tween
        // is not overwritten.
        shadow.color = shadow.color.WithAlpha(0f);
        shadow.transform.localScale = Vector3.one * 0.5f;
        shadow.DOColor(shadow.color.WithAlpha(shadowAlpha), 0.25f).SetDelay(delay);
        shadow.transform.DOScale(Vector3.one, 0.25f).SetDelay(delay);

        // In review only the visuals above run; the game state below is left alone.
        if(inReview) return;

        float position_x = 0f;
        // Every creature is placed at x = 0 except this one id, which is placed at x = 180.
        if(GroomingGame.daldedor.id == DaldedorID_Grooming.Salandit)
            position_x = 180f; // Kind of a weird one where we actually want it to be on the center line rather than off-psuedo-stage

        GroomingGame.daldedor.transform.position = new Vector3(position_x,
                                                         GroomingGame.daldedor.transform.position.y,
                                                         GroomingGame.daldedor.transform.position.z);
        GroomingGame.daldedor.StopJumping();
        // Tools unlock only once the game's intro is done.
        if(GroomingGame.introDone)
            GroomingGame.instance.UnlockTools();

        // This is hacky but it works
        if(delay > 0f) {
            // With a delay, the animation is paused and resumed by AnimatorPlay_Invoke after that
            // delay, in time with the shadow tween. The entry sound plays at that moment instead
            // of at once.
            animator.Pause();
            Invoke("AnimatorPlay_Invoke", delay);
        }else
            BraviRix.instance.PlaySound("switch_daldedor_in", BraviRixSFX.Game_Grooming);
    }

    void AnimatorPlay_Invoke()
    {
        animator.Play();
        BraviRix.instance.PlaySound("switch_daldedor_in", BraviRixSFX.Game_Grooming);
    }

    public void GroomingOut()
    {
        // After a fixed 0.25-second delay the shadow fades out and halves its current scale over
        // 0.25 seconds, while GroomingOut plays.
        float delay = 0.25f;
        Open();
        animator.Play("GroomingOut", FateLoopType.Once);
        shadow.DOColor(shadow.color.WithAlpha(0f), 0.25f).SetDelay(delay);
        shadow.transform.DOScale(shadow.transform.localScale * 0.5f, 0.25f).SetDelay(delay);

        if(inReview) return;

        GroomingGame.ShowThoughtBubble(false);
        GroomingGame.daldedor.JumpDown();
        BraviRix.instance.PlaySound("switch_daldedor_out", BraviRixSFX.Game_Grooming);
    }

    public void Grooming_Idle()
    {
        Open();
        animator.Play("GroomingIdle", FateLoopType.Loop);
    }

    public void Grooming_IdleSad()
    {
        Open();
        // From the fixing loop it first plays the transition; that transition's completion calls
        // this method again. The current sequence then has the transition's name, so the default
        // branch starts the sad loop. The sad sound plays only when the loop starts.
        switch(animator.currentSequence.name)
        {
            case "GroomingIdleFixing" : animator.Play("GroomingIdleFixing-GroomingIdleSad", FateLoopType.Once); break;
            default                   :
                animator.Play("GroomingIdleSad", FateLoopType.Loop);
                PlaySadSound();
                break;
        }
    }

    public void Grooming_StartFixing()
    {
        Open();
        // From GroomingIdle or the transition back to it, the idle-to-fixing transition plays;
        // from anything else, including the sad idle, the sad-to-fixing transition plays. Either
        // one ends in Grooming_IdleFixing through the completion handler.
        switch(animator.currentSequence.name)
        {
            case "GroomingIdle"                         :
            case "GroomingIdleFixing-GroomingIdle"      : animator.Play("GroomingIdle-GroomingIdleFixing", FateLoopType.Once); break;
            case "GroomingIdleSad"                      :
            default                                     : animator.Play("GroomingIdleSad-GroomingIdleFixing", FateLoopType.Once); break;
        }
    }

    void PlaySadSound()
    {
        if(data != null) {
            string soundName = data.name.ToLower() + "_sad";
            BraviRix.instance.PlaySound(soundName, BraviRixSFX.Daldedor);
        }
    }

    public void Grooming_StopFixing()
    {
        Open();
        // Stopping always goes through the fixing-to-sad transition; its completion leads to the
        // sad loop.
        animator.Play("GroomingIdleFixing-GroomingIdleSad", FateLoopType.Once);
    }

    public void Grooming_IdleFixing()
    {
        Open();
        animator.Play("GroomingIdleFixing", FateLoopType.Loop);
    }

    public void Grooming_Celebrate()
    {
        Open();
        animator.Play("GroomingCelebration", FateLoopType.Once);
    }

    public void ShowShadow()
    {
        shadow.gameObject.SetActive(true);
    }

    public void HideShadow()
    {
        shadow.gameObject.SetActive(false);
    }

    // === Blinking ===

    void Blink()
    {
        // Blinks only during Idle; during any other sequence the eyes are forced open.
        if(animator.currentSequence.name == "Idle")
        {
            // Random.Range with int arguments excludes the maximum, so the choice is 0 to
            // numEyeSets-1. Exactly one eye set closes while the others stay open.
            int blinkingEyeSet = Random.Range(0, numEyeSets);

            for(int eyeSet = 0; eyeSet < numEyeSets; eyeSet++)
            {
                // Set 0 uses names such as "Eye Near", and set 2 uses names such as "Eye Near 2".
                string appendToEyeName = eyeSet != 0 ? " " + eyeSet : string.Empty;
                animator.SetLayerVisibility("Eye Near"     + appendToEyeName, blinkingEyeSet != eyeSet);
                animator.SetLayerVisibility("Eye Far"      + appendToEyeName, blinkingEyeSet != eyeSet);
                animator.SetLayerVisibility("Blink Near"   + appendToEyeName, blinkingEyeSet == eyeSet);
                animator.SetLayerVisibility("Blink Far"    + appendToEyeName, blinkingEyeSet == eyeSet);

                // The mirrored copies of the eye layers show only when facing right, and the
                // unmirrored copies only when facing left, in the same open or closed state as the
                // plain layers.
                bool mirrored = facingDirection == DaldedorDirection.Right;
                foreach(string layerName in mirroredLayerNames)
                {
                    if(layerName.Contains("Eye Near" + appendToEyeName)) animator.SetLayerVisibility(layerName, mirrored && (blinkingEyeSet != eyeSet));
                    if(layerName.Contains("Eye Far"  + appendToEyeName)) animator.SetLayerVisibility(layerName, mirrored && (blinkingEyeSet != eyeSet));
                    if(layerName.Contains("Blink Near"   + appendToEyeName)) animator.SetLayerVisibility(layerName, mirrored && (blinkingEyeSet == eyeSet));
                    if(layerName.Contains("Blink Far"    + appendToEyeName)) animator.SetLayerVisibility(layerName, mirrored && (blinkingEyeSet == eyeSet));
                }

                foreach(string layerName in unmirroredLayerNames)
                {
                    if(layerName.Contains("Eye Near" + appendToEyeName)) animator.SetLayerVisibility(layerName, !mirrored && (blinkingEyeSet != eyeSet));
                    if(layerName.Contains("Eye Far"  + appendToEyeName)) animator.SetLayerVisibility(layerName, !mirrored && (blinkingEyeSet != eyeSet));
                    if(layerName.Contains("Blink Near"   + appendToEyeName)) animator.SetLayerVisibility(layerName, !mirrored && (blinkingEyeSet == eyeSet));
                    if(layerName.Contains("Blink Far"    + appendToEyeName)) animator.SetLayerVisibility(layerName, !mirrored && (blinkingEyeSet == eyeSet));
                }
            }
        }else Open();
    }

    void Open()
    {
        // For every eye set, the plain eye layers show and the blink layers hide. The mirrored and
        // unmirrored eye copies follow the facing, and all blink copies hide.
        for(int eyeSet = 0; eyeSet < numEyeSets; eyeSet++)
        {
            string appendToEyeName = eyeSet != 0 ? " " + eyeSet : string.Empty;
            animator.SetLayerVisibility("Eye Near"     + appendToEyeName, true);
            animator.SetLayerVisibility("Eye Far"      + appendToEyeName, true);
            animator.SetLayerVisibility("Blink Near"   + appendToEyeName, false);
            animator.SetLayerVisibility("Blink Far"    + appendToEyeName, false);

            bool mirrored = facingDirection == DaldedorDirection.Right;
            foreach(string layerName in mirroredLayerNames)
            {
                if(layerName.Contains("Eye Near" + appendToEyeName)) animator.SetLayerVisibility(layerName, mirrored ? true : false);
                if(layerName.Contains("Eye Far"  + appendToEyeName)) animator.SetLayerVisibility(layerName, mirrored ? true : false);
                if(layerName.Contains("Blink Near"   + appendToEyeName)) animator.SetLayerVisibility(layerName, false);
                if(layerName.Contains("Blink Far"    + appendToEyeName)) animator.SetLayerVisibility(layerName, false);
            }

            foreach(string layerName in unmirroredLayerNames)
            {
                if(layerName.Contains("Eye Near" + appendToEyeName)) animator.SetLayerVisibility(layerName, mirrored ? false : true);
                if(layerName.Contains("Eye Far"  + appendToEyeName)) animator.SetLayerVisibility(layerName, mirrored ? false : true);
                if(layerName.Contains("Blink Near"   + appendToEyeName)) animator.SetLayerVisibility(layerName, false);
                if(layerName.Contains("Blink Far"    + appendToEyeName)) animator.SetLayerVisibility(layerName, false);
            }
        }
    }

    /// <summary>
    /// Loops until OnDisable stops it. Each pass ends with Open, so the eyes are not left closed
    /// between blinks.
    /// </summary>
    IEnumerator BlinkRoutine()
    {
        while(true)
        {
            yield return new WaitForSeconds(Random.Range(blinkIntervalRange.x, blinkIntervalRange.y));
            Blink();
            yield return new WaitForSeconds(Random.Range(blinkTimeRange.x, blinkTimeRange.y));
            Open();
        }
    }


    // ===========================
    // === === Rig Review === ===
    // ===========================

    public void StartRigReview()
    {
        // Turns off the normal completion chaining for the rest of this rig's life.
        inReview = true;
        StartCoroutine(RigReviewRoutine());
    }

    public bool RigSupportsGame(LoadableScene gameScene)
    {
        // Returns false at the first missing sequence the scene needs. Scenes not listed here
        // always return true.
        switch(gameScene)
        {
            case LoadableScene.Game_Grooming : 
                if(!RigContainsSequence("GroomingIn"))                    return false;
                if(!RigContainsSequence("GroomingIdleSad"))               return false;
                if(!RigContainsSequence("GroomingIdleSad-GroomingIdleFixing"))        return false;
                if(!RigContainsSequence("GroomingIdleFixing"))            return false;
                if(!RigContainsSequence("GroomingIdleFixing-GroomingIdleSad"))        return false;
                if(!RigContainsSequence("GroomingIdleFixing-GroomingIdle")) return false;
                if(!RigContainsSequence("GroomingIdle"))                  return false;
                if(!RigContainsSequence("GroomingIdle-GroomingIdleFixing"))           return false;
                if(!RigContainsSequence("GroomingCelebration"))           return false;
                if(!RigContainsSequence("GroomingOut"))                   return false;
                break;
            case LoadableScene.Game_Feeding :
                if(!RigContainsSequence("FeedingChewing"))                return false;
                if(!RigContainsSequence("FeedingDisgust"))                return false;
                if(!RigContainsSequence("FeedingCelebration"))            return false;
                break;
            case LoadableScene.Game_Tunes :
                if(!RigContainsSequence("Sing"))                          return false;
                break;
            case LoadableScene.Registry   :
                if(!RigContainsSequence("Celebration"))                   return false;
                break;
        }

        return true;
    }

    public bool RigContainsSequence(string sequenceName)
    {
        return animator.sequencesByNameKeys.Contains(sequenceName);
    }

    IEnumerator RigReviewRoutine()
    {
        // Each idle-type sequence in the review plays this many times, each play as a one-shot
        // that is waited on.
        int numIdles = 2;

        if(RigSupportsGame(LoadableScene.Game_Grooming))
        {
            // With inReview set, GroomingIn only runs its animation and shadow tween; no game
            // objects are touched.
            GroomingIn();
            yield return new WaitForFateAnimationComplete(animator);

            for(int i = 0; i < numIdles; i++)
            {
                animator.Play("GroomingIdleSad", FateLoopType.Once);
                yield return new WaitForFateAnimationComplete(animator);
            }

            animator.Play("GroomingIdleSad-GroomingIdleFixing", FateLoopType.Once);
            yield return new WaitForFateAnimationComplete(animator);

            for(int i = 0; i < numIdles; i++)
            {
                animator.Play("GroomingIdleFixing", FateLoopType.Once);
                yield return new WaitForFateAnimationComplete(animator);
            }

            animator.Play("GroomingIdleFixing-GroomingIdleSad", FateLoopType.Once);
            yield return new WaitForFateAnimationComplete(animator);

            for(int i = 0; i < numIdles; i++)
            {
                animator.Play("GroomingIdleSad", FateLoopType.Once);
                yield return new WaitForFateAnimationComplete(animator);
            }

            animator.Play("GroomingIdleSad-GroomingIdleFixing", FateLoopType.Once);
            yield return new WaitForFateAnimationComplete(animator);

            for(int i = 0; i < numIdles; i++)
            {
                animator.Play("GroomingIdleFixing", FateLoopType.Once);
                yield return new WaitForFateAnimationComplete(animator);
            }

            animator.Play("GroomingIdleFixing-GroomingIdle", FateLoopType.Once);
            yield return new WaitForFateAnimationComplete(animator);

            for(int i = 0; i < numIdles; i++)
            {
                animator.Play("GroomingIdle", FateLoopType.Once);
                yield return new WaitForFateAnimationComplete(animator);
            }

            animator.Play("GroomingCelebration", FateLoopType.Once);
            yield return new WaitForFateAnimationComplete(animator);
        }
        
        for(int i = 0; i < numIdles; i++)
        {
            animator.Play("Idle", FateLoopType.Once);
            yield return new WaitForFateAnimationComplete(animator);
        }

        if(RigContainsSequence("Turn"))
        {
            // The completion handler is inert during review, so the Flip calls after each turn
            // commit the facing themselves. The rig turns right, idles, then turns back left and
            // idles.
            Turn(DaldedorDirection.Right);
            yield return new WaitForFateAnimationComplete(animator);
            Flip();
            for(int i = 0; i < numIdles; i++)
            {
                animator.Play("Idle", FateLoopType.Once);
                yield return new WaitForFateAnimationComplete(animator);
            }
            Turn(DaldedorDirection.Left);
            yield return new WaitForFateAnimationComplete(animator);
            Flip();
            for(int i = 0; i < numIdles; i++)
            {
                animator.Play("Idle", FateLoopType.Once);
                yield return new WaitForFateAnimationComplete(animator);
            }
        }
        
        if(RigContainsSequence("Celebration"))
        {
            animator.Play("Celebration", FateLoopType.Once);
            yield return new WaitForFateAnimationComplete(animator);
            animator.Play("Idle", FateLoopType.Once);
            yield return new WaitForFateAnimationComplete(animator);
        }
        
        if(RigContainsSequence("FancyCelebration"))
        {
            animator.Play("FancyCelebration", FateLoopType.Once);
            yield return new WaitForFateAnimationComplete(animator);
            animator.Play("Idle", FateLoopType.Once);
            yield return new WaitForFateAnimationComplete(animator);
        }
        
        if(RigContainsSequence("RegistryCelebration"))
        {
            animator.Play("RegistryCelebration", FateLoopType.Once);
            yield return new WaitForFateAnimationComplete(animator);
            animator.Play("Idle", FateLoopType.Once);
            yield return new WaitForFateAnimationComplete(animator);
        }
        
        // The feeding sequences play in a fixed order, with Idle between disgust and chewing and
        // again at the end.
        if(RigSupportsGame(LoadableScene.Game_Feeding))
        {
            animator.Play("FeedingDisgust", FateLoopType.Once);
            yield return new WaitForFateAnimationComplete(animator);

            animator.Play("Idle", FateLoopType.Once);
            yield return new WaitForFateAnimationComplete(animator);

            animator.Play("FeedingChewing", FateLoopType.Once);
            yield return new WaitForFateAnimationComplete(animator);

            animator.Play("FeedingCelebration", FateLoopType.Once);
            yield return new WaitForFateAnimationComplete(animator);

            animator.Play("Idle", FateLoopType.Once);
            yield return new WaitForFateAnimationComplete(animator);
        }
        
        if(RigSupportsGame(LoadableScene.Game_Tunes))
        {
            animator.Play("Sing", FateLoopType.Once);
            yield return new WaitForFateAnimationComplete(animator);
            animator.Play("Idle", FateLoopType.Once);
            yield return new WaitForFateAnimationComplete(animator);
        }

        // Starts a fresh review coroutine as this one ends, so the review repeats for as long as
        // the object stays active.
        StartRigReview();
    }


}
