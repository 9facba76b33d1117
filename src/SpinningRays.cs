/*
 * Spawns numRays ray objects fanned evenly around this object's z axis. Once Play is called, it
 * spins the whole fan and keeps resizing each ray to random widths and lengths. Pause stops both
 * the spin and the resize tweens, and the fan starts paused.
 */
using DG.Tweening;
using UnityEngine;

public class SpinningRays : MonoBehaviour
{
    public GameObject prefabRay;

    public int numRays = 10;
    public float speed = 10;
    public Vector2 rayLength = new Vector2(200, 350);
    public Vector2 rayWidth = new Vector2(40, 80);
    public Vector2 rayTime = new Vector2(0.25f, 1);

	public bool ignoreGlobalTimeScale;

    GameObject[] rays;
    bool isPaused = true;

	public static Color paleBlue { get { return ZB_Colors.HexToColor (0xBCFFFE); } }

	// Transparent pale blue
	public static Color paleAlphaBlue { 
		get  {
			return ZB_Colors.HexToColor (0xBCFFFE00u);
		}
	}

	public static Color saturatedBlue { get { return ZB_Colors.HexToColor (0x89FDF8); } }

    void Awake()
    {
        rays = new GameObject[numRays];

        for (int i = 0; i < numRays; i++)
        {
            var ray = Object.Instantiate(prefabRay);
            ray.transform.parent = transform;
            ray.transform.localScale = Vector3.up * Random.Range(rayLength.x, rayLength.y) + Vector3.right * Random.Range(rayWidth.x, rayWidth.y);
            ray.transform.localPosition = Vector3.zero;
            // Spaces the rays evenly; for example, 10 rays sit 36 degrees apart.
            ray.transform.localRotation = Quaternion.Euler(0, 0, i * (360f / numRays));
            rays[i] = ray;
        }
    }

    void Update()
    {
        if (!isPaused)
        {
			// Unscaled time keeps the spin going when Time.timeScale is slowed or zero.
			float delta = (ignoreGlobalTimeScale) ? Time.unscaledDeltaTime : Time.deltaTime;
			transform.Rotate(0, 0, -speed * delta);
        }
    }

    public void Play()
    {
        isPaused = false;

        // Play before Awake only unpauses, since no rays exist yet.
        if (rays == null)
        {
            return;
        }

        foreach (var ray in rays)
        {
            TweenRay(ray);
        }
    }

    /// <summary>
    /// Each tween's completion calls TweenRay again, so a ray keeps resizing until its tweens are
    /// killed. Killing first keeps a second Play call from starting a second chain.
    /// </summary>
    void TweenRay(GameObject ray)
    {
        if (ray == null)
        {
            return;
        }

        DOTween.Kill(ray.transform);

        var randomSize = Vector3.one;
        randomSize.x = Random.Range(rayWidth.x, rayWidth.y);
        randomSize.y = Random.Range(rayLength.x, rayLength.y);
        float randomTime = Random.Range(rayTime.x, rayTime.y);
        ray.transform.DOScale(randomSize, randomTime).SetEase(Ease.InOutQuad).OnComplete(() => TweenRay(ray));
    }

    public void Pause()
    {
        isPaused = true;

        if (rays == null)
        {
            return;
        }

        foreach (var ray in rays)
        {
            if (ray != null)
            {
                DOTween.Kill(ray.transform);
            }
        }
    }
}
