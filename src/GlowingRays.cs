using DG.Tweening;
using UnityEngine;

/// <summary>
/// Spinning rays that grow in behind something to show it is right. The object stays active while
/// hidden (it is scaled to nothing), so it can still be found and shown again.
/// </summary>
[RequireComponent(typeof(SpinningRays))]
public class GlowingRays : MonoBehaviour
{
	public float showTime = 0.5f;

	SpinningRays spinningRays;
	Vector3 shownScale;

	void Awake()
	{
		spinningRays = GetComponent<SpinningRays>();
		shownScale = transform.localScale;
		transform.localScale = Vector3.zero;
	}

	public void Show()
	{
		transform.DOKill();
		spinningRays.Play();
		transform.DOScale(shownScale, showTime).SetEase(Ease.OutBack);
	}

	public void Hide(bool animate)
	{
		transform.DOKill();
		if (animate)
		{
			transform.DOScale(Vector3.zero, showTime).SetEase(Ease.InBack).OnComplete(spinningRays.Pause);
		}
		else
		{
			transform.localScale = Vector3.zero;
			spinningRays.Pause();
		}
	}
}
