/*
 * Drags a Rigidbody2D toward the pointer while it is held, with optional area clamping, particles
 * and several sound modes. OnDown sets isGrabbed, isBtnDown and isLoaded. FixedUpdate then
 * recomputes a unit direction to the pointer and either moves the body directly or adds an impulse
 * each step. OnRelease clears isBtnDown and either stops the body at once or, with isVelocityFade,
 * leaves isGrabbed set for one more frame through SlowVelocity. isLoaded, once set by the first
 * press, enables the trigger sound and the delayed loop sound.
 */
using System.Collections;
using UnityEngine;

public class GrabMoveRB : MonoBehaviour
{
    public float moveSpeed = 1000f;
    private tk2dUIItem uiItem;
    public bool isGrabbed;
    public bool isLimitedAreaMovement;
    public Vector2 areaX;
    public Vector2 areaY;
    private Rigidbody2D rb;
    private Vector3 dir = Vector3.zero;

    public float rotationSpeed = 10;
    public bool isForceMoved = true;
    public float velocityFadeAmount = 0.1f;
    public bool isVelocityFade;

    public ParticleSystem[] particles;
    public string[] sfxFile;
    public BraviRixSFX sfxLocation;
    public bool isSFXLoop;
    public bool isRandomSFX;
    public bool isSFXPlayedOnRelease;
    private int playingSFXIndex;

    public bool isSFXDelayedLoop;
    public float sfxDelay;
    private float currentDelayTime;
    private bool isLoaded;
    public bool isLockedToMousePos;

    private bool isBtnDown;

    private void OnEnable()
    {
        if (uiItem != null)
        {
            uiItem.OnDown += OnDown;
            uiItem.OnRelease += OnRelease;
        }
    }

    private void OnDisable()
    {
        if (uiItem != null)
        {
            uiItem.OnDown -= OnDown;
            uiItem.OnRelease -= OnRelease;
        }
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        // A trigger hit replays sfxFile[1] only after a first press and only when that sound is
        // not already playing.
        if (isLoaded == true && sfxFile != null && sfxFile.Length > 1 && BraviRix.instance.IsSoundPlaying(sfxFile[1], sfxLocation) == false)
        {
            BraviRix.instance.PlaySoundOverride(sfxFile[1], sfxLocation);
        }
    }

    private void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
        uiItem = GetComponent<tk2dUIItem>();
    }

    private void FixedUpdate()
    {
        if (isGrabbed == true)
        {
            if (isBtnDown == true)
            {
                Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                if (isLimitedAreaMovement == true)
                {
                    // areaX and areaY each hold a minimum in x and a maximum in y, so the pointer
                    // target is clamped to that rectangle in world units.
                    mousePos.x = Mathf.Clamp(mousePos.x, areaX.x, areaX.y);
                    mousePos.y = Mathf.Clamp(mousePos.y, areaY.x, areaY.y);
                }

                // Because dir is normalized, the push is the same at any distance from the
                // pointer; moving by -dir heads toward it.
                dir = (transform.position - mousePos).normalized;
                // The delayed loop replays a sound only after the last one ends and its delay
                // passes; with sfxDelay 2 the gap is a random 1 to 2 s.
                if (isLoaded == true && sfxFile != null && isSFXDelayedLoop == true && sfxFile.Length > 1 && BraviRix.instance.IsSoundPlaying(sfxFile[playingSFXIndex], sfxLocation) == false && 
                    currentDelayTime < Time.time)
                {
                    if (isRandomSFX==true)
                    {
                        playingSFXIndex = Random.Range(0, sfxFile.Length - 1);
                    }
                    Debug.Log("sfx index: " + playingSFXIndex);
                    float ranDelay = Random.Range(sfxDelay / 2, sfxDelay);
                    BraviRix.instance.PlaySoundOverride(sfxFile[playingSFXIndex], sfxLocation);
                    currentDelayTime = Time.time + ranDelay;
                }
            }

            if (isForceMoved == true)
            {
                if (isLockedToMousePos == true && isBtnDown == true)
                {
                    rb.MovePosition(transform.position - dir * moveSpeed * Time.deltaTime);
                }
                else
                {
                    // An impulse is added every fixed step while grabbed, including after release
                    // until isGrabbed clears, using the last dir.
                    rb.AddForce(-dir * moveSpeed, ForceMode2D.Impulse);
                }
            }
            else
            {
                rb.MovePosition(transform.position - dir * moveSpeed * Time.deltaTime);
            }

            for (int i = 0; i < particles.Length; i++)
            {
                particles[i].Play();
            }
        }
    }

    private void OnDown()
    {
        isGrabbed = true;
        isLoaded = true;
        isBtnDown = true;
        for (int i = 0; i < particles.Length; i++)
        {
            particles[i].Play();
        }

        if (sfxFile != null && sfxFile.Length > 0 && isSFXPlayedOnRelease == false && isSFXDelayedLoop == false)
        {
            if (isRandomSFX == true)
            {
                playingSFXIndex = Random.Range(0, sfxFile.Length);
            }
            if (isSFXLoop == true)
            {
                BraviRix.instance.PlaySoundLooping(sfxFile[playingSFXIndex], sfxLocation);
            }
            else
            {
                BraviRix.instance.PlaySound(sfxFile[playingSFXIndex], sfxLocation);
            }
        }
        // Cancels a pending SlowVelocity, so a quick re-press keeps the body grabbed.
        StopCoroutine("SlowVelocity");
    }

    private void OnRelease()
    {
        isBtnDown = false;
        if (isVelocityFade == true)
        {
            StartCoroutine("SlowVelocity");
        }
        else
        {
            isGrabbed = false;
            // Without fading, release stops the body dead, both linear and angular.
            rb.velocity = Vector2.zero;
            rb.angularVelocity = 0;
        }

        if (isSFXPlayedOnRelease == true)
        {
            if (sfxFile != null && sfxFile.Length > 0)
            {
                if (isRandomSFX == true)
                {
                    playingSFXIndex = Random.Range(0, sfxFile.Length - 1);
                }
                if (isSFXLoop == true)
                {
                    BraviRix.instance.PlaySoundLooping(sfxFile[playingSFXIndex], sfxLocation);
                }
                else
                {
                    BraviRix.instance.PlaySound(sfxFile[playingSFXIndex], sfxLocation);
                }
            }
        }
        else if (sfxFile != null && sfxFile.Length > 0 && isSFXLoop == true && isSFXPlayedOnRelease == false)
        {
            // A looping sound started in OnDown is stopped with the same playingSFXIndex it was
            // started with.
            BraviRix.instance.StopSoundLooping(sfxFile[playingSFXIndex], sfxLocation);
        }
    }

    private IEnumerator SlowVelocity()
    {
        // One frame of delay lets FixedUpdate keep pushing briefly; the body then coasts on its
        // own velocity.
        yield return null;
        isGrabbed = false;
    }

}
