/*
 * Moves one boat across the screen with a berry on it. MoveBoat sweeps the boat right, wraps it
 * back off the left edge and calls GenerateBerry, while AnimateBoat rocks it in a separate loop.
 * New berries lean toward a type that some mouth on the shared FeedGameController still needs, and
 * they take the lock state that DissableBerries stores.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Boats : MonoBehaviour
{
    public tk2dCamera tkCam;
    public Transform boat;
    public GameObject berryBase;
    private Berry berry;
    public bool isMoving;
    public bool isAnimating;
    public FeedGameController feedController;
    private bool isBerryDissabled;

    public IEnumerator AnimateBoat()
    {
        isAnimating = true;

        while(isAnimating)
        {
            Sequence seq = DG.Tweening.DOTween.Sequence();
            float ranRock = Random.Range(0.5f, 2f);
            float ranTime = Random.Range(1f, 2.5f);
            // E.g. ranRock 1 and ranTime 2 swing the boat from -1 to 3 degrees in a 4 s cycle.
            seq.Append(boat.DOLocalRotate(new Vector3(0, 0, -ranRock), ranTime).SetEase(Ease.InOutSine));
            seq.Append(boat.DOLocalRotate(new Vector3(0, 0, ranRock + 2), ranTime).SetEase(Ease.InOutSine));

            seq.Play();
            yield return seq.WaitForCompletion();
        }
    }

    public IEnumerator MoveBoat()
    {
        isMoving = true;

        while(isMoving)
        {
            // tkCam must be set before this coroutine starts; a native width of 2048 sends the
            // boat to x 2498 over 15 s.
            Tween boatMove = boat.DOMoveX(tkCam.nativeResolutionWidth + 450f, 15f).SetEase(Ease.Linear);
            yield return boatMove.WaitForCompletion();

            // Wraps to the same X that CreateBoats spawns at, -1674 for that width; the
            // two-argument Vector3 sets z to 0.
            boat.transform.localPosition = new Vector3(-tkCam.nativeResolutionWidth / 2f - 650f, boat.transform.localPosition.y);
            // Removes the old berry only if a Berry is still found on or under this boat.
            if (berry != null && GetComponentInChildren<Berry>() != null)
                DestroyImmediate(berry.gameObject);

            GenerateBerry();
        }
    }

    public void GenerateBerry()
    {
        berry = Instantiate(berryBase).GetComponent<Berry>();
        berry.transform.SetParent(transform);
        // The hint is a berry some mouth still needs, or an empty string when no mouth needs one.
        berry.berryType = BerryType.Instance.GenerateRandomBerryType(true, FindBerryFromList());
        berry.GetComponent<tk2dSprite>().SetSprite(berry.berryType.ToString());
        // Berries spawned while berries are disabled start locked as well.
        berry.isLockedDown = isBerryDissabled;

        if(berry.berryType == BerryType.BerryTypes.Pecha)
            berry.transform.localPosition = new Vector3(15, -30, 2);
        else
            berry.transform.localPosition = new Vector3(30, -30, 2);
        berry.gameObject.AddComponent<GrabSFX>();

        berry.gameObject.SetActive(true);
        berry.returnSpeed = 5f;
    }

    string FindBerryFromList()
    {
        string selectedBerry = string.Empty;

        // Takes the first mouth in list order that needs any berry and picks one of its entries at
        // random.
        for(int i = 0; i <feedController.daldedorMouths.Count; i++)
        {
            if(feedController.daldedorMouths[i].neededBerry.Count > 0)
            {
                selectedBerry = feedController.daldedorMouths[i].neededBerry[Random.Range(0, feedController.daldedorMouths[i].neededBerry.Count)].ToString();
                break;
            }
        }


        return selectedBerry;
    }

    public void DissableBerries(bool berryDissabled)
    {
        isBerryDissabled = berryDissabled;
        // Stores the flag for berries spawned later and applies it to the current one.
        berry.isLockedDown = isBerryDissabled;
    }
}
