using DG.Tweening;
using UnityEngine;

/// <summary>
/// A thought bubble that pops in showing its content (a sprite of what the creature wants), pulses
/// to remind, and shrinks away. The content is placed for each show by scale, offset and rotation.
/// </summary>
public class ThoughtBubble : MonoBehaviour
{
	public GameObject content;
	public float showTime = 0.3f;

	Vector3 shownScale;
	Vector3 contentPosition;
	Vector3 contentScale;
	bool isVisible;

	void Awake()
	{
		shownScale = transform.localScale;
		if (content)
		{
			contentPosition = content.transform.localPosition;
			contentScale = content.transform.localScale;
		}
	}

	/// <summary>
	/// A default (all zero) rotation places the content unrotated.
	/// </summary>
	public void Show(bool show, float scale = 1, Vector3 offset = default(Vector3), Quaternion rotation = default(Quaternion))
	{
		transform.DOKill();
		isVisible = show;
		if (show)
		{
			if (content)
			{
				content.SetActive(true);
				content.transform.localPosition = contentPosition + offset;
				content.transform.localScale = contentScale * scale;
				content.transform.localRotation = rotation.Equals(default(Quaternion)) ? Quaternion.identity : rotation;
			}
			transform.localScale = Vector3.zero;
			transform.DOScale(shownScale, showTime).SetEase(Ease.OutBack);
		}
		else
		{
			transform.DOScale(Vector3.zero, showTime).SetEase(Ease.InBack).OnComplete(Hidden);
		}
	}

	public bool IsVisible()
	{
		return isVisible && gameObject.activeInHierarchy;
	}

	public void Pulse()
	{
		transform.DOKill();
		transform.localScale = shownScale;
		Sequence sequence = DOTween.Sequence();
		sequence.Append(transform.DOScale(shownScale * 1.15f, showTime / 2).SetEase(Ease.OutQuad));
		sequence.Append(transform.DOScale(shownScale, showTime / 2).SetEase(Ease.InQuad));
		sequence.Play();
	}

	void Hidden()
	{
		if (content)
			content.SetActive(false);
	}
}
