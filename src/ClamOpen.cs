/*
 * Toggles a clam between open and closed on each tap. The first tap plays sfxFile[0] and
 * animations[0] and marks it open; the next tap plays the index 1 entries and marks it closed.
 * isPressed drops further taps until the FateAnimator reports the animation complete, so toggles
 * cannot overlap.
 */
using System.Collections;
using UnityEngine;

public class ClamOpen : MonoBehaviour
{
    private tk2dUIItem uiItem;
    private bool isPressed;
    private bool isOpen;
    public FateAnimator fateAnim;
    public string[] animations;
    public string[] sfxFile;
    public BraviRixSFX sfxLocation;

    private void OnEnable()
    {
        // No null check here, so a missing tk2dUIItem throws on enable.
        uiItem.OnDown += OnDown;
    }

    private void OnDisable()
    {
        uiItem.OnDown -= OnDown;
        // Disabling stops the animation coroutine, so taps are taken again.
        isPressed = false;
    }

    private void Awake()
    {
        uiItem = GetComponent<tk2dUIItem>();
    }

    private void OnDown()
    {
        if (isPressed == false)
        {
            isPressed = true;
            StartCoroutine(PlayFateAnimation());
        }
    }

    private IEnumerator PlayFateAnimation()
    {
        int index = 0;
        if (isOpen == true)
        {
            // sfxFile and animations each need at least two entries, since index 1 is used when
            // closing.
            BraviRix.instance.PlaySound(sfxFile[1], sfxLocation);
            index = 1;
            isOpen = false;
        }
        else
        {
            BraviRix.instance.PlaySound(sfxFile[0], sfxLocation);
            isOpen = true;
        }

        fateAnim.Play(animations[index]);
        yield return fateAnim.WaitForFateAnimationComplete();
        isPressed = false;
    }
}
