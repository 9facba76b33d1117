using DG.Tweening;
using UnityEngine;

/// <summary>
/// The hint finger: shows a drag between two points, then hides. For the flashlight it carries the light along
/// (Flashlight.guided keeps the player's light code out of the way meanwhile).
/// </summary>
public class GuideFinger : MonoBehaviour
{
	public static bool forFlashlight;

	static GuideFinger finger;
	static Sequence sequence;

	static GuideFinger Finger
	{
		get
		{
			if (!finger)
				finger = FindObjectOfType<GuideFinger>();
			if (!finger)
				finger = new GameObject("GuideFinger").AddComponent<GuideFinger>();
			return finger;
		}
	}

	/// <summary>
	/// Back and forth twice between the two points.
	/// </summary>
	public static void SideToSide(Vector2 from, Vector2 to, bool forFlashlight)
	{
		GuideFinger.forFlashlight = forFlashlight;
		Sequence seq = Begin(from);
		for (int i = 0; i < 2; i++)
		{
			seq.Append(Finger.transform.DOMove(At(to), 0.75f).SetEase(Ease.InOutSine));
			seq.Append(Finger.transform.DOMove(At(from), 0.75f).SetEase(Ease.InOutSine));
		}
	}

	/// <summary>
	/// From the first point to the second, twice.
	/// </summary>
	public static void DotToDot(Vector3 from, Vector3 to)
	{
		forFlashlight = false;
		Sequence seq = Begin(from);
		for (int i = 0; i < 2; i++)
		{
			seq.Append(Finger.transform.DOMove(At(to), 1).SetEase(Ease.InOutSine));
			seq.AppendInterval(0.5f);
			seq.AppendCallback(() => Finger.transform.position = At(from));
		}
	}

	public static void Stop()
	{
		if (sequence != null)
			sequence.Kill();
		sequence = null;

		if (finger)
			finger.gameObject.SetActive(false);
	}

	static Vector3 At(Vector2 point)
	{
		return new Vector3(point.x, point.y, Finger.transform.position.z);
	}

	static Sequence Begin(Vector2 from)
	{
		Stop();
		Finger.gameObject.SetActive(true);
		Finger.transform.position = At(from);

		if (forFlashlight)
		{
			Flashlight.guided = true;
			Flashlight.instance.TurnOn(from);
		}

		sequence = DOTween.Sequence();
		sequence.OnUpdate(Guide_Update).OnComplete(Guide_Complete);
		return sequence;
	}

	static void Guide_Update()
	{
		if (forFlashlight)
			Flashlight.SetPosition(Finger.transform.position);
	}

	static void Guide_Complete()
	{
		sequence = null;
		Finger.gameObject.SetActive(false);

		if (forFlashlight)
		{
			forFlashlight = false;
			Flashlight.guided = false;
			Flashlight.instance.TurnOff();
		}
	}
}
