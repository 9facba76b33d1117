/*
 * Runs the feeding rounds: three stools rise with a randomly chosen creature rig on each, every
 * creature gets a feeder mouth listing the berries it needs, and five boats carry berries past
 * them. SetupContent followed by StartGame builds the first round, and InitializeGame rebuilds
 * later ones; the stools, boats and daldedorMouths lists are shared with Boats and the guide
 * finger. Correct berries report progress through BerryEaten. When the round progress animation
 * reports 1 after all three creatures are full, RoundWon locks the berries, lowers the stools,
 * clears the round and starts the next, raising the feeding level every third round.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class FeedGameController : MonoBehaviour 
{
    public tk2dCamera tkCam;
    public GameObject boatBase;
    public GameObject berryTemplate;
    public GameObject mouthTemplate;
    public GameObject[] stoolsTemplate;

    /// <summary>
    /// Counts creatures reported full through DaldedorFull; a round can only be won when this
    /// reaches 3.
    /// </summary>
    private int daldedorFeedCount;
    private int currentEatenCount;
    private int wrongAttempCount;
    /// <summary>
    /// Rounds won at the current level; it wraps to 0 after the third.
    /// </summary>
    private int subLevelCount;
    private int maxBoatCount = 5;

    public bool isGameRunning = true;

    public List<DaldedorFeederMouth> daldedorMouths = new List<DaldedorFeederMouth>();
    public List<GameObject> stools = new List<GameObject>();
    public List<GameObject> daldedor = new List<GameObject>();
    public List<GameObject> boats = new List<GameObject>();
    public GuideFingerFeeding guideFinger;

    /// <summary>
    /// Pool of unused IDs, refilled by InitIDList every time CreateDaldedor runs.
    /// </summary>
    private static List<AvailableDaldedorID> idList;


    /// <summary>
    /// One shadow color per stool slot, indexed 0 to 2 in CreateDaldedor.
    /// </summary>
    Color[] shadowColors = new Color[]
    {
        new Color(53f/255, 13f/255, 142f/255),
        new Color(142f/255, 13f/255, 13f/255),
        new Color(107f/255, 13f/255, 142f/255)
    };

    enum AvailableDaldedorID
    {
        AlolanVulpix,
        Bounsweet,
        Charmander,
        Chespin,
        Chimchar,
        Cleffa,
        Cyndaquil,
        Eevee,
        Fennekin,
        Froakie,
        Mudkip,
        Munchlax,
        Pikachu,
        Salandit,
        Tepig,
        Togepi,
        Torchic,
        Totodile,
        Treecko,
        Wooper
    }

    /// <summary>
    /// Horizontal gap between stools; CreateStool places them at x -700, 0 and 700.
    /// </summary>
    float stoolSpaceHorz = 700;
    /// <summary>
    /// Number of berries each mouth needs per round, from 1 up to 3.
    /// </summary>
    int currentFeedingLevel = 1;

    void Start()
    {
        EventController.Instance.OnRoundProgressAnimationComplete += RoundProgressComplete;
    }
    void OnDestroy()
    {
        EventController.Instance.OnRoundProgressAnimationComplete -= RoundProgressComplete;
    }

    public void SetupContent()
    {
        // Stools are created once and reused every round, while the creatures and mouths are
        // rebuilt.
        if (stools.Count < 3)
        {
            for (int i = 0; i < 3; i++)
            {
                CreateStool(i);
            }
        }
        CreateDaldedor();
        CreateDaldedorMouths();

        // Runs after the creatures and mouths exist, because the rise height is measured from each
        // mouth.
        StartCoroutine(MoveStoolsUp());
    }

    public void StartGame()
    {
        BraviRix.instance.PlayVOChain(new string[] { "feeding_03" }, BraviRixVO.Game_Feeding, 1, 0);
       

        CreateThoughtBubbles();

        // Boats persist between rounds, so they are spawned only the first time.
        if (boats.Count < 1)
        {
            StartCoroutine(CreateBoats());
            BraviRix.instance.PlaySoundLooping("ambience_water_loop", BraviRixSFX.Game_Feeding, 1, 0.5f, 1);
        }

        DissableBoatBerries(false);

        // InitializeGame does not start the guide finger again, so it shows only in the first
        // round.
        StartCoroutine(DisplayGuideFinger());
    }

    IEnumerator DisplayGuideFinger()
    {
        // Waits for the second boat, about 3 s after CreateBoats starts, then points from the
        // first boat to the first mouth.
        while (boats.Count < 2)
            yield return null;

        guideFinger.gameObject.SetActive(true);
        StartCoroutine(guideFinger.MoveFingerToPos(boats[0].transform, daldedorMouths[0].transform, Vector3.zero, new Vector3(400, 200, 0)));
    }

    /// <summary>
    /// Does the same setup as SetupContent plus StartGame, but waits for the stools to finish
    /// rising before the bubbles and boats, and plays no voice line and no guide finger.
    /// </summary>
    public IEnumerator InitializeGame()
    {
        if(stools.Count < 3)
        {
            for (int i = 0; i < 3; i++)
            {
                CreateStool(i);
            }
        }
        CreateDaldedor();
        CreateDaldedorMouths();

        yield return StartCoroutine(MoveStoolsUp());

        CreateThoughtBubbles();

        if (boats.Count < 1)
        {
            StartCoroutine(CreateBoats());
            BraviRix.instance.PlaySoundLooping("ambience_water_loop", BraviRixSFX.Game_Feeding, 1, 0.5f, 1);
        }

        DissableBoatBerries(false);

        Resources.UnloadUnusedAssets();
    }

    void CreateDaldedorMouths()
    {
        BerryType.Instance.ResetBerryList();
        for (int i = 0; i < 3; i++)
        {
            GameObject mouthObject = Instantiate(mouthTemplate);
            Transform[] allTransformsOnDaldedor = daldedor[i].transform.GetComponentsInChildren<Transform>();
            foreach (Transform child in allTransformsOnDaldedor)
            {
                // GetComponentsInChildren includes the root itself; the first name match wins, and
                // if none match, the mouth stays unparented where it was instantiated.
                if (child.name.Contains("Mouth") || child.name.Contains("Skull") || child.name.Contains("Head") || child.name.Contains("Snout"))
                {
                    mouthObject.transform.position = child.position;
                    mouthObject.transform.SetParent(child);
                    break;
                }
            }

            //generates a random mouth and sets needed berry
            DaldedorFeederMouth mouth = mouthObject.GetComponent<DaldedorFeederMouth>();
            mouth.pokeName = daldedor[i].name;
            // E.g. level 2 gives each mouth two needed berries, each with a sprite that starts at
            // zero scale and has its collider removed.
            for (int j = 0; j < currentFeedingLevel; j++)
            {
                mouth.neededBerry.Add(BerryType.Instance.GenerateRandomBerryType(true, string.Empty));
                GameObject newBerry = Instantiate(berryTemplate);
                newBerry.GetComponent<tk2dSprite>().SetSprite(mouth.neededBerry[j].ToString());
                newBerry.transform.localScale = Vector3.zero;
                Destroy(newBerry.GetComponent<BoxCollider2D>());
                mouth.berrySprites.Add(newBerry.GetComponent<tk2dSprite>());
            }
            daldedorMouths.Add(mouth);
        }
    }

    void CreateThoughtBubbles()
    {
        // Needs at least three entries in daldedorMouths; i is passed as the bubble index.
        for(int i = 0; i < 3; i++)
        {
            DaldedorFeederMouth mouth = daldedorMouths[i].GetComponent<DaldedorFeederMouth>();
            mouth.CreateBubble(i);
            
        }
    }

    void CreateStool(int index)
    {
        GameObject newSpawn = Instantiate(stoolsTemplate[index]);
        // Index 0, 1 and 2 give x -700, 0 and 700, all starting at y -1700.
        newSpawn.transform.position = new Vector3(-stoolSpaceHorz + (index * stoolSpaceHorz), -1700f, 94f);
        stools.Add(newSpawn);
    }

    static void InitIDList()
    {
        idList = new List<AvailableDaldedorID>();
        int length = System.Enum.GetValues(typeof(AvailableDaldedorID)).Length;
        for (int i = 0; i < length; i++)
            idList.Add((AvailableDaldedorID)i);
    }

    void CreateDaldedor()
    {
        // Refilling the pool and removing each pick gives every round three distinct IDs.
        InitIDList();

        for (int i = 0; i < 3; i++)
        {
            
            int randomIndex = Random.Range(0, idList.Count);
            AvailableDaldedorID availableID = idList[randomIndex];
            string availableIDToString = availableID.ToString();
            // Relies on DaldedorID having a member with the same name as every AvailableDaldedorID
            // value; otherwise Enum.Parse throws.
            DaldedorID selectedDataID = (DaldedorID)System.Enum.Parse(typeof(DaldedorID), availableIDToString);
            idList.Remove(availableID);


            // This object's name later becomes the mouth's pokeName in CreateDaldedorMouths.
            GameObject daldedorObj = new GameObject(availableIDToString);

            DaldedorRig myDaldedor = DaldedorLoader.Instance.LoadDaldedorRigIntoParent(DaldedorData.DataForDaldedor(selectedDataID), daldedorObj.transform, LoadableScene.Game_Feeding);
            // Assumes stools already holds three entries; slot i also selects shadowColors[i].
            daldedorObj.transform.SetParent(stools[i].transform);

            daldedorObj.transform.localPosition = new Vector3(0, 294f, -1f);
            myDaldedor.SetShadowColor(shadowColors[i]);
            myDaldedor.Idle(false);
            daldedor.Add(daldedorObj);

        }
    }

    float MouthDistanceFromRoot(int daldedorIndex)
    {
        // Used as the rise offset, so the mouths must already be placed on their creatures.
        return Vector3.Distance(daldedorMouths[daldedorIndex].transform.position, daldedor[daldedorIndex].transform.position);
    }

    IEnumerator MoveStoolsUp()
    {
        BraviRix.instance.PlaySound("feed_up", BraviRixSFX.Game_Feeding, 1, 1);

        // Gives tween an initial value; it also snaps this object to the origin with zero
        // duration.
        Tween tween = transform.DOMove(Vector3.zero, 0);

        // The relative rise is 1375 minus the mouth-to-root distance, so a mouth 300 units from
        // its root moves the stool 1075, and taller creatures rise less.
        tween = stools[0].transform.DOLocalMoveY(1375 - MouthDistanceFromRoot(0), 1.1f).SetRelative().SetEase(Ease.OutQuint);
        yield return new WaitForSeconds(0.005f);
        // Stools start in the order 0, 2, 1 with shorter durations, and only stool 1's tween is
        // awaited.
        tween = stools[2].transform.DOLocalMoveY(1375 - MouthDistanceFromRoot(2), 1f).SetRelative().SetEase(Ease.OutQuint);
        yield return new WaitForSeconds(0.005f);
        tween = stools[1].transform.DOLocalMoveY(1375 - MouthDistanceFromRoot(1), 0.9f).SetRelative().SetEase(Ease.OutQuint);

        yield return tween.WaitForCompletion();
    }

    IEnumerator MoveStoolsDown()
    {

        BraviRix.instance.PlaySound("feed_down", BraviRixSFX.Game_Feeding, 1, 1);
        Tween tween = transform.DOMove(Vector3.zero, 0);


        for (int i = 0; i < stools.Count; i++)
        {
            // Reverses the rise by the same measured distance; the mouth positions are read at
            // once, in the same frame in which RoundWon issues its deferred Destroy calls on them.
            tween = stools[i].transform.DOLocalMoveY(-1375 + MouthDistanceFromRoot(i), 1f).SetRelative().SetEase(Ease.InQuint);
        }

        // All stools take 1 s, so waiting on the last tween covers all of them.
        yield return tween.WaitForCompletion();
    }

    IEnumerator CreateBoats()
    {
        BerryType.Instance.ResetBerryList();

        // Spawns five boats three seconds apart, each at the same X that Boats wraps back to.
        for (int i = 0; i < maxBoatCount; i++)
        {
            GameObject boatObj = Instantiate(boatBase);
            boatObj.name = "boat" + i;
            boatObj.transform.position = new Vector3(-tkCam.nativeResolutionWidth / 2f - 650f, -655, 85);
            Boats newBoat = boatObj.GetComponent<Boats>();
            newBoat.berryBase = berryTemplate;
            newBoat.feedController = this;
            newBoat.GenerateBerry();
            // tkCam is set before MoveBoat starts, because MoveBoat reads it; GenerateBerry does
            // not use it.
            newBoat.tkCam = tkCam;
            StartCoroutine(newBoat.MoveBoat());

            StartCoroutine(newBoat.AnimateBoat());
            boats.Add(newBoat.gameObject);
            yield return new WaitForSeconds(3);
        }
    }

    /// <summary>
    /// if berry is correct, calculate the progress towards finish, notify rest of controller
    /// </summary>
    public void BerryEaten(Vector3 pos)
    {
        currentEatenCount++;
        // A round needs currentFeedingLevel berries per mouth times 3 mouths; e.g. at level 2, 3
        // berries eaten give 3/6 = 0.5.
        float progress = ((float)currentEatenCount / (currentFeedingLevel * 3));
        EventController.Instance.RoundProgress(progress, pos);
    }

    public void WrongBerryEaten()
    {
        wrongAttempCount++;
        // Every fifth wrong berry plays a voice line and restarts the count.
        if (wrongAttempCount > 4)
        {
            wrongAttempCount = 0;

            // Random.Range with int arguments excludes the maximum, so this picks 4 or 5.
            int randomVanityNumber = Random.Range(4, 6);

            BraviRix.instance.PlayVO("feeding_0" + randomVanityNumber, BraviRixVO.Game_Feeding, 1, 0);
        }
    }

    void RoundProgressComplete(float progress)
    {
        // Exact float comparison: only a reported progress of exactly 1 counts.
        if (progress == 1 && daldedorFeedCount == 3)
        {
            StartCoroutine(RoundWon());
        }
    }

    public void DaldedorFull(string daldedorName)
    {
        daldedorFeedCount++;
    }

    public int GetDaldedorFeedCount()
    {
        return daldedorFeedCount;
    }

    IEnumerator RoundWon()
    {
        //disselecting berries
        DissableBoatBerries(true);

        BraviRix.instance.PlayVO("feeding_06", BraviRixVO.Game_Feeding, 1, 0);

        yield return BraviRix.instance.WaitForBraviRixVOComplete();

        //egg crack start
        yield return StartCoroutine(ShowEggCrackScreen());

        // Destroys only the mouth components; their objects stay under the creatures, which are
        // destroyed after the stools go down.
        for (int i = 0; i < daldedorMouths.Count; i++)
        {
            Destroy(daldedorMouths[i]);
        }

        yield return StartCoroutine(MoveStoolsDown());


        for (int i = 0; i < daldedor.Count; i++)
        {
            Destroy(daldedor[i]);
        }

        daldedorMouths.Clear();
        daldedor.Clear();
        daldedorFeedCount = 0;
        currentEatenCount = 0;
        // The level steps up every third won round and stops at 3: rounds 1-3 play at level 1,
        // rounds 4-6 at level 2, and later rounds at level 3.
        subLevelCount++;
        if(subLevelCount > 2)
        {
            subLevelCount = 0;

            if(currentFeedingLevel < 3)
            {
                currentFeedingLevel++;
            }
        }

        // Waits a frame so the destroyed creatures are gone before InitializeGame builds new ones.
        yield return null;
        StartCoroutine(InitializeGame());
    }

    IEnumerator ShowEggCrackScreen()
    {
        yield return null;
        // Only waits one frame, then raises the round-complete event.
        EventController.Instance.RoundComplete();
    }

    void DissableBoatBerries(bool isBerryDissabled)
    {
        // Applies the lock to each boat's current berry and to the berries it spawns later.
        for(int i = 0; i < boats.Count; i++)
        {
            boats[i].GetComponent<Boats>().DissableBerries(isBerryDissabled);
        }
    }
}
