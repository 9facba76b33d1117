/*
 * Holds the stars game's shared state in static members that each Constellation reads and changes:
 * input lock, paint mode, voice prompt timers and round progress. Constellations are picked at
 * random without repeats until every allowed one has been used. When a round's progress reaches 1,
 * a new constellation and the tree backdrop slide in. Voice-complete events are routed into the
 * next prompt or the round end. Static fields outlive a scene, so Awake resets them all before
 * anything reads them.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class StarsGame : MonoBehaviour
{
    public Constellation constellationPrefab;

    public GameObject treesHolder;

    /// <summary>
    /// currConstellation is the one that receives dot layouts and voice unloads. prevConstellation
    /// only lives until the slide-out finishes.
    /// </summary>
    public static Constellation currConstellation
    {
        get;
        private set;
    }

    static Constellation prevConstellation;

    public static StarsGame instance
    {
        get;
        private set;
    }

    public static bool paintMode;

    public static bool inputLocked;

    public GameObject[] dotsLayout;

    static List<ConstellationID> constellationList;

    public static float voDelay;

    public static int voIndex;
    public static bool voUseFinger;
    public static bool voRoundOver;

    public static float dotGuideDelay;
    public static float fillGuideDelay;

    void Awake()
    {
        instance = this;

        paintMode = false;
        inputLocked = false;

        voDelay = 0;
        voIndex = 0;
        voUseFinger = false;
        voRoundOver = false;
        dotGuideDelay = -1;
        fillGuideDelay = -1;

        // Input ends up locked. It is unlocked when the stars_03 voice line finishes, and
        // UIManager_Stars plays that line at content start.
        inputLocked = true;

        currConstellation = FindObjectOfType<Constellation>();

        InitConstellationList();

        // Every scene object's Awake runs before any Start, so the scene's Constellation has its
        // id before its Start loads the image.
        currConstellation.constellationId =
            NewRandomConstellationID();

        SetupTrees();
    }

    void Update()
    {
        // Both guides repeat. A positive delay counts down, shows the guide at zero and restarts
        // at 5 seconds, while -1 keeps the timer idle. Set to 2 at content start, each gives a
        // first guide after 2 s and then one every 5 s. The dots guide runs only outside paint
        // mode and the fill guide only inside it.
        if (!paintMode && dotGuideDelay > 0)
        {
            dotGuideDelay -= Time.deltaTime;
            if(dotGuideDelay <= 0)
            {
                dotGuideDelay = 5;
                currConstellation.ShowDotsGuide();
            }
        }

        if(paintMode && fillGuideDelay > 0)
        {
            fillGuideDelay -= Time.deltaTime;
            if (fillGuideDelay <= 0)
            {
                fillGuideDelay = 5;
                currConstellation.ShowFillGuide();
            }
        }
    }

    public static void InitConstellationList()
    {
        constellationList =
            new List<ConstellationID>();

        var constellationCount = System.Enum.GetValues(
            typeof(ConstellationID)).Length;

        for (int i = 0; i < constellationCount; i++)
        {
            // Assumes ConstellationID values run 0..n-1 and that each name also exists in
            // DaldedorID, or Enum.Parse throws.
            string name = ((ConstellationID)i).ToString();
            DaldedorID daldedorId = (DaldedorID)System.Enum.Parse(
                typeof(DaldedorID), name);
            DaldedorData data =
                DaldedorData.DataForDaldedor(daldedorId);

            if (data.AllowedOnThisPlatform())
                constellationList.Add((ConstellationID)i);
        }
    }

    /// <summary>
    /// Random.Range with int bounds excludes the upper bound, so every index can be picked. The
    /// chosen id is removed and the list is refilled once empty, so all allowed ids come up once
    /// before any repeat. The last id of one pass can still come first in the next.
    /// </summary>
    public static ConstellationID NewRandomConstellationID()
    {
        ConstellationID constellationId =
            constellationList[
                Random.Range(0, constellationList.Count)];

        constellationList.Remove(constellationId);

        if (constellationList.Count <= 0)
        {
            InitConstellationList();
        }

        return constellationId;
    }

    void OnEnable()
    {
        EventController.Instance.OnRoundProgressAnimationComplete
            += FillAnimationDone;
        EventController.Instance.OnContentResume
            += CrackAnimationDone;

        BraviRix.instance.OnVOComplete += HandleVOComplete;
    }

    void OnDisable()
    {
        EventController.Instance.OnRoundProgressAnimationComplete
            -= FillAnimationDone;
        EventController.Instance.OnContentResume
            -= CrackAnimationDone;

        BraviRix.instance.OnVOComplete -= HandleVOComplete;

        // Disabling also unloads the current constellation's name clips, matching the load in
        // SetupTexture.
        BraviRix.instance.UnloadVOClips(currConstellation.
            voDaldedorName,
            BraviRixVO.Registry);
        print("UNLOADING: " + currConstellation.
            voDaldedorName);
    }

    void Start()
    {
        ResetProgress();
    }

    void SetupTrees()
    {
        // Children are copied into a list first because the new copies join the same holder and
        // would otherwise be visited by this loop.
        List<GameObject> trees = new List<GameObject>();

        foreach(Transform t in treesHolder.transform)
        {
            trees.Add(t.gameObject);
        }

        GameObject instObj;
        bool oneOnly = true;

        // Every tree gets a copy one constellation width (2852) to the right, and the first tree
        // gets a second copy two widths out. NextConstellation slides the holder left by 2852 and
        // then snaps it back to 0, so the copies stand where the originals were and the scroll
        // looks continuous.
        foreach (GameObject t in trees)
        {
            instObj = Instantiate(t);
            instObj.transform.SetParent(
                treesHolder.transform);
            instObj.transform.position = t.transform.position +
                new Vector3(2852, 0);

            instObj.transform.SetZLocal(0);

            if (oneOnly)
            {
                instObj = Instantiate(t);
                instObj.transform.SetParent(
                    treesHolder.transform);
                instObj.transform.position =
                    t.transform.position +
                    new Vector3(
                    2852 * 2, 0, 0);

                instObj.transform.SetZLocal(0);

                oneOnly = false;
            }
        }
    }

    public static GameObject LoadDotsLayout(string dotsName)
    {
        GameObject dotsInst = null;

        // The layout prefab is matched by the name Dots_ plus the image name, and null is returned
        // when none matches. The copy is parented to currConstellation, renamed Dots and centred.
        // NextConstellation sets currConstellation before the new constellation's Start calls
        // this.
        foreach (var g in instance.dotsLayout)
        {
            if (g && g.name == "Dots_" + dotsName)
            {
                dotsInst = Instantiate(g);
                dotsInst.transform.SetParent(currConstellation.transform);
                dotsInst.transform.SetZLocal(1);
                dotsInst.name = "Dots";
                dotsInst.transform.SetXYLocal(0, 0);

                break;
            }
        }

        return dotsInst;
    }

    public static void NextConstellation()
    {
        print("NEXT CONSTELLATION".Colorize());

        AuroraPaint.Reset();

        float duration = 1;

        // The new constellation starts one width (2852) to the right, and both constellations
        // slide left over 1 s together with the trees. The new one borrows the old bloom camera
        // before its Start runs, so SetupRenderTexture targets that camera. Its dots appear after
        // 1 s instead of 1.5.
        prevConstellation = currConstellation;

        currConstellation = Instantiate(instance.constellationPrefab);

        currConstellation.dotsDelay = duration;

        currConstellation.constellationId =
            NewRandomConstellationID();

        currConstellation.transform.SetXY(
            2852, 0);
        currConstellation.transform.DOMoveX(0, duration).
            SetEase(Ease.InOutSine);

        currConstellation.bloomCamera =
            prevConstellation.bloomCamera;

        prevConstellation.transform.DOMoveX(
            (2852 * -1), duration).SetEase(Ease.InOutSine);

        instance.treesHolder.transform.DOMoveX(
            -2852,
            duration).SetEase(Ease.InOutSine)
            .OnComplete(NextConstellation_Complete);

        // Progress restarts right away, while the old round is still sliding out.
        ResetProgress();
    }

    static void NextConstellation_Complete()
    {
        // Runs when the tree scroll ends. The old constellation is destroyed, the paint canvas is
        // cleared and refilled with brush samples, and the trees snap back to the origin.
        Destroy(prevConstellation.gameObject);
        AuroraPaint.instance.EraseCanvas();
        AuroraPaint.instance.CreateBrushSamples();

        instance.treesHolder.transform.SetXY(0, 0);
    }

    public static float progress
    {
        get;
        private set;
    }

    public static void ResetProgress()
    {
        progress = 0;
        EventController.Instance.ResetRoundProgress();
    }

    public static void SetProgress(float newProgress,
        Vector3 fromPosition)
    {
        // Both setters clamp to the range 0 to 1 and pass the value with a world position to
        // EventController.
        progress = Mathf.Clamp01(newProgress);
        EventController.Instance.RoundProgress(progress,
            fromPosition);
    }

    public static void AddProgress(float amount,
        Vector3 fromPosition)
    {
        progress = Mathf.Clamp01(progress + amount);
        EventController.Instance.RoundProgress(progress,
            fromPosition);
    }

    public static void FillAnimationDone(float percent)
    {
    }

    public static void CrackAnimationDone()
    {
        // Clamping makes a full round exactly 1, so this equality holds once progress is filled.
        // At any lower value, content resumes with no change.
        if (progress == 1)
        {
            BraviRix.instance.UnloadVOClips(currConstellation.
                voDaldedorName,
                BraviRixVO.Registry);
            print("UNLOADING: " + currConstellation.
                voDaldedorName);

            NextConstellation();
        }
    }

    void HandleVOComplete(string id)
    {
        // Chains voice lines by the id that just finished. In a typical close, stars_05 or
        // stars_06 finishes and the constellation's name plays. The name's id then falls to
        // default, where voUseFinger triggers stars_07 and keeps idle prompts off. When stars_07
        // finishes, voDelay returns to 0 and the idle timer runs again.
        switch (id)
        {
            case "stars_07":
                voDelay = 0;
                break;
            case "stars_02": break;
            case "stars_03":
                inputLocked = false;
                break;
            case "stars_05":
            case "stars_06":
            case "stars_09":
                BraviRix.instance.PlayVO(currConstellation.
                    voDaldedorName, BraviRixVO.Registry, 1, 0);
                break;
            default:
                if (voUseFinger || voRoundOver)
                {
                    if (voUseFinger)
                    {
                        BraviRix.instance.PlayVO(
                            "stars_07",
                            BraviRixVO.Game_Stars,
                            1, 0);
                        voUseFinger = false;
                        voDelay = -1;
                    }

                    if (voRoundOver)
                    {
                        // A pending round end completes the round only at full progress, and the
                        // flag is cleared either way.
                        if (progress == 1)
                        {
                            EventController.Instance.RoundComplete();
                        }

                        voRoundOver = false;
                    }
                }
                break;
        }
    }
}
