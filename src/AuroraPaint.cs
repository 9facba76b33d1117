/*
 * Lets the player paint the aurora by stamping copies of a brush sprite that a dedicated camera
 * renders into a render texture, and that texture is the alpha mask for the aurora sprite and
 * material. A touch sets the stroke start in canvas-scaled units, then each frame Update spreads
 * up to ten brush samples along the segment since the last frame and hides them again on the next
 * frame. On release, CheckPercentComplete reads back a centred region of the texture, counts
 * sampled opaque pixels and divides that ratio by a base ratio recorded earlier. Static fields
 * carry the source size and base ratio between calls, so a base check with a source texture must
 * run before any plain check.
 */
using DG.Tweening;
using TouchScript.Gestures;
using UnityEngine;
using System.Collections.Generic;

public class AuroraPaint : MonoBehaviour 
{
    public Material paintMaterial;
    public Material auroraMaterial;
    public RenderTexture paintTexture;
    bool touchDown;
    /// <summary>
    /// Upper bound on brush copies per frame and the size of brushSampleList.
    /// </summary>
    const int maxSamples = 10;
    /// <summary>
    /// Canvas-unit distance covered by each sample beyond the first two.
    /// </summary>
    const int sampleSpacing = 10;
    int sampleCount;
    Vector3 brushSize;
    Vector3 canvasSize;
    /// <summary>
    /// Factor from a world offset relative to the canvas centre to canvas units, set by
    /// SetCanvasScale.
    /// </summary>
    Vector2 canvasScale;
    float strokeDistance;
    public GameObject paintBrush;
    List<GameObject> brushSampleList;
    GameObject brushSamples;
    GameObject tutorialBrush;
    public GameObject paintCanvas;
    public Camera paintCamera;
    /// <summary>
    /// Set in Awake, and every static method below reads its fields through it.
    /// </summary>
    public static AuroraPaint instance { get; private set; }
    public static bool canPaint;
    /// <summary>
    /// Kept so Reset can kill the completion scale tween.
    /// </summary>
    static Tweener fillTween;
    Vector2 prevWorldSize;

    public ToJ.Mask auroraMask { get; private set; }

    void Awake ()
    {
        AuroraPaint.instance = this;
        GetComponent<tk2dUIItem>().OnDownUIItem += HandleOnDown;
        // The mask is the brush's first child, which CreateBrushSamples detaches while cloning and
        // then puts back.
        auroraMask = paintBrush.transform.GetChild(0).GetComponent<ToJ.Mask>();
    }

    void Start ()
    {
        canvasSize = paintCanvas.transform.localScale;
        paintCanvas.GetComponent<Renderer>().enabled = false;

        // A texture assigned in the inspector is kept, and one is created only if none was set.
        if (!paintTexture)
            SetupRenderTexture();

        paintCamera.targetTexture = paintTexture;

        // The same texture is shown on the canvas and used as the alpha mask of the aurora sprite
        // and material, so painted areas reveal the aurora.
        paintCanvas.GetComponent<Renderer>().material.SetTexture("_MainTex",paintTexture);
        StarsGame.currConstellation.auroraObject.GetComponent<SpriteRenderer>().material.SetTexture("_AlphaMask",paintTexture);
        auroraMaterial.SetTexture("_AlphaMask",paintTexture);

        // Unscaled brush size, multiplied by canvasScale whenever samples are rebuilt or Reset
        // runs.
        brushSize = paintBrush.transform.localScale;
        paintBrush.GetComponent<Renderer>().enabled = false;
        EraseCanvas();
        canPaint = true;
    }

    Vector3 paintStartPos;
    Vector3 paintEndPos;

    void Update ()
    {
        Vector2 worldSize = ZB_Utilities.WorldSize();

        // prevWorldSize starts at zero, so the first frame with a nonzero world size computes
        // canvasScale and creates the samples before anything below uses them.
        if (worldSize != prevWorldSize)
        {
            SetCanvasScale();
        }

        // Samples drawn last frame are hidden first, so each frame shows only the newest segment.
        if (sampleCount > 0)
        {
            for (int i=0; i < sampleCount; i++)
            {
                brushSampleList[i].GetComponent<Renderer>().enabled = false;
            }

            sampleCount = 0;
        }

        if (touchDown)
        {
            paintEndPos = Camera.main.ScreenToWorldPoint(Input.mousePosition) - paintCanvas.transform.position;
            paintEndPos = Vector3.Scale(paintEndPos, canvasScale);
            strokeDistance = Vector3.Distance(paintStartPos, paintEndPos);
            // The cast happens before the division, so a distance of 35 gives 2 + 3 = 5 samples,
            // and any distance of 80 or more reaches the cap of 10.
            sampleCount = 2 + (int)strokeDistance / sampleSpacing;
            if (sampleCount > maxSamples)
                sampleCount = maxSamples;
               
            for (int i=0; i < sampleCount; i++)
            {
                if (i == 0)
                    brushSampleList[i].transform.position = paintStartPos;
                else
                    brushSampleList[i].transform.position = Vector3.Lerp(paintStartPos,paintEndPos,i/(float)(sampleCount-1));

                brushSampleList[i].GetComponent<Renderer>().enabled = true;
            }

            // The next frame starts from this end point, so consecutive segments join without
            // gaps.
            paintStartPos = paintEndPos;
            StarsGame.fillGuideDelay = -1;
        }
        
        // The fill check runs only when a stroke that began while painting was allowed is
        // released, and passing no texture makes it read the live paint texture.
        if (Input.GetMouseButtonUp(0) && touchDown && canPaint)
        {
            Vector2 worldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            paintBrush.GetComponent<Renderer>().enabled = false;
            touchDown = false;

            CheckPercentComplete(false, worldPos);
        }
    }

    /// <summary>
    /// Releases any existing texture and creates a fixed 1024 by 1024 ARGB32 texture with no depth
    /// buffer and no mipmaps.
    /// </summary>
    void SetupRenderTexture(float resolution = 1)
    {
        Vector2 worldSize = ZB_Utilities.WorldSize();
        Vector2 camSize = new Vector2(Camera.main.pixelWidth,Camera.main.pixelHeight);
        float worldToPixel = camSize.x/worldSize.x;
        print("camera: " + camSize);
        resolution *= worldToPixel;

        canvasSize = paintCanvas.transform.localScale;

        if (paintTexture)
            paintTexture.Release();

        paintTexture = new RenderTexture(1024,1024,0,RenderTextureFormat.ARGB32);
        paintTexture.autoGenerateMips = false;
        paintTexture.useMipMap = false;
        paintTexture.isPowerOfTwo = false;
        paintTexture.Create();
    }

    void SetCanvasScale ()
    {
        Vector2 worldSize = ZB_Utilities.WorldSize();
        float paintRatio = (float)paintTexture.width/paintTexture.height;
        // Maps the canvas scale to 128 units per axis, with x widened by the texture aspect ratio;
        // a square texture and a canvas x scale of 512 give 0.25.
        canvasScale = new Vector2(128/canvasSize.x*paintRatio, 128/canvasSize.z);
        CreateBrushSamples();

        // Stored so samples are rebuilt only when the world size changes.
        prevWorldSize = worldSize;
    }

    public void CreateBrushSamples ()
    {
        ToJ.Mask auroraMask = null;
        paintBrush.transform.localScale = Vector3.Scale(brushSize,canvasScale);
        if (paintBrush.transform.childCount > 0)
        {
            // Detaching the mask keeps it out of the clones made below.
            auroraMask = paintBrush.transform.GetChild(0).GetComponent<ToJ.Mask>();
            if (auroraMask)
                auroraMask.transform.SetParent(null);
        }

        // Destroying the container also destroys every old sample under it.
        if (brushSamples)
            Destroy(brushSamples);

        brushSamples = new GameObject();
        brushSamples.name = "BrushSamples";

        brushSampleList = new List<GameObject>();
        for (int i=0; i < maxSamples; i++)
        {
            GameObject brushSample = Instantiate(paintBrush);
            brushSample.transform.parent = brushSamples.transform;
            brushSampleList.Add(brushSample);
        }

        // The tutorial brush is created once and survives later rebuilds, moved to the Default
        // layer.
        if (!tutorialBrush)
        {
            tutorialBrush = Instantiate(paintBrush);
            tutorialBrush.name = "TutorialBrush";
            tutorialBrush.layer = LayerMask.NameToLayer("Default");
        }

        if (auroraMask)
            auroraMask.transform.SetParent(paintBrush.transform);

        foreach (GameObject brushSample in brushSampleList)
        {
            brushSample.transform.localScale = paintBrush.transform.localScale;
        }
    }

    /// <summary>
    /// Applies the colour to the brush, every sample and the tutorial brush, so it needs
    /// brushSampleList to exist and therefore must run after the first SetCanvasScale.
    /// </summary>
    public void SetColor(Color theColor)
    {
        paintBrush.GetComponent<SpriteRenderer>().color = theColor;
        foreach (GameObject brushSample in brushSampleList)
        {
            brushSample.GetComponent<SpriteRenderer>().color = theColor;
        }

        if (tutorialBrush)
            tutorialBrush.GetComponent<SpriteRenderer>().color = theColor;

        print("COLOR".Colorize(theColor));
    }

    /// <summary>
    /// Like SetColor, this needs brushSampleList to exist before it is called.
    /// </summary>
    public void SetMaterial(Material theMateral)
    {
        paintBrush.GetComponent<Renderer>().material = theMateral;
        foreach (GameObject brushSample in brushSampleList)
        {
            brushSample.GetComponent<Renderer>().material = theMateral;
        }

        if (tutorialBrush)
            tutorialBrush.GetComponent<Renderer>().material = theMateral;

        print("Set MATERIAL: " + theMateral);
    }

    #region paint
    public void EraseCanvas()
    {
        RenderTexture rt = RenderTexture.active;
        RenderTexture.active = paintTexture;
        // Clears colour and depth to transparent white, then the previously active target is
        // restored.
        GL.Clear(true, true, new Color(1,1,1,0));
        RenderTexture.active = rt;
    }
    #endregion

    void HandleOnDown(tk2dUIItem theItem)
    {
        // Touches are ignored outside paint mode or after the aurora is complete.
        if (!StarsGame.paintMode || !canPaint)
            return;

        Vector2 screenPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        paintStartPos = paintEndPos = (Vector3)screenPos - paintCanvas.transform.position;
        // Uses the same transform as Update, so the first segment of a stroke has length zero.
        paintStartPos = paintEndPos = Vector3.Scale(paintStartPos, canvasScale);
        touchDown = true;
    }

    static int sourceWidth;
    static int sourceHeight;

    /// <summary>
    /// Needs sourceWidth and sourceHeight from an earlier CheckPercentComplete call that passed a
    /// source texture.
    /// </summary>
    public static Texture2D ReadAuroraTexture()
    {
        print("source dimensions: " + sourceWidth + " x " + sourceHeight);
        print("paint dimensions: " + instance.paintTexture.width + " x " + instance.paintTexture.height);

        // Scales the source size from a 2048 by 1536 reference to the paint texture, so a 1024 by
        // 768 source on a 1024 texture reads 512 by 512.
        int width = (int)(sourceWidth/((float)2048/instance.paintTexture.width));
        int height = (int)(sourceHeight/((float)1536/instance.paintTexture.height));
        print("READ: " + width + " x " + height);

        if (auroraTexture)
            DestroyImmediate(auroraTexture);

        auroraTexture = new Texture2D (width, height, TextureFormat.ARGB32, false);
        // Centres the read rectangle in the paint texture, so a 512 read on 1024 starts at 256.
        int readLeft = (instance.paintTexture.width - width)/2;
        int readBottom = (instance.paintTexture.height - height)/2;

        RenderTexture active = RenderTexture.active;
        RenderTexture.active = instance.paintTexture;
        auroraTexture.ReadPixels(new Rect(readLeft, readBottom, width, height),0,0);
        auroraTexture.Apply ();
            
        RenderTexture.active = active;

        return auroraTexture;
    }
        
    static float sourceRatio;
    static float percentFilled;

    public static void CheckPercentComplete(bool checkBase, Vector3 fromPosition, Texture2D sourceTexture = null)
    {
        int xOffset = 10;
        int yOffset = 10;
        int pixelCount = 0;
        int totalCount = 0;

        if (sourceTexture)
        {
            sourceWidth = sourceTexture.width;
            sourceHeight = sourceTexture.height;
        }
        else
            sourceTexture = ReadAuroraTexture();

        // Samples a grid with a step of one fiftieth of each dimension, starting half a step in,
        // so a width of 500 uses step 10 and columns 5 to 485, which is 49 columns.
        xOffset = sourceTexture.width/50;
        yOffset = sourceTexture.height/50;

        for(int i = xOffset/2; i < sourceTexture.width-xOffset/2; i += xOffset)
        {
            for(int j = yOffset/2; j < sourceTexture.height-yOffset/2; j += yOffset)
            {
                Color pixelColor = sourceTexture.GetPixel(i, j);
                if(pixelColor.a > 0)
                {
                    pixelCount++;
                }

                totalCount++;
            }
        }
        print("total count: " + totalCount);
        print("pixel count: " + pixelCount);

        // The base call records what fraction of the source is opaque, and later calls compare
        // against it.
        if (checkBase)
        {
            sourceRatio = (float)pixelCount/totalCount;
        }
        else
        {
            float prevFill = percentFilled;
            float fillRatio = (float)pixelCount/totalCount;
            // With a base ratio of 0.4 and a current ratio of 0.34, this gives 0.85, which passes
            // the 0.8 threshold.
            percentFilled = fillRatio/sourceRatio;

            print("SOURCE: " + sourceRatio);
            print("RATIO: " + fillRatio);
            print("FILLED %: " + percentFilled);

            if (percentFilled >= 0.8f)
            {
                // Snaps to full, centres the brush, scales it to 20 over 2 seconds, detaches the
                // mask and ends painting.
                percentFilled = 1;
                StarsGame.paintMode = false;

                instance.paintBrush.transform.SetXY(0,0);
                fillTween = instance.paintBrush.transform.DOScale(Vector3.one * 20,2);
                instance.paintBrush.GetComponent<Renderer>().enabled = true;
                instance.auroraMask.transform.SetParent(null);
                canPaint = false;
                instance.touchDown = false;

                BraviRix.instance.PlayVO("stars_09",BraviRixVO.Game_Stars,1,0.75f);
                StarsGame.voDelay = -1;
                StarsGame.voRoundOver = true;
                StarsGame.voUseFinger = false;
            }

            // Progress moves only when the fill rose, mapped into the 0.5 to 1 range, so a full
            // fill reports 1.
            if (!checkBase && percentFilled > prevFill)
                StarsGame.SetProgress(0.5f + 0.5f*percentFilled, fromPosition);
        }
    }

    public static void SetupAuroraMask (Texture2D texture)
    {
        // Reattaches the mask under the brush and sizes it to the texture's pixel dimensions.
        instance.auroraMask.transform.SetParent(instance.paintBrush.transform);
        instance.auroraMask.gameObject.GetComponent<Renderer>().sharedMaterial.SetTexture("_AlphaTex",texture);
        instance.auroraMask.gameObject.transform.localScale = new Vector3(texture.width,texture.height,1);
    }

    /// <summary>
    /// Kills the completion tween, hides the brush and restores its scale, removes the samples and
    /// zeroes the fill.
    /// </summary>
    public static void Reset ()
    {
        if (fillTween != null)
            fillTween.Kill();

        instance.paintBrush.GetComponent<Renderer>().enabled = false;
        instance.paintBrush.transform.localScale = Vector3.Scale(instance.brushSize, instance.canvasScale);
        Destroy(instance.brushSamples);
        percentFilled = 0;
    }

    /// <summary>
    /// The most recent readback, destroyed and replaced on every read.
    /// </summary>
    public static Texture2D auroraTexture;
}
