/*
 * Drives one constellation round. It loads the picture and its dot layout, then guides the player
 * from dot to dot while a live line follows the pointer. When the loop closes, it fades in the
 * outline and bloom and switches the shared StarsGame state to painting. The bloom image comes
 * from a single camera render into a private render texture, counted down in Update. Touch
 * handling, idle voice prompts and the dot sequence all read and write StarsGame's static flags,
 * so the order in which those flags change decides which input and prompts are live.
 */
using UnityEngine;
using DG.Tweening;

public class Constellation : MonoBehaviour
{
    public ConstellationID constellationId;

    public Material outlineMaterial;
    Material spriteMaterial;
    public Color outlineColor;

    public bool realtimeBloom;
    public GameObject bloomObject;
    RenderTexture bloomTexture;
    public Camera bloomCamera;
    public Color clearColor;
    public Color bloomColor;

    public GameObject auroraObject;

    public float dotsDelay = 1.5f;

    public GameObject touchCollider;

    public GameObject guideStar;

    public ConnectLine connectLine;

    public ConnectDot firstDot { get; private set; }

    public ConnectDot nextDot { get; private set; }

    public ConnectDot prevDot { get; private set; }

    int dotIndex;

    public bool allDotsConnected;

    Transform dotsTransform;

    Transform linesTransform;

    int passCount;

    bool touchDown;

    const int lineLayer = 2;

    public string voDaldedorName;

    void Awake()
    {
        // realtimeBloom is forced off here, so unless it is set again before Start, Start takes
        // the BeginCapture path and Update runs the pass countdown. The aurora, the drag collider
        // and the live line start hidden because they only appear later in the round.
        realtimeBloom = false;

        auroraObject.SetActive(false);

        touchCollider.SetActive(false);
        connectLine.gameObject.SetActive(false);

        // The pointer-down handler only starts a drag. Committing segments happens through
        // StartLine, GuideNextDot and ConnectLine.
        GetComponent<tk2dUIItem>().OnDownUIItem += HandleOnDown;
    }

    void Start()
    {
        SetupRenderTexture();

        // A failed load logs an error and returns false, so a fixed fallback image name is loaded
        // instead. Its outline sprite, dot layout and voice clips then all follow that fallback
        // name too.
        if (!LoadImage_PNGBytes(constellationId.ToString()))
        {
            LoadImage_PNGBytes("AlolanRaichu");
        }

        if (realtimeBloom)
        {
            CaptureBloom();
        }
        else
        {
            BeginCapture();
        }
    }

    void Update()
    {
        if (!realtimeBloom)
        {
            // BeginCapture sets passCount to 3, so the count runs 3→2→1→0 over three frames. At 1
            // the bloom camera is switched on and renders into the texture that frame. At 0 it is
            // switched off and the outline hidden, leaving the captured image on the bloom quad.
            if (passCount > 0)
            {
                passCount--;
                if (passCount == 1)
                    CaptureBloom();

                if (passCount <= 0)
                {
                    StopCapture();
                    ShowOutline(false);
                }
            }
        }
        else
        {
            // In realtime mode the texture is wiped to transparent every frame, so each frame's
            // render starts from an empty target.
            ClearBloom();
        }

        // While a drag is held and input is unlocked, the live line's end point and the touch
        // collider both track the pointer in world space.
        if(touchDown && !StarsGame.inputLocked)
        {
            Vector2 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            connectLine.tweenPos = pos;
            connectLine.endPos = pos;
            touchCollider.transform.SetXY(pos);
        }
        else if (!StarsGame.inputLocked && StarsGame.voDelay != -1 && !StarsGame.voUseFinger)
        {
            StarsGame.voDelay += Time.deltaTime;
            if (StarsGame.voDelay >= 10)
            {
                if (!allDotsConnected)
                {
                    BraviRix.instance.PlayVO("stars_04", BraviRixVO.Game_Stars, 1, 0);
                } else
                {
                    BraviRix.instance.PlayVO("stars_08", BraviRixVO.Game_Stars, 1, 0);
                }

                StarsGame.voDelay = 0;
            }
        }

        // Releasing anywhere ends the drag. An unfinished segment is dropped: nextDot goes back to
        // prevDot, so the player must restart from the last connected dot.
        if(Input.GetMouseButtonUp(0))
        {
            if(connectLine.gameObject.activeSelf)
            {
                //bring back incomplete line
                nextDot.ShowGuideStar(false);
                nextDot = prevDot;
                nextDot.ShowGuideStar(true);
            }

            touchCollider.SetActive(false);
            connectLine.gameObject.SetActive(false);

            touchDown = false;

            // Any release also restarts the idle prompt count, unless prompts are switched off
            // with -1.
            if (StarsGame.voDelay != -1)
            {
                StarsGame.voDelay = 0;
            }
        }
    }

    void HandleOnDown(tk2dUIItem theItem)
    {
        // Once painting has started, touches on this item no longer start dot drags.
        if (StarsGame.paintMode) return;

        Vector2 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

        touchCollider.SetActive(true);
        touchCollider.transform.SetXY(pos);

        touchDown = true;
    }

    void BeginCapture()
    {
        bloomCamera.enabled = false;
        bloomCamera.gameObject.SetActive(false);

        ClearBloom();

        // Three passes give the single-frame capture traced in Update.
        passCount = 3;
    }

    void CaptureBloom()
    {
        bloomCamera.transform.SetXY(transform.position);

        bloomCamera.enabled = true;
        bloomCamera.gameObject.SetActive(true);

        ClearBloom();

        bloomObject.SetActive(true);
    }
    
    void StopCapture()
    {
        bloomCamera.enabled = false;
        bloomCamera.gameObject.SetActive(false);

        gameObject.layer =
            LayerMask.NameToLayer("Default");
    }

    void SetupRenderTexture()
    {
        // An earlier target is released before a new one replaces it, so calling this again frees
        // the old texture's GPU memory.
        if (bloomTexture)
        {
            bloomTexture.Release();
        }

        // The target is 512×512, colour only, with no depth buffer and no mips. The same texture
        // is both the bloom camera's output and the bloom quad's _MainTex, which is how the
        // capture reaches the screen.
        bloomTexture = new RenderTexture(512, 512, 0,
            RenderTextureFormat.ARGB32);
        bloomTexture.autoGenerateMips = false;
        bloomTexture.useMipMap = false;
        bloomTexture.isPowerOfTwo = true;
        bloomTexture.Create();

        bloomCamera.targetTexture = bloomTexture;

        bloomObject.GetComponent
            <Renderer>().material.SetTexture(
            "_MainTex", bloomTexture);

        SetBloomTextureScale();
    }

    void SetBloomTextureScale()
    {
        // The quad's size follows world height. If WorldSize reports a height of 15, then 15 / 10
        // × 1.3333334 gives a scale of 2 on x and z. The x value is further multiplied by the
        // aspect ratio, which is 1 for this square target.
        float scaleMod = 1.3333334f;

        Vector2 worldSize = ZB_Utilities.WorldSize(false);
        Vector3 bloomScale = new Vector3(
            (worldSize.y / 10) * scaleMod,
            1f,
            (worldSize.y / 10) * scaleMod);

        float textureRatio =
            (float)bloomTexture.width / bloomTexture.height;
        
        bloomObject.transform.localScale = new Vector3(
            bloomScale.x * textureRatio,
            1f,
            bloomScale.z);
    }

    void ClearBloom()
    {
        // The active target is saved and restored so clearing this texture does not redirect other
        // rendering. The clear colour is white with zero alpha, which is fully transparent.
        RenderTexture currentActiveRT = RenderTexture.active;
        RenderTexture.active = bloomTexture;
        GL.Clear(true, true, new Color(1, 1, 1, 0));
        RenderTexture.active = currentActiveRT;
    }

    bool LoadImage(string imageName)
    {
        // Loads an imported texture directly rather than decoding PNG bytes, then feeds the same
        // sprite rebuild and SetupTexture path.
        string fileRef = "Game_Stars/Daldedor/" + imageName;

        var tex = (Texture2D)Resources.Load(fileRef);

        if (!tex)
        {
            Debug.LogError("Texture not found/loaded: " + fileRef);

            return false;
        }

        var spriteFromTexture = GetComponent<tk2dSpriteFromTexture>();

        spriteFromTexture.texture = tex;
        spriteFromTexture.ForceBuild();

        SetupTexture(imageName, tex);

        return true;
    }

    bool LoadImage_PNGBytes(string imageName)
    {
        // Resources.Load paths omit the file extension, so the asset found here is a raw-bytes
        // resource whose name itself ends in .png.
        string fileRef = "Game_Stars/Daldedor/" + imageName + ".png";

        var pngAsset = Resources.Load<TextAsset>(fileRef);

        if (!pngAsset)
        {
            Debug.LogError("Texture not found/loaded: " + fileRef);

            return false;
        }

        // LoadImage resizes the texture to the PNG's dimensions, so the initial 1×1 size does not
        // matter. Clamp stops edge pixels from wrapping across the border.
        Texture2D tex = new Texture2D(1, 1, TextureFormat.RGBA32,
            true);
        tex.LoadImage(pngAsset.bytes);
        tex.wrapMode = TextureWrapMode.Clamp;

        var spriteFromTexture = GetComponent<tk2dSpriteFromTexture>();

        spriteFromTexture.texture = tex;
        spriteFromTexture.ForceBuild();

        // The decoded texture keeps its own pixels, so the byte asset can be unloaded straight
        // after ForceBuild.
        Resources.UnloadAsset(pngAsset);
        pngAsset = null;

        SetupTexture(imageName, tex);

        return true;
    }

    void SetupTexture(string imageName, Texture2D texture)
    {
        // SetOutlineMaterial must run first because it assigns spriteMaterial, which the _Image
        // call below writes to.
        SetOutlineMaterial();

        AuroraPaint.SetupAuroraMask(texture);

        spriteMaterial.SetTexture("_Image", texture);

        AuroraPaint.CheckPercentComplete(true, Vector3.zero,
            texture);

        // The outline child must find a sprite named after the image plus _Outline.
        var outline = transform.Find("Outline_LowRes");
        outline.GetComponent<tk2dSprite>()
            .SetSprite(imageName + "_Outline");

        LoadDotsLayout(imageName, dotsDelay);

        // The voice clip name is stored on the instance because StarsGame unloads clips by this
        // field when it is disabled or the round moves on.
        voDaldedorName = "names_" + imageName.ToLower();

        BraviRix.instance.LoadVOClips(voDaldedorName, BraviRixVO.Registry);
    }

    void LoadDotsLayout(string dotsName, float delay = 1.5f)
    {
        GameObject dotsInst = StarsGame.LoadDotsLayout(dotsName);
        dotsTransform = dotsInst ? dotsInst.transform : null;

        if (dotsInst)
        {
            firstDot = null;

            // Every child whose name contains Dot grows in from zero scale, each starting 0.25 s
            // after the previous one. With the default delay of 1.5, the first three start at 1.5,
            // 1.75 and 2.0 s. The first such child in hierarchy order becomes firstDot, the start
            // and closing point of the loop.
            foreach (Transform child in dotsInst.transform)
            {
                if (child.name.Contains("Dot"))
                {
                    ConnectDot dot = child.GetComponent<ConnectDot>();
                    dot.constellation = this;

                    tk2dSprite dotSprite = child.GetComponent<tk2dSprite>();
                    dotSprite.transform.localScale = Vector3.zero;
                    dotSprite.transform.DOScale(Vector3.one, 0.5f)
                        .SetDelay(delay);

                    delay += 0.25f;

                    if (!firstDot)
                    {
                        firstDot = child.GetComponent<ConnectDot>();
                    }

                    // dotIndex numbers the connect sounds and restarts at 1 for each layout.
                    dotIndex = 1;
                }
            }

            // The first guide star appears half a second after the layout is built.
            Invoke("GuideNextDot", 0.5f);
        }

        // The Lines container holds a frozen copy of each committed segment.
        if (!transform.Find("Lines"))
        {
            GameObject linesObject = new GameObject();
            linesObject.name = "Lines";
            linesObject.transform.SetParent(transform);
            linesObject.transform.SetZLocal(lineLayer);
            linesTransform = linesObject.transform;
        }
    }

    /// <summary>
    /// The finger guide runs between the first two children of the dots object, so at least two
    /// must exist.
    /// </summary>
    public void ShowDotsGuide()
    {
        GuideFinger.DotToDot(
            dotsTransform.GetChild(0).position,
            dotsTransform.GetChild(1).position);
    }

    public void ShowFillGuide()
    {
        GuideFinger.SideToSide(new Vector2(-100, -100), new Vector2(100, 100), false);
    }

    /// <summary>
    /// Advances the dot sequence. When a drag is live, it first commits the segment to nextDot.
    /// Then it picks the next Dot child after nextDot in hierarchy order, wrapping to firstDot past
    /// the last one. With dots A, B and C, it goes from B to C, from C back to A, and reaching A
    /// with a live line closes the loop.
    /// </summary>
    public void GuideNextDot()
    {
        bool makeNextOne = false;

        if (nextDot)
        {
            prevDot = nextDot;

            //Stop previous dot guide
            nextDot.ShowGuideStar(false);

            if (connectLine.gameObject.activeSelf)
            {
                BraviRix.instance.PlaySound("ding_" +
                    dotIndex++, BraviRixSFX.Game_Stars, 1, 1);

                ConnectLine(nextDot);

                // Arriving back at firstDot during a drag closes the shape.
                if (nextDot == firstDot)
                {
                    firstDot.ShowGuideStar(false);

                    connectLine.gameObject.SetActive(false);

                    allDotsConnected = true;

                    // Closing voice choice: language de always uses prompt 5. Other languages
                    // alternate between 5 and 6, because voIndex is static. StarsGame resets
                    // voIndex to 0, so the first close uses 5, the next 6, then 5 again.
                    if (CuriousLocalization.GetLanguage(true) == "de")
                    {
                        StarsGame.voIndex = 5;
                    }
                    else if (StarsGame.voIndex == 5)
                    {
                        StarsGame.voIndex = 6;
                    }
                    else
                    {
                        StarsGame.voIndex = 5;
                    }
                    BraviRix.instance.PlayVO("stars_0" + StarsGame.voIndex, 
                        BraviRixVO.Game_Stars, 1, 0.75f, false);

                    // Idle prompts stop here. voUseFinger makes the next voice completion that
                    // StarsGame does not match by id play stars_07.
                    StarsGame.voDelay = -1;
                    StarsGame.voUseFinger = true;

                    ShowOutline(true);

                    return;
                }
                else
                {
                    // After the first committed segment, the repeating dot-to-dot finger guide is
                    // switched off.
                    StarsGame.dotGuideDelay = -1;
                }
            }
        }

        foreach (Transform child in dotsTransform)
        {
            if (child.name.Contains("Dot"))
            {
                if (makeNextOne)
                {
                    nextDot = child.GetComponent<ConnectDot>();
                    makeNextOne = false;

                    break;
                }

                if (nextDot ==
                    child.GetComponent<ConnectDot>())
                {
                    makeNextOne = true;
                }
            }
        }

        // makeNextOne still being true means nextDot was the last dot. Having no nextDot yet, as
        // on the first call, also starts from firstDot.
        if (makeNextOne || !nextDot)
        {
            nextDot = firstDot;
        }

        // On the very first call prevDot is empty, so a release before any connection falls back
        // to firstDot.
        if(!prevDot)
        {
            prevDot = firstDot;
        }

        nextDot.ShowGuideStar(true);
    }

    void ShowOutline(bool show)
    {
        //Particle system
        var particleSystem =
            transform.Find("Particles").
                GetComponent<ParticleSystem>();

        // main and externalForces are module handles that write straight through to the particle
        // system.
        var main = particleSystem.main;

        ParticleSystem.ExternalForcesModule
            externalForces = particleSystem.externalForces;

         GetComponent<Renderer>().enabled = show;
        bloomObject.GetComponent<Renderer>().enabled = show;

        // Hiding the outline plays the particles without external forces. Showing it stops
        // emission and lets external forces act on the particles still alive.
        if (!show)
        {
            particleSystem.Play();

            main.simulationSpeed = 1f;
            externalForces.enabled = false;
        }
        else
        {
            particleSystem.Stop();

            main.simulationSpeed = 1f;
            externalForces.enabled = true;
        }

        if (show)
        {

            float fadeDuration = 2;
            // Fades the outline and bloom in from clear over 2 seconds.
            spriteMaterial.color = new Color(1, 1, 1, 0);
            DOTween.To(() => spriteMaterial.color,
                x => spriteMaterial.color = x, outlineColor, fadeDuration);

            Material bloomMaterial =
                bloomObject.GetComponent<Renderer>().material;
            bloomMaterial.color = new Color(1, 1, 1, 0);
            DOTween.To(() => bloomMaterial.color,
                x => bloomMaterial.color = x, bloomColor, fadeDuration);

            // The dots move in front at z -1, and then the dot phase is torn down.
            dotsTransform.SetZLocal(-1);

            HideConnections();
        }
    }

    /// <summary>
    /// Ends the dot phase and hides the committed lines. It turns off the guide stars in a 0.25 s
    /// cascade, then hands input to painting: it sets the paint flags, disables the BoxCollider2D
    /// and shows the aurora object.
    /// </summary>
    void HideConnections()
    {
        foreach (Transform child in linesTransform)
        {
            if (child.name.Contains("Line"))
            {
                child.GetComponent<ConnectLine>().Hide();
            }
        }

        float delay = 0;

        foreach (Transform child in dotsTransform)
        {
            if (child.name.Contains("Dot"))
            {
                child.GetComponent<ConnectDot>().ShowGuideStar(false,
                    delay, true);

                delay += 0.25f;
            }
        }

        StarsGame.paintMode = true;

        AuroraPaint.canPaint = true;

        GetComponent<BoxCollider2D>().enabled = false;
        auroraObject.SetActive(true);
    }

    void SetOutlineMaterial()
    {
        var spriteFromTexture =
            GetComponent<tk2dSpriteFromTexture>();

        spriteFromTexture.GetComponent<Renderer>().material =
            outlineMaterial;

        // spriteMaterial is read back from the renderer after the assignment. This is the material
        // whose colour ShowOutline fades and whose _Image texture SetupTexture sets.
        spriteMaterial = spriteFromTexture.GetComponent<Renderer>().material;

        spriteMaterial.color = outlineColor;
        bloomObject.GetComponent<Renderer>().material.color =
            bloomColor;
    }

    /// <summary>
    /// Begins a drag from a point. Start, end and tween positions all coincide, so the line has
    /// zero length until Update moves its end.
    /// </summary>
    public void StartLine(Vector3 startPos)
    {
        connectLine.transform.SetXY(startPos);
        connectLine.transform.SetZLocal(lineLayer);
        connectLine.gameObject.SetActive(true);
        connectLine.tweenPos =
            connectLine.endPos =
            connectLine.startPos =
            startPos;

        touchDown = true;
    }

    /// <summary>
    /// Commits the current segment. The live line is aimed at the dot, cloned into Lines as a fixed
    /// copy, and linked to that copy through prevLine; the live line stays for the next segment.
    /// </summary>
    public void ConnectLine(ConnectDot dot)
    {
        connectLine.tweenPos = dot.transform.position;

        ConnectLine newLine = Instantiate(connectLine);
        newLine.transform.SetParent(linesTransform);
        connectLine.prevLine = newLine;
        // Each segment adds 0.5 divided by the dots object's child count, and that count includes
        // children not named Dot. With 10 children, a segment adds 0.05. AddProgress clamps the
        // total to 1.
        float progressNudge = 0.5f / dotsTransform.childCount;
        StarsGame.AddProgress(progressNudge, dot.transform.position);
    }

    void OnDestroy()
    {
        // Frees the bloom target and the shared aurora texture. It then has Unity unload assets
        // that are no longer referenced and run a garbage collection, so the outgoing round's
        // textures can be reclaimed.
        bloomTexture.Release();
        Destroy(bloomTexture);
        Destroy(AuroraPaint.auroraTexture);

        print("DESTROY".Colorize());
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }
}
