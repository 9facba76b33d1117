/*
 * Plays a layered 2D cutout animation that is read from exported JSON and drawn with tk2d sprites.
 * ParseJSON reads a library of symbols and a set of named sequences. SetupSequences then creates
 * one child GameObject with a FateSprite for each layer position, and every sequence shares those
 * objects. Unity cannot serialize dictionaries, so the parsed data is stored in parallel key/value
 * lists, and RestoreData rebuilds the lookup dictionaries on Awake and before each draw. Update
 * advances time, fires trigger events, clamps or wraps at the sequence ends and calls Draw on
 * every frame, even while paused; Draw poses every layer from the shared playback, visibility and
 * tint state.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;

[DefaultExecutionOrder(-100)] // awake before the rigs that use it (the project's script execution order)
public class FateAnimator: MonoBehaviour
{
    /// <summary>
    /// Exported animation data; ParseJSON reads its "library" and "sequences" nodes on Rebuild.
    /// </summary>
    public TextAsset jsonText;
    /// <summary>
    /// Sprite collection passed to every FateSprite.UpdateSprite call, which looks sprites up by
    /// library symbol name and frame.
    /// </summary>
    public tk2dSpriteCollectionData spriteCollectionData;
    [HideInInspector]
    public int defaultSequenceIndex;
    [HideInInspector]
    public FateLoopType defaultLoopType;
    [HideInInspector]
    public bool playAutomatically;
    [HideInInspector]
    public bool emulateFrameByFrame;

    private JSONNode jsonData;

    /// <summary>
    /// Parallel serialized lists: entry x of the key list pairs with entry x of the value list, and
    /// RestoreData zips them into libraryItemsByID. Both lists must stay the same length and in the
    /// same order.
    /// </summary>
    [HideInInspector]
    public List<int> libraryItemsByIDKeys;
    [HideInInspector]
    public List<FateLibraryItemData> libraryItemsByIDValues;
    private Dictionary<int, FateLibraryItemData> libraryItemsByID;
    [HideInInspector]
    public List<string> sequencesByNameKeys;
    [HideInInspector]
    public List<FateSequenceData> sequencesByNameValues;
    /// <summary>
    /// Built by RestoreData from sequencesByNameKeys and sequencesByNameValues, in which
    /// sequencesByNameValues[0] is the fallback used by SetSequence for unknown names.
    /// </summary>
    public Dictionary<string, FateSequenceData> sequencesByName;

    /// <summary>
    /// One GameObject for each layer position, shared by every sequence; layer x of any sequence
    /// drives the object created for the first sequence that had a layer at x.
    /// </summary>
    [SerializeField] [HideInInspector]
    private List<GameObject> layers;

    /// <summary>
    /// Names of layers excluded from the animator-wide tint, even though the field is called
    /// tintLayers: GetLayerShouldTint returns true only when a name is absent from this list.
    /// </summary>
    [SerializeField] [HideInInspector]
    private List<string> tintLayers;
    /// <summary>
    /// Neither of these lists is serialized, so it starts empty after reload; RestoreData creates
    /// it when it is null.
    /// </summary>
    private List<string> invisibleLayers;
    private List<string> placeholderLayers;

    /// <summary>
    /// Multiplies the time step in Update; in reverse playback the sign is flipped there, so this
    /// stays a speed, not a direction.
    /// </summary>
    [HideInInspector]
    public float timeScale = 1;
    public bool ignoreGlobalTimeScale = false;

    public float pixelsPerMeter = 1; /// # of pixels that are equivalent to 1 meter in Unity.
    public bool visible = true; /// Handles visibility of this FateAnimator, without interrupting visibility of Fate layers.
    /// <summary>
    /// When set, Draw blends each non-excluded layer toward _tintColor by _tintPercent and keeps
    /// tint active even on keyframes that carry no tint.
    /// </summary>
    [HideInInspector]
    public bool tint;
    [SerializeField] [HideInInspector]
    private Color _tintColor = Color.white;
    [SerializeField] [HideInInspector]
    private float _tintPercent = 1;
    [HideInInspector]
    public float alpha = 1;

    public float layerOffset = 0.01f; /// Allows control over how layers are stacked on top of each other. If there is overlapping, you can increase this value.

    [HideInInspector]
    public FateSequenceData currentSequence;
    [HideInInspector]
    public FateLoopType currentLoopType;
    /// <summary>
    /// Number of end-of-sequence wraps allowed before completion; -1 means loop without limit.
    /// currentLoopIndex counts the wraps made so far.
    /// </summary>
    private int currentLoopCount;
    private int currentLoopIndex;

    private float _currentSequenceTime;
    private bool _isPaused = true;
    private bool _isReverse = false;
    /// <summary>
    /// Cleared by any SetSequence call, so Start applies the default sequence only if no sequence
    /// was chosen before Start ran.
    /// </summary>
    private bool _shouldDefault = true;

    public Action<FateAnimator, FateSequenceData> AnimationCompleted; //invoked when the currentSequence does not loop and has reached the end.
    public Action<FateAnimator, FateSequenceData, FateTriggerData> AnimationEventTriggered; //invoked when a FateTriggerData is hit/reached.

    public Color tintColor
    {
        get
        {
            return _tintColor;
        }
        set
        {
            _tintColor = value;
            Draw();
        }
    }
    public float tintPercent
    {
        get
        {
            return _tintPercent;
        }
        set
        {
            _tintPercent = value;
            Draw();
        }
    }
    /// <summary>
    /// Seeks playback and redraws at once. Loop mode wraps with C# %, which keeps the sign of a
    /// negative input (-0.5 % 2 is -0.5), and the other modes clamp to 0..duration.
    /// </summary>
    public float currentSequenceTime
    {
        get
        {
            return _currentSequenceTime;
        }
        set
        {
            if (currentLoopType == FateLoopType.Loop)
            {
                _currentSequenceTime = value % currentSequence.duration;
            } else
            {
                _currentSequenceTime = Mathf.Clamp(value, 0, currentSequence.duration);
            }
            Draw();
        }
    }

    /// <summary>
    /// Scratch fields reused by Draw for each layer; they hold only the values of the layer being
    /// drawn and have no meaning between calls.
    /// </summary>
    private FateLayerData updateLayer;
    private FateFrameData updateFrameA;
    private FateFrameData updateFrameB;
    private float updateX;
    private float updateY;
    private float updateScaleX;
    private float updateScaleY;
    private float updateSkewX;
    private float updateSkewY;
    private bool updateVisible;
    private float updateAlpha;
    private Color updateTintColor;
    private float updateTintPercent;

    /// <summary>
    /// Destroys the layer GameObjects with DestroyImmediate and drops all parsed data, leaving an
    /// empty placeholder sequence so Draw finds no layers and does nothing.
    /// </summary>
    public void Clear()
    {
        if (layers != null)
        {
            while (layers.Count > 0)
            {
                // Always takes index 0 and removes it, so the loop ends when the list is empty and
                // each destroyed object also leaves the list.
                DestroyImmediate(layers[0]);
                layers.RemoveAt(0);
            }
        }

        _currentSequenceTime = 0;
        defaultSequenceIndex = 0;
        defaultLoopType = FateLoopType.Once;
        playAutomatically = false;
        currentSequence = new FateSequenceData();
        libraryItemsByIDKeys = null;
        libraryItemsByIDValues = null;
        libraryItemsByID = null;
        sequencesByName = null;
        sequencesByNameKeys = null;
        sequencesByNameValues = null;
        layers = null;
        tintLayers = null;
        invisibleLayers = null;
        placeholderLayers = null;
        _isPaused = true;
    }


    public void Rebuild()
    {
        Rebuild(layerOffset);
    }
    /// <summary>
    /// The order matters: Clear wipes the old objects, ParseJSON fills the lists and dictionaries,
    /// SetupSequences needs sequencesByName to create layer objects, and Draw then poses them.
    /// </summary>
    public void Rebuild(float offset)
    {
        Clear();
        layerOffset = offset;
        
        ParseJSON();
        SetupSequences();
        Draw();
    }

    /// <summary>
    /// Rebuilds the dictionaries from the serialized lists first, since dictionary fields come back
    /// empty after deserialization and Draw indexes libraryItemsByID.
    /// </summary>
    private void Awake()
    {
        RestoreData();
        Draw();
    }

    /// <summary>
    /// Skips the default when playback was already set up, for example by a Play call made before
    /// Start.
    /// </summary>
    private void Start()
    {
        if (_shouldDefault && _isPaused)
        {
            SetSequenceToDefault();

            if (playAutomatically)
            {
                Play();
            }
        }
    }

    /// <summary>
    /// Advances time, fires triggers, resolves the sequence end, then redraws. The end checks and
    /// Draw also run while paused, so seeks made while paused still show.
    /// </summary>
    public void Update()
    {
        float previousTime = _currentSequenceTime;
        if (!_isPaused)
        {
            if (!ignoreGlobalTimeScale)
                _currentSequenceTime += Time.deltaTime * (_isReverse ? -timeScale : timeScale);
            else
                _currentSequenceTime += Time.unscaledDeltaTime * (_isReverse ? -timeScale : timeScale);

            // A trigger fires when its time lies between the previous and new time, both ends
            // inclusive. At 24 fps a trigger on frame 12 sits at 0.5 s and fires on the update
            // that moves time from 0.48 to 0.52; in reverse, the crossing is tested the other way
            // round.
            foreach (FateTriggerData trigger in currentSequence.triggers)
            {
                // frameIndex is an int but fps is a float, so this is float division and not
                // truncated.
                float triggerTime = trigger.frameIndex / currentSequence.fps;
                if (_isReverse)
                {
                    if (previousTime >= triggerTime && _currentSequenceTime <= triggerTime)
                    {
                        if (AnimationEventTriggered != null)
                            AnimationEventTriggered(this, currentSequence, trigger);
                    }
                } else
                {
                    if (previousTime <= triggerTime && _currentSequenceTime >= triggerTime)
                    {
                        if (AnimationEventTriggered != null)
                            AnimationEventTriggered(this, currentSequence, trigger);
                    }
                }
                
            }
        }
        // Once mode pins time to the end reached. Loop mode counts a wrap and either finishes,
        // when a limit exists and is reached, or wraps time back into range.
        bool currentLoopDone = false;
        if (_isReverse)
        {
            if (_currentSequenceTime <= 0)
            {
                switch (currentLoopType)
                {
                    case FateLoopType.Once:
                        currentLoopDone = true;
                        _currentSequenceTime = 0;
                        break;
                    case FateLoopType.Loop:
                        currentLoopIndex++;
                        // With loopCount 2, the first wrap makes the index 1 and keeps looping;
                        // the second makes it 2 and completes.
                        if (currentLoopCount > -1 && currentLoopIndex >= currentLoopCount)
                        {
                            currentLoopDone = true;
                        }
                        else
                        {
                            // Reverse wrap from below zero: with duration 2 and time -0.1, C# %
                            // gives -0.1, so time becomes 1.9, which keeps the overshoot.
                            _currentSequenceTime = currentSequence.duration + (_currentSequenceTime % currentSequence.duration);
                        }
                        break;
                }
            }
        }
        else
        {
            if (_currentSequenceTime >= currentSequence.duration)
            {
                switch (currentLoopType)
                {
                    case FateLoopType.Once:
                        currentLoopDone = true;
                        _currentSequenceTime = currentSequence.duration;
                        break;
                    case FateLoopType.Loop:
                        currentLoopIndex++;
                        if (currentLoopCount > -1 && currentLoopIndex >= currentLoopCount)
                        {
                            currentLoopDone = true;
                        }
                        else
                        {
                            // Forward wrap keeps the overshoot: with duration 2 and time 2.1, time
                            // becomes 0.1.
                            _currentSequenceTime = _currentSequenceTime % currentSequence.duration;
                        }
                        break;
                }
            }
        }

        if (currentLoopDone)
        {
            bool sendCompleted = !_isPaused && AnimationCompleted != null; //can't call right after because Pause() would change _isPaused
            Pause();
            if (sendCompleted)
            {
                if (_isReverse)
                    _currentSequenceTime = 0;
                else
                    _currentSequenceTime = currentSequence.duration;
                AnimationCompleted(this, currentSequence);
            }
        }
        
        // Runs whether or not the sequence ended, so the final clamped pose is shown on the same
        // frame.
        Draw();
    }

    //Main draw code. Very resource intensive.
    public void Draw()
    {
        // Unity's overloaded equality reports a destroyed component as null, so calls that reach
        // Draw after destruction return here.
        if (this == null)
        {
            return; 
        }
        // Rebuilds the dictionaries on every draw so libraryItemsByID exists whichever path
        // reaches Draw first; this rebuild is part of the cost of each draw.
        RestoreData();

        if (currentSequence.layers != null)
        {
            // Keyframe times are frameIndex times frameDuration, so 24 fps gives frames about
            // 0.0417 s apart.
            float frameDuration = 1 / currentSequence.fps;
            int layerCount = currentSequence.layers.Length;
            for (int x = 0; x < layerCount; x++)
            {
                updateLayer = currentSequence.layers[x];
                if (updateLayer.gameObject != null)
                {
                    updateFrameA = updateLayer.frames[0];
                    updateFrameB = updateLayer.frames[0];

                    int frameCount = updateLayer.frames.Length;
                    // Finds keyframe A, the last keyframe whose successor B starts after the
                    // current time. With keyframes at 0, 10 and 20 at 10 fps and a time of 1.5 s,
                    // the search stops with A at 10 and B at 20. If time passes the last keyframe,
                    // A and B are both the last keyframe.
                    for (int y = 0; y < frameCount; y++)
                    {
                        updateFrameA = updateLayer.frames[y];
                        updateFrameB = updateLayer.frames[(y != frameCount - 1) ? y + 1 : y];

                        if (_currentSequenceTime < updateFrameB.frameIndex * frameDuration)
                        {
                            break;
                        }
                    }
                    float frameATime = updateFrameA.frameIndex / currentSequence.fps;
                    float frameBTime = updateFrameB.frameIndex / currentSequence.fps;

                    bool layerVisibility = GetLayerVisibility(updateLayer.name);
                    bool layerPlaceholder = GetLayerPlaceholder(updateLayer.name);
                    // Symbol ID 0 marks an empty keyframe and always hides the layer. A hidden
                    // layer marked as a placeholder is not skipped: it stays inactive but is still
                    // posed and coloured below.
                    if (updateFrameA.symbolID == 0 || (!layerVisibility && !layerPlaceholder))
                    {
                        updateLayer.gameObject.SetActive(false);
                        continue;
                    } else
                    {
                        updateLayer.gameObject.SetActive(layerVisibility);
                    }

                    // A symbolID that is not in the library throws KeyNotFoundException here.
                    FateLibraryItemData symbol = libraryItemsByID[updateFrameA.symbolID];
                    updateLayer.sprite.offset = symbol.offset / pixelsPerMeter;

                    // Counts the timeline frames since keyframe A began: 1.5 s at 10 fps with A at
                    // 1.0 s gives 5, which is added to the symbol's firstFrame for animated
                    // symbols.
                    int spriteIndex = Mathf.FloorToInt((_currentSequenceTime - frameATime) / frameDuration);
                    int spriteFrame = updateFrameA.firstFrame;

                    if (updateFrameA.loop != FateFrameLoopType.SingleFrame)
                    {
                        spriteFrame = updateFrameA.firstFrame + spriteIndex;

                        // Past the symbol's last frame, a Loop keyframe wraps (firstFrame 2 plus 5
                        // on a 4-frame symbol gives 7 % 4 = 3), and any other animated mode holds
                        // the last frame.
                        if (spriteFrame > symbol.frames - 1)
                        {
                            switch (updateFrameA.loop)
                            {
                                case FateFrameLoopType.SingleFrame:
                                    spriteFrame = updateFrameA.firstFrame;
                                    break;
                                case FateFrameLoopType.Loop:
                                    spriteFrame %= symbol.frames;
                                    break;
                                default:
                                    spriteFrame = symbol.frames - 1;
                                    break;
                            }
                        }
                    }

                    // A final clamp to 0..frames-1 covers a firstFrame out of range and a negative
                    // index when time is before keyframe A.
                    if (spriteFrame + 1 > symbol.frames)
                    {
                        spriteFrame = symbol.frames - 1;
                    }
                    if (spriteFrame < 0)
                    {
                        spriteFrame = 0;
                    }

                    updateLayer.sprite.UpdateSprite(spriteCollectionData, symbol.name, spriteFrame);

                    updateX = updateFrameA.x;
                    updateY = updateFrameA.y;
                    updateScaleX = updateFrameA.scaleX;
                    updateScaleY = updateFrameA.scaleY;
                    updateSkewX = updateFrameA.skewX;
                    updateSkewY = updateFrameA.skewY;
                    updateAlpha = updateFrameA.alpha;
                    updateTintColor = updateFrameA.tintColor;
                    updateTintPercent = updateFrameA.tintPercent;

                    // Interpolates only between two distinct keyframes that both show a symbol and
                    // whose first keyframe is marked as a tween; otherwise the values of keyframe
                    // A are held.
                    if (updateFrameA.frameIndex != updateFrameB.frameIndex && updateFrameA.tween && updateFrameA.symbolID != 0 && updateFrameB.symbolID != 0)
                    {
                        float currentTime = _currentSequenceTime;
                        if (emulateFrameByFrame)
                        {
                            // Snaps time down to the start of the current timeline frame, so
                            // tweens move in whole-frame steps and not every render frame.
                            currentTime = _currentSequenceTime - (_currentSequenceTime % frameDuration);
                        }
                        // Linear progress from A to B, from 0 to 1, which the keyframe's easing
                        // curve then reshapes.
                        float percent = (currentTime - frameATime) / (frameBTime - frameATime);
                        float newPercent = TweenCurveValue(updateFrameA.tweenCurve, percent);

                        updateX = Mathf.Lerp(updateFrameA.x, updateFrameB.x, newPercent);
                        updateY = Mathf.Lerp(updateFrameA.y, updateFrameB.y, newPercent);
                        updateScaleX = Mathf.Lerp(updateFrameA.scaleX, updateFrameB.scaleX, newPercent);
                        updateScaleY = Mathf.Lerp(updateFrameA.scaleY, updateFrameB.scaleY, newPercent);
                        updateSkewX = Mathf.Lerp(updateFrameA.skewX, updateFrameB.skewX, newPercent);
                        updateSkewY = Mathf.Lerp(updateFrameA.skewY, updateFrameB.skewY, newPercent);
                        updateAlpha = Mathf.Lerp(updateFrameA.alpha, updateFrameB.alpha, newPercent);
                        updateTintColor = Color.Lerp(updateFrameA.tintColor, updateFrameB.tintColor, newPercent);
                        updateTintPercent = Mathf.Lerp(updateFrameA.tintPercent, updateFrameB.tintPercent, newPercent);
                    }

                    if (tint)
                    {
                        if(GetLayerShouldTint(updateLayer.name))
                        {
                            // The keyframe colour moves toward the animator colour by
                            // _tintPercent, and the layer's tint strength becomes that percent as
                            // well.
                            updateTintColor = Color.Lerp(updateTintColor, _tintColor, _tintPercent);
                            updateTintPercent = _tintPercent;
                        }
                    }

                    updateX /= pixelsPerMeter;
                    updateY /= pixelsPerMeter;
                    // Pixel positions become Unity units here; with pixelsPerMeter 100, x = 250
                    // becomes 2.5.
                    Matrix4x4 matrix = MatrixFromProps(updateScaleX, updateScaleY, updateSkewX, updateSkewY);
                    // Passes the first column of the 2x2 matrix, then the second, followed by the
                    // translation.
                    updateLayer.sprite.SetTransform(matrix[0, 0], matrix[1, 0], matrix[0, 1], matrix[1, 1], updateX, updateY);

                    // Without any keyframe tint or global tint, the tint is cleared to white at 0
                    // strength before the sprite's colour mode is applied.
                    if (updateFrameA.tint == false && updateFrameB.tint == false && !tint)
                    {
                        updateTintColor = Color.white;
                        updateTintPercent = 0;
                    }

                    // The sprite's colorMode lets a layer keep its own colour or alpha, which
                    // replaces the animated values; alpha is still multiplied by the animator's
                    // alpha below.
                    switch (updateLayer.sprite.colorMode)
                    {
                        case FateSpriteColorMode.Normal:
                            break;
                        case FateSpriteColorMode.OverrideColor:
                            updateTintColor = updateLayer.sprite.color;
                            updateTintPercent = 1;
                            break;
                        case FateSpriteColorMode.OverrideAlpha:
                            updateAlpha = updateLayer.sprite.color.a;
                            break;
                        case FateSpriteColorMode.OverrideColorAndAlpha:
                            updateTintColor = updateLayer.sprite.color;
                            updateTintPercent = 1;
                            updateAlpha = updateLayer.sprite.color.a;
                            break;
                    }
                    updateAlpha *= alpha;

                    updateLayer.sprite.SetColor(updateAlpha, updateTintColor, updateTintPercent);
                    // The keyframe decides renderer visibility; the pass over all layers below can
                    // only turn it off.
                    updateLayer.gameObject.GetComponent<Renderer>().enabled = (updateFrameA.visible);
                }
            }
        }

        // Runs after the per-layer pass, so every layer renderer ends the draw disabled when the
        // animator is not visible, and otherwise keeps its keyframe's visibility.
        if (layers != null)
        {
            foreach (GameObject layer in layers)
            {
                if (layer.GetComponent<Renderer>() != null)
                {
                    layer.GetComponent<Renderer>().enabled &= visible;
                }
            }
        }
    }

    /// <summary>
    /// Builds the 2x2 part of a transform from the scale and skew angles in degrees. The first
    /// column is (cos skewY, sin skewY) and the second is (-sin skewX, cos skewX); each column is
    /// then multiplied by scaleX or scaleY. With both skews 0 and scales 2 and 3 the result is
    /// diag(2, 3), and equal skews give a rotation by that angle.
    /// </summary>
    private Matrix4x4 MatrixFromProps(float scaleX, float scaleY, float skewX, float skewY)
    {
        float a12 = Mathf.Cos((skewX + 90) * Mathf.Deg2Rad);
        float a21 = Mathf.Sin(skewY * Mathf.Deg2Rad);
        float a22 = Mathf.Sin((skewX + 90) * Mathf.Deg2Rad);
        float a11 = Mathf.Cos(skewY * Mathf.Deg2Rad);
        Matrix4x4 matrixA = Matrix4x4.identity;
        matrixA.SetRow(0, new Vector4(a11, a12, 0, 0));
        matrixA.SetRow(1, new Vector4(a21, a22, 0, 0));

        Matrix4x4 matrixB = Matrix4x4.identity;
        matrixB.SetRow(0, new Vector4(scaleX, 0, 0, 0));
        matrixB.SetRow(1, new Vector4(0, scaleY, 0, 0));

        matrixA = matrixA * matrixB;

        return matrixA;
    }

    /// <summary>
    /// Evaluates a cubic Bezier at parameter time using only the y of the four control points,
    /// which gives the eased progress. With y values 0, 0, 1 and 1 at time 0.5, the weights are
    /// 0.125, 0.375, 0.375 and 0.125, so the result is 0.5.
    /// </summary>
    private float TweenCurveValue(Vector2[] curve, float time)
    {
        float p0 = Mathf.Pow(1 - time, 3);
        float p1 = 3 * time * Mathf.Pow((1 - time), 2);
        float p2 = 3 * Mathf.Pow(time, 2) * (1 - time);
        float p3 = Mathf.Pow(time, 3);
        return p0 * curve[0].y + p1 * curve[1].y + p2 * curve[2].y + p3 * curve[3].y;
    }

    private void UpdateLayerNames() //helpful for developers who want to see which GameObject is which.
    {
        if (currentSequence.layers != null)
        {
            int layerCount = currentSequence.layers.Length;
            for (int x = 0; x < layerCount; x++)
            {
                updateLayer = currentSequence.layers[x];
                if (updateLayer.gameObject != null)
                {
                    // Prefixing the index keeps layers with the same name apart, because each
                    // object is shared by position.
                    updateLayer.gameObject.name = x + "-" + updateLayer.name;
                }
            }
        }
    }

    /// <summary>
    /// Loads the named sequence paused in Once mode and then seeks; Once mode clamps the percent,
    /// so 1.5 lands on the end.
    /// </summary>
    public void SetSequencePercent(string sequenceName, float percent)
    {
        SetSequence(sequenceName, 0, true, false, FateLoopType.Once);
        currentSequenceTime = currentSequence.duration * percent;
    }
    public void SetSequencePercent(float percent)
    {
        currentSequenceTime = currentSequence.duration * percent;
    }

    /// <summary>
    /// Goes through sequencesByNameKeys, so defaultSequenceIndex must be a valid index into the
    /// parsed sequences.
    /// </summary>
    public void SetSequenceToDefault()
    {
        SetSequence(sequencesByNameKeys[defaultSequenceIndex], 0, true, false, defaultLoopType);
    }

    /// <summary>
    /// The central playback entry point, which every Play overload and the default setup call. It
    /// resets the loop counter, sets the time directly without clamping, renames the layer objects
    /// and redraws. It does not recreate layers, since all sequences share the same objects by
    /// position.
    /// </summary>
    public void SetSequence(string sequenceName, float startTime = 0, bool pause = true, bool reverse = false, FateLoopType loopType = FateLoopType.Once, int loopCount = -1)
    {
        _shouldDefault = false;
        // An unknown name falls back to the first parsed sequence with a warning, not an
        // exception.
        if (sequencesByName.ContainsKey(sequenceName))
        {
            currentSequence = sequencesByName[sequenceName];
        } else
        {
            currentSequence = sequencesByNameValues[0];
            Debug.LogWarning("Sequence Does Not Exist: '" + sequenceName + "'. Using Sequence Instead: '" + currentSequence.name + "'");
        }
        currentLoopType = loopType;
        currentLoopCount = loopCount;
        currentLoopIndex = 0;
        _currentSequenceTime = startTime;
        _isPaused = pause;
        _isReverse = reverse;
        UpdateLayerNames();

        Draw();
    }
    /// <summary>
    /// Resumes the current sequence forward with the same loop settings, restarting from 0 when
    /// time sits exactly at the end. The loop counter also resets, and a reverse sequence is
    /// switched to forward.
    /// </summary>
    public void Play()
    {
        float myTime = _currentSequenceTime;
        if (myTime == currentSequence.duration)
        {
            myTime = 0;
        }

        SetSequence(currentSequence.name, myTime, false, false, currentLoopType, currentLoopCount);
    }

    public void Play(string sequenceName)
    {
        Play(sequenceName, 0f);
    }
    /// <summary>
    /// Starts at the sequence's end and plays in reverse once. Unlike SetSequence, an unknown name
    /// is ignored here.
    /// </summary>
    public void PlayBackward(string sequenceName)
    {
        if (sequencesByName.ContainsKey(sequenceName))
        {
            SetSequence(sequenceName, sequencesByName[sequenceName].duration, false, true, FateLoopType.Once, -1);
        }
    }
    public void Play(float startTime)
    {
        Play(currentSequence.name, startTime);
    }
    public void Play(string sequenceName, float startTime)
    {
        SetSequence(sequenceName, startTime, false, false, FateLoopType.Once);
    }
    public void Play(string sequenceName, float startTime, FateLoopType loopType)
    {
        SetSequence(sequenceName, startTime, false, false, loopType);
    }
    public void Play(string sequenceName, float startTime, FateLoopType loopType, int loopCount)
    {
        SetSequence(sequenceName, startTime, false, false, loopType, loopCount);
    }
    public void Play(string sequenceName, FateLoopType loopType)
    {
        Play(sequenceName, 0, loopType);
    }
    public void Play(string sequenceName, FateLoopType loopType, int loopCount)
    {
        Play(sequenceName, 0, loopType, loopCount);
    }

    public void Pause()
    {
        _isPaused = true;
    }
    public void Resume()
    {
        _isPaused = false;
    }
    /// <summary>
    /// Rewinds to 0 without redrawing; the next Update shows the first frame, because it draws even
    /// while paused.
    /// </summary>
    public void Stop()
    {
        _isPaused = true;
        _currentSequenceTime = 0;
    }
    /// <summary>
    /// Returns false after completion as well, since Update pauses when a sequence finishes.
    /// </summary>
    public bool IsPlaying()
    {
        return (_isPaused ? false : true);
    }
    public bool IsPlayingSequence(string sequenceName)
    {
        return (currentSequence.name == sequenceName && !_isPaused);
    }

    #region Layer Visibility Functions

    /// <summary>
    /// Placeholder layers are hidden layers that Draw still poses while their objects stay
    /// inactive. The list is treated as a set: adding skips existing names, and removing deletes
    /// every copy.
    /// </summary>
    public void SetLayerPlaceholder(string name, bool placeholder)
    {
        if (placeholder == false)
        {
            while (placeholderLayers.Contains(name))
            {
                placeholderLayers.Remove(name);
            }
        }
        else
        {
            if (!placeholderLayers.Contains(name))
            {
                placeholderLayers.Add(name);
            }
        }

        Draw();
    }

    public bool GetLayerPlaceholder(string name)
    {
        return placeholderLayers.Contains(name);
    }

    /// <summary>
    /// Unlike the setters, neither reset redraws; the change shows on the next Draw.
    /// </summary>
    public void ResetLayerPlaceholder()
    {
        placeholderLayers = new List<string>();
    }

    public void SetLayerVisibility(string name, bool visible)
    {
        if (visible)
        {
            while (invisibleLayers.Contains(name))
            {
                invisibleLayers.Remove(name);
            }
        }
        else
        {
            if (!invisibleLayers.Contains(name))
            {
                invisibleLayers.Add(name);
            }
        }

        Draw();
    }

    public bool GetLayerVisibility(string name)
    {
        return !invisibleLayers.Contains(name);
    }

    /// <summary>
    /// Clears both the hidden and the placeholder lists.
    /// </summary>
    public void ResetLayerVisibility()
    {
        invisibleLayers = new List<string>();
        placeholderLayers = new List<string>();
    }

    #endregion
    #region Sprite Override Functions

    /// <summary>
    /// Clears overrideSpriteName on every layer object that has a FateSprite.
    /// </summary>
    public void ResetSpriteOverrideNames()
    {
        foreach (GameObject layer in layers)
        {
            FateSprite sprite = layer.GetComponent<FateSprite>();
            if (sprite != null)
            {
                sprite.overrideSpriteName = null;
            }
        }
    }

    /// <summary>
    /// Passing true removes the name from the exclusion list so the global tint applies, and false
    /// adds it; each call redraws.
    /// </summary>
    public void SetLayerShouldTint(string name, bool shouldTint)
    {
        if (shouldTint)
        {
            while (tintLayers.Contains(name))
            {
                tintLayers.Remove(name);
            }
        }
        else
        {
            if (!tintLayers.Contains(name))
            {
                tintLayers.Add(name);
            }
        }

        Draw();
    }

    public bool GetLayerShouldTint(string name)
    {
        return !tintLayers.Contains(name);
    }

    #endregion

    #region Public Helper Functions

    /// <summary>
    /// Returns the sprite of the first layer in the current sequence with this exact name.
    /// </summary>
    public FateSprite GetLayerSprite(string name)
    {
        if (currentSequence.layers != null)
        {
            foreach (FateLayerData layer in currentSequence.layers)
            {
                if (layer.name == name)
                {
                    return layer.gameObject.GetComponent<FateSprite>();
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Several layers can share a name, so this gathers every exact match in layer order.
    /// </summary>
    public FateSprite[] GetLayerSprites(string name)
    {
        List<FateSprite> sprites = new List<FateSprite>();
        if (currentSequence.layers != null)
        {
            foreach (FateLayerData layer in currentSequence.layers)
            {
                if (layer.name == name)
                {
                    sprites.Add(layer.gameObject.GetComponent<FateSprite>());
                }
            }
        }
        return sprites.ToArray();
    }

    /// <summary>
    /// Matches by substring with string.Contains, which is case-sensitive.
    /// </summary>
    public FateSprite[] GetLayerSpritesContaining(string name)
    {
        List<FateSprite> sprites = new List<FateSprite>();
        if (currentSequence.layers != null)
        {
            foreach (FateLayerData layer in currentSequence.layers)
            {
                if (layer.name.Contains(name))
                {
                    sprites.Add(layer.gameObject.GetComponent<FateSprite>());
                }
            }
        }
        return sprites.ToArray();
    }

    /// <summary>
    /// Combines the renderer bounds of the active layers of the current sequence; inactive layers,
    /// including hidden placeholders, are left out.
    /// </summary>
    public Bounds GetCurrentBounds()
    {
        // Starts as a zero-size box at the animator's position, so the result always contains that
        // point even when no layer is active.
        Bounds bounds = new Bounds(transform.position, Vector3.zero);
        if (currentSequence.layers != null)
        {
            foreach (FateLayerData layer in currentSequence.layers)
            {
                if (layer.gameObject != null && layer.gameObject.activeSelf)
                {
                    MeshRenderer meshRenderer = layer.gameObject.GetComponent<MeshRenderer>();
                    if (meshRenderer != null)
                    {
                        bounds.Encapsulate(meshRenderer.bounds);
                    }
                }
            }
        }
        return bounds;
    }

    #endregion

    #region JSON/Data Setup Functions

    /// <summary>
    /// Creates the layer objects and links them to the parsed layer data of every sequence, then
    /// selects the first sequence. It needs sequencesByName, which ParseJSON builds through
    /// RestoreData.
    /// </summary>
    private void SetupSequences()
    {
        layers = new List<GameObject>();
        tintLayers = new List<string>();

        foreach (KeyValuePair<string, FateSequenceData> kvp in sequencesByName)
        {
            FateSequenceData sequence = kvp.Value;
            int layerCount = sequence.layers.Length;
            for (int x = 0; x < layerCount; x++)
            {
                FateLayerData layer = sequence.layers[x];
                if (layer.frames == null || layer.frames.Length == 0)
                {
                    Debug.LogWarning("Removing layer [" + layer.name + "] because it has no frames. Make sure the Flash layer contains a symbol.");
                    continue;
                }
                FateFrameData firstFrame = layer.frames[0];
                GameObject layerGO;
                FateSprite layerSprite;
                
                // A new object is made only when this position is beyond all existing ones, so the
                // sequence with the most layers decides how many objects exist, and shorter
                // sequences reuse the first ones.
                if (layers.Count <= x)
                {
                    layerGO = new GameObject();
                    layerGO.name = "layer_" + x;
                    layerGO.transform.parent = transform;
                    layerGO.transform.localPosition = Vector3.zero;
                    layerGO.transform.localRotation = Quaternion.identity;
                    layerGO.transform.localScale = Vector3.one;
                    // Depth is layerIndex times layerOffset, so layer 3 with an offset of 0.01
                    // sits at z 0.03, and y is negated.
                    layerGO.transform.localPosition = new Vector3(firstFrame.x, -firstFrame.y, layer.layerIndex * layerOffset);
                    layerGO.SetActive(false);

                    layerSprite = layerGO.AddComponent<FateSprite>();
                    layers.Add(layerGO);
                } else
                {
                    layerGO = layers[x];
                    layerSprite = layerGO.GetComponent<FateSprite>();
                }

                layerSprite.layerData = layer;
                layer.sprite = layerSprite;
                layer.gameObject = layerGO;
                sequence.layers[x] = layer;
                // Removes the name from the tint exclusion list so that every layer starts tinted;
                // each call also redraws.
                SetLayerShouldTint(layer.name, true);
            }
        }
        // Clear resets defaultSequenceIndex to 0 before this runs, so after Rebuild this picks the
        // first parsed sequence.
        currentSequence = sequencesByNameValues[defaultSequenceIndex];
        UpdateLayerNames();
        
        if (transform.parent != null) //handles layer copying for 2dtoolkit
        {
            // The parent's layer is used when there is a parent, otherwise the object's own layer.
            CuriousUtilities.SetLayerRecursive(gameObject, transform.parent.gameObject.layer);
        }
        else
        {
            CuriousUtilities.SetLayerRecursive(gameObject, gameObject.layer);
        }
    }
    private void ParseJSON()
    {
        jsonData = JSONNode.Parse(jsonText.text);
        ParseLibrary(jsonData["library"]);
        ParseSequences(jsonData["sequences"]);

        // Builds the dictionaries from the new lists at once, because SetupSequences enumerates
        // sequencesByName.
        RestoreData();
    }
    /// <summary>
    /// Items are kept in JSON order in parallel lists; two items with the same id make
    /// RestoreData's Dictionary.Add throw ArgumentException.
    /// </summary>
    private void ParseLibrary(JSONNode libraryNode)
    {
        libraryItemsByIDKeys = new List<int>();
        libraryItemsByIDValues = new List<FateLibraryItemData>();

        int libraryCount = libraryNode.Count;
        for (int x = 0; x < libraryCount; x++)
        {
            JSONNode libraryItemNode = libraryNode[x];
            FateLibraryItemData libraryItemData = new FateLibraryItemData();

            libraryItemData.id = libraryItemNode["id"].AsInt;
            libraryItemData.name = libraryItemNode["name"];
            libraryItemData.frames = libraryItemNode["frames"].AsInt;
            libraryItemData.offset = new Vector2(libraryItemNode["offsetX"].AsFloat, libraryItemNode["offsetY"].AsFloat);

            libraryItemsByIDKeys.Add(libraryItemData.id);
            libraryItemsByIDValues.Add(libraryItemData);
        }
    }
    private void ParseSequences(JSONNode sequencesNode)
    {
        sequencesByNameKeys = new List<string>();
        sequencesByNameValues = new List<FateSequenceData>();

        int sequenceCount = sequencesNode.Count;
        for (int x = 0; x < sequenceCount; x++)
        {
            FateSequenceData sequence = ParseSequence(sequencesNode[x]);
            // The first sequence with a given name wins, and later ones are skipped with a warning
            // so the name dictionary gets no duplicate keys.
            if (sequencesByNameKeys.Contains(sequence.name))
            {
                Debug.LogWarning("Ignoring Duplicate Sequence! [" + sequence.name + "]");
                continue;
            }
            sequencesByNameKeys.Add(sequence.name);
            sequencesByNameValues.Add(sequence);
        }
    }
    private FateSequenceData ParseSequence(JSONNode sequenceNode)
    {
        JSONNode triggersNode = sequenceNode["triggers"];
        // Triggers are optional in the JSON and a missing node gives an empty array, while layers
        // must be present.
        int triggerCount = (triggersNode != null) ? triggersNode.Count : 0;
        JSONNode layersNode = sequenceNode["layers"];
        int layerCount = layersNode.Count;
        FateSequenceData sequence = new FateSequenceData();
        sequence.name = sequenceNode["name"];
        sequence.fps = sequenceNode["fps"].AsFloat;
        sequence.frames = sequenceNode["frames"].AsInt;
        sequence.layers = new FateLayerData[layerCount];
        sequence.triggers = new FateTriggerData[triggerCount];

        // Duration in seconds: 48 frames at 24 fps gives 2 s.
        sequence.duration = sequence.frames / sequence.fps;

        for (int x = 0; x < triggerCount; x++)
        {
            JSONNode triggerNode = triggersNode[x];
            sequence.triggers[x] = ParseTrigger(triggerNode);
        }

        for (int x = 0; x < layerCount; x++)
        {
            JSONNode layerNode = layersNode[x];
            sequence.layers[x] = ParseLayer(layerNode);
            // Records the JSON position, which SetupSequences uses for the z depth of a newly
            // created layer object.
            sequence.layers[x].layerIndex = x;
        }
 
        return sequence;
    }
    private FateTriggerData ParseTrigger(JSONNode triggerNode)
    {
        FateTriggerData triggerData = new FateTriggerData()
        {
            name = triggerNode["name"],
            frameIndex = triggerNode["frame"].AsInt
        };
        return triggerData;
    }

    private FateLayerData ParseLayer(JSONNode layerNode)
    {
        JSONNode framesNode = layerNode["frames"];
        int frameCount = framesNode.Count;
        FateLayerData layer = new FateLayerData();
        layer.name = layerNode["name"];
        layer.frames = new FateFrameData[frameCount];
        for (int x = 0; x < frameCount; x++)
        {
            JSONNode frameNode = framesNode[x];
            layer.frames[x] = ParseFrame(frameNode);
        }

        for (int x = 0; x < frameCount - 1; x++) //adjusts skewX and skewY to properly tween
        {
            FateFrameData frame = layer.frames[x];
            if (frame.tween == true)
            {
                FateFrameData nextFrame = layer.frames[x + 1];

                // Each step moves the next keyframe's angle by 360 until the gap is at most 180,
                // so the tween takes the short way. For example, 170 followed by -170 becomes 170
                // followed by 190, a 20 degree turn.
                while (Mathf.Abs(nextFrame.skewX - frame.skewX) > 180)
                {
                    Debug.Log("Adjusting skewX on layer: " + layer.name + ". This may produce unexpected results.");
                    if (nextFrame.skewX < frame.skewX)
                    {
                        nextFrame.skewX += 360;
                    }
                    else
                    {
                        nextFrame.skewX -= 360;
                    }
                }
                while (Mathf.Abs(nextFrame.skewY - frame.skewY) > 180)
                {
                    Debug.Log("Adjusting skewY on layer: " + layer.name + ". This may produce unexpected results.");
                    if (nextFrame.skewY < frame.skewY)
                    {
                        nextFrame.skewY += 360;
                    }
                    else
                    {
                        nextFrame.skewY -= 360;
                    }
                }
                // The adjusted keyframe is stored back, and it then serves as the reference for
                // the next pair, so the corrections build up along the layer.
                layer.frames[x + 1] = nextFrame;
            }
        }

        return layer;
    }
    /// <summary>
    /// Maps one keyframe node to FateFrameData, with all fields read by name.
    /// </summary>
    private FateFrameData ParseFrame(JSONNode frameNode)
    {
        FateFrameData frame = new FateFrameData()
        {
            frameIndex = frameNode["frameIndex"].AsInt,
            symbolID = frameNode["id"].AsInt
        };

        // Any other value, or a missing one, leaves loop at the enum's default value.
        string loopType = frameNode["loop"];
        if (loopType == "single") { frame.loop = FateFrameLoopType.SingleFrame; }
        if (loopType == "once") { frame.loop = FateFrameLoopType.PlayOnce; }
        if (loopType == "loop") { frame.loop = FateFrameLoopType.Loop; }

        frame.firstFrame = frameNode["firstFrame"].AsInt;
        frame.alpha = frameNode["alpha"].AsFloat;
        frame.visible = frameNode["visible"].AsBool;
        frame.x = frameNode["x"].AsFloat;
        frame.y = frameNode["y"].AsFloat;
        frame.scaleX = frameNode["scaleX"].AsFloat;
        frame.scaleY = frameNode["scaleY"].AsFloat;
        frame.skewX = frameNode["skewX"].AsFloat;
        frame.skewY = frameNode["skewY"].AsFloat;

        // A present "tween" node marks the keyframe as tweened and must hold four points with x
        // and y, read as the curve's control points.
        frame.tween = (frameNode["tween"] != null);
        if(frame.tween)
        {
            frame.tweenCurve = new Vector2[4]
            {
                new Vector2(frameNode["tween"].AsArray[0]["x"].AsFloat, frameNode["tween"].AsArray[0]["y"].AsFloat),
                new Vector2(frameNode["tween"].AsArray[1]["x"].AsFloat, frameNode["tween"].AsArray[1]["y"].AsFloat),
                new Vector2(frameNode["tween"].AsArray[2]["x"].AsFloat, frameNode["tween"].AsArray[2]["y"].AsFloat),
                new Vector2(frameNode["tween"].AsArray[3]["x"].AsFloat, frameNode["tween"].AsArray[3]["y"].AsFloat)
            };
        }

        frame.tint = (frameNode["tintColor"] != null);
        if (frame.tint)
        {
            frame.tintColor = FateUtils.HexToColor(frameNode["tintColor"]);
            frame.tintPercent = frameNode["tintPercent"].AsFloat;
        }
        else
        {
            // A keyframe without "tintColor" gets white at full strength, and Draw clears this
            // when neither keyframe nor the animator tints.
            frame.tintColor = Color.white;
            frame.tintPercent = 1.0f;
        }

        return frame;
    }

    public void RestoreData() //keys set in component -> Dictionary that the rest of the code uses.
    {
        if (invisibleLayers == null) invisibleLayers = new List<string>();
        if (placeholderLayers == null) placeholderLayers = new List<string>();
        if (tintLayers == null) tintLayers = new List<string>();
        // The lists are null after Clear, and then the old dictionaries are left unchanged.
        if (libraryItemsByIDKeys != null)
        {
            libraryItemsByID = new Dictionary<int, FateLibraryItemData>();
            int count = libraryItemsByIDKeys.Count;
            for (int x = 0; x < count; x++)
            {
                // Dictionary.Add throws on a repeated key, so each key list must hold unique
                // entries.
                libraryItemsByID.Add(libraryItemsByIDKeys[x], libraryItemsByIDValues[x]);
            }
        }
        if (sequencesByNameKeys != null)
        {
            sequencesByName = new Dictionary<string, FateSequenceData>();
            int count = sequencesByNameKeys.Count;
            for (int x = 0; x < count; x++)
            {
                sequencesByName.Add(sequencesByNameKeys[x], sequencesByNameValues[x]);
            }
        }
    }

    #endregion

    /// <summary>
    /// In the editor, draws the current bounds as a yellow wire box while the object is selected.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        //visualize bounds of animation
        Bounds b = GetCurrentBounds();
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireCube(b.center, b.size);
    }

    /// <summary>
    /// Returns a CustomYieldInstruction built with this animator, for use with yield return in a
    /// coroutine.
    /// </summary>
    public CustomYieldInstruction WaitForFateAnimationComplete()
    {
        return new WaitForFateAnimationComplete(this);
    }
}
