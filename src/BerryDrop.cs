/*
 * Lets the player drag a berry and, on release, drops it toward a point found inside one of the
 * col boxes with a splat, then returns it to where it started. OnDown records the pointer offset
 * and sets grabbed, and FixedUpdate follows the pointer while grabbed. OnRelease turns off the
 * PlayFX particle emission and any looping sound, then starts BerryDropMovement. That coroutine
 * first runs CheckPosition to find targetPos, then tweens the berry down, plays the splat particle
 * and second sound, and fades it out. It then waits for the particle and restores the start
 * position, scale and color. isMoveable stays false from the grab until the end of that sequence,
 * so the berry cannot be grabbed again mid-drop.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class BerryDrop : MonoBehaviour
{
    private tk2dUIItem uiItem;
    private Vector3 startPos;
    private Vector3 startScale;
    /// <summary>
    /// Cleared on grab and set again only at the end of BerryDropMovement, which blocks regrabbing
    /// during the drop and reset.
    /// </summary>
    private bool isMoveable = true;
    private Vector3 targetPos = Vector3.zero;
    private Vector3 grabOffset;
    private ParticleSystem berrySplatParticle;
    public bool grabbed;
    public float scaleDownRatio;
    private PlayFX fx;
    public BoxCollider2D[] col;
    public string[] sfxFile;
    public BraviRixSFX sfxLocation;
    public bool isSFXLoop;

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

    private void Awake()
    {
        startPos = transform.position;
        startScale = transform.localScale;
        uiItem = GetComponent<tk2dUIItem>();
        if (uiItem != null)
        {
            uiItem.OnDown += OnDown;
            uiItem.OnRelease += OnRelease;
        }

        fx = GetComponent<PlayFX>();
    }

    private void Start()
    {
        // Spawns a splat particle from Resources and parents it at local z 5, so it moves with the
        // berry.
        GameObject berryParticleObj = Instantiate(Resources.Load("Game_Stories/BerryParticle")) as GameObject;
        berrySplatParticle = berryParticleObj.GetComponent<ParticleSystem>();
        berrySplatParticle.transform.SetParent(transform);
        berrySplatParticle.transform.localPosition = new Vector3(0, 0, 5);
    }
    private void FixedUpdate()
    {
        if (grabbed == true)
        {
            // grabOffset keeps the point where the berry was touched under the pointer instead of
            // snapping its centre to it.
            transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition) + grabOffset;
        }
    }

    private void OnDown()
    {
        if (grabbed || isMoveable == false)
            return;

        var mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        grabOffset = transform.position - mousePos;
        if (sfxFile != null && sfxFile.Length > 0)
        {
            if (isSFXLoop)
            {
                BraviRix.instance.PlaySoundLooping(sfxFile[0], sfxLocation);
            }
            else
            {
                BraviRix.instance.PlaySound(sfxFile[0], sfxLocation);
            }
        }
        grabbed = true;
        isMoveable = false;
    }

    private void OnRelease()
    {
        if (grabbed == true)
        {
            grabbed = false;
            var em = fx.particle.emission;
            em.enabled = false;
            if (sfxFile != null && sfxFile.Length > 0 && isSFXLoop == true)
            {
                BraviRix.instance.StopSoundLooping(sfxFile[0], sfxLocation);
            }
            StartCoroutine(BerryDropMovement());
        }
    }

    private IEnumerator CheckPosition()
    {
        bool isPosFound = false;
        // The search starts 50 units left of and 250 below the release point, with z set to 0.
        var pos = new Vector3(transform.position.x - 50, transform.position.y - 250, 0);
        var searchStart = pos;
        // A walk longer than the screen's diagonal reaches no box (col is empty, misses every box,
        // or colliders on opposite sides cancel), so the berry then drops at the search's start.
        int passes = 0;
        float maxPasses = ZB_Utilities.WorldSize().magnitude;
        while (isPosFound == false && passes++ < maxPasses)
        {
            // Each box the point is outside of pulls it one unit toward that box's transform, and
            // continue lets the other boxes still pull in the same pass. For example, with one box
            // straight below the berry, dir is (0,1) and the point moves down one unit per pass
            // until the box contains it.
            for (int i = 0; i < col.Length; i++)
            {
                if (col[i].bounds.Contains(new Vector3(pos.x, pos.y, 0)))
                {
                    isPosFound = true;
                    continue;
                }
                Vector3 dir = (transform.position - col[i].transform.position).normalized;
                pos = pos - dir;
                Debug.DrawRay(pos, dir, Color.red, 1);
            }
        }
        if (isPosFound == false)
            pos = searchStart;

        yield return null;
        // The target keeps z at -1 for the move; the berry's z is set to 84 only after landing.
        targetPos = new Vector3(pos.x, pos.y, -1);
    }

    private IEnumerator BerryDropMovement()
    {
        yield return StartCoroutine(CheckPosition());

        // Scale shrinks over 0.8 s while the move takes 1 s, and only the scale tween is awaited,
        // so the landing steps begin about 0.2 s before the move ends.
        Tween tween = transform.DOScale(transform.localScale * scaleDownRatio, 0.8f);
        transform.DOMove(targetPos, 1);
        yield return tween.WaitForCompletion();
        transform.position = new Vector3(transform.position.x, transform.position.y, 84);
        berrySplatParticle.transform.localScale = Vector3.one * 15f;
        berrySplatParticle.Play();

        if (sfxFile != null && sfxFile.Length > 1)
        {
            BraviRix.instance.PlaySound(sfxFile[1], sfxLocation);
        }

        transform.DOScale(transform.localScale * 1.1f, 0.12f);

        // A small relative hop after landing: the integer offsets range from -7 to 6 on x and from
        // -7 to 21 on y, with z kept at 84.
        tween = transform.DOLocalMove(new Vector3(Random.Range(-7, 7), Random.Range(-7, 22), 84), 0.3f).SetRelative().SetEase(Ease.InOutQuad);
        yield return tween.WaitForCompletion();

        transform.DOScale(transform.localScale * 0.9f, 0.12f);

        Color fadeColor = new Color(255, 255, 255, 0);
        GetComponent<tk2dSprite>().DOColor(fadeColor, 1);

        // Scale is zeroed after 0.7 s, partway through the 1 s fade.
        yield return new WaitForSeconds(0.7f);
        transform.localScale = Vector3.zero;
        while (berrySplatParticle.isPlaying == true)
        {
            Debug.Log("wait for part");
            yield return null;
        }
        Debug.LogWarning("part time: " + berrySplatParticle.time);
        // Waits three times the particle's time value, as read after it stopped playing.
        yield return new WaitForSeconds(berrySplatParticle.time * 3);

        transform.position = startPos;

        yield return new WaitForSeconds(2);
        GetComponent<tk2dSprite>().color = Color.white;

        tween = transform.DOScale(startScale, 1);
        yield return tween.WaitForCompletion();
        // Back at its start with z -1 and isMoveable true, the berry can be grabbed again, and the
        // PlayFX emission resumes.
        transform.position = new Vector3(transform.position.x, transform.position.y, -1);
        isMoveable = true;

        var em = fx.particle.emission;
        em.enabled = true;
    }

}
