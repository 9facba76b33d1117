/*
 * Makes a group of GrabItem objects move together: while one is grabbed, the others glide to keep
 * their stored offsets from it and rock side to side. Update finds a grabbed item each frame and
 * calls InitializeObjectFollow. That method restarts a MoveObject coroutine for every other item
 * and starts RockObject for any item not already rocking. The shared isProcessing flag links them:
 * MoveObject sets it while followers travel, and each RockObject keeps rocking only while it is
 * true.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FreeFormFollow : MonoBehaviour
{
    private int grabIndex;
    public List<Vector3> distances = new List<Vector3>();
    public float speed = 10;
    public GrabItem[] objs;
    private bool isProcessing;
    /// <summary>
    /// One flag per entry of objs, sized in Start.
    /// </summary>
    private bool[] isRocking;
    public float delayMoveUpdateTime = 0.1f;
    public float currentWaitTime;
    public string sfxFile = string.Empty;
    public BraviRixSFX sfxLocation;
    public bool isSFXLoop;

    private void Start()
    {
        isRocking = new bool[objs.Length];
    }

    private void Update()
    {
        for (int i = 0; i < objs.Length; i++)
        {
            if (objs[i].grabbed == true)
            {
                grabIndex = i;
                // Runs every frame while an item is held, so followers keep retargeting to its
                // latest position.
                InitializeObjectFollow(i);
            }
        }
    }

    private void OnDestroy()
    {
        BraviRix.instance.StopSoundLooping(sfxFile, sfxLocation);
    }

    private void InitializeObjectFollow(int grabbedIndex)
    {
        // Stopping by name ends every follower started by the string form below; RockObject is
        // started by reference and keeps running.
        StopCoroutine("MoveObject");
        for (int x = 0; x < objs.Length; x++)
        {
            if (x != grabbedIndex)
            {
                StartCoroutine("MoveObject", x);
            }

            if (isRocking[x] == false)
            {
                if(objs[x].name.Contains("Pikipek") == false)
                {
                    isRocking[x] = true;
                    StartCoroutine(RockObject(x));
                }
            }
        }
    }

    private IEnumerator MoveObject(int index)
    {
        isProcessing = true;
        // Keeps the formation: with distances[grabIndex] (1,0,0), distances[index] (3,0,0) and the
        // held item at (5,2), the target is (7,2) at the follower's own z.
        Vector3 moveToPos = objs[grabIndex].transform.position - distances[grabIndex] + distances[index];
        moveToPos = new Vector3(moveToPos.x, moveToPos.y, objs[index].transform.position.z);
        // Restarted every frame, so the sound plays only when it is not already playing.
        if (sfxFile != string.Empty && BraviRix.instance.IsSoundPlaying(sfxFile, sfxLocation) == false)
        {
            if (isSFXLoop)
            {
                BraviRix.instance.PlaySoundLooping(sfxFile,sfxLocation);
            }
            else
            {
                BraviRix.instance.PlaySound(sfxFile, sfxLocation);
            }
        }
        // With speed 10, each follower lerps at a random rate from 2.5 to 10, so they arrive out
        // of step.
        float followSpeed = Random.Range(speed / 4, speed);
        while (Vector2.Distance(objs[index].transform.position, moveToPos) > 0.2f)
        {
            objs[index].transform.position = Vector3.Lerp(objs[index].transform.position, moveToPos, Time.deltaTime * followSpeed);
            yield return null;
        }

        if (sfxFile != string.Empty && isSFXLoop)
        {
            BraviRix.instance.StopSoundLooping(sfxFile, sfxLocation);
        }
        // Only a follower that reaches its target clears the flag, since stopped coroutines never
        // get here.
        isProcessing = false;
    }

    private IEnumerator RockObject(int index)
    {
        while (isProcessing == true) {
            Sequence seq = DOTween.Sequence();
            float ranRock = Random.Range(1f, 2f);
            float ranTime = Random.Range(0.1f, 0.35f);
            seq.Append(objs[index].transform.DOLocalRotate(new Vector3(0, 0, -ranRock), ranTime).SetEase(Ease.InOutQuad));
            seq.Append(objs[index].transform.DOLocalRotate(new Vector3(0, 0, ranRock), ranTime).SetEase(Ease.InOutQuad));

            seq.Play();
            yield return seq.WaitForCompletion();
        }
        // Eases back to zero rotation and clears the flag, so a later grab can start rocking
        // again.
        Tween tween = objs[index].transform.DOLocalRotate(Vector3.zero, 0.1f).SetEase(Ease.InOutQuad);
        yield return tween.WaitForCompletion();
        isRocking[index] = false;
    }
}
