// Stand-in for 2D Toolkit's tk2dUIScrollableArea (library not available here): its content, background button and length;
// a drag on the background scrolls the content along x, kept between 0 and the content length less the visible length.
using UnityEngine;

public class tk2dUIScrollableArea : MonoBehaviour
{
	public GameObject contentContainer;
	public tk2dUIItem backgroundUIItem;
	public float VisibleAreaLength;
	float contentLength;
	float scroll;
	bool dragging;
	float dragStartX;
	float dragStartScroll;

	public float ContentLength
	{
		get { return contentLength; }
		set
		{
			contentLength = value;
			ScrollTo(scroll);
		}
	}

	void OnEnable()
	{
		backgroundUIItem.OnDown += StartDrag;
		backgroundUIItem.OnRelease += EndDrag;
	}

	void OnDisable()
	{
		backgroundUIItem.OnDown -= StartDrag;
		backgroundUIItem.OnRelease -= EndDrag;
	}

	// Where the touch is along x, in the area's own space.
	float TouchX()
	{
		return transform.InverseTransformPoint(Camera.main.ScreenToWorldPoint(backgroundUIItem.Touch.position)).x;
	}

	void StartDrag()
	{
		dragging = true;
		dragStartX = TouchX();
		dragStartScroll = scroll;
	}

	void EndDrag()
	{
		dragging = false;
	}

	void Update()
	{
		if (dragging)
			ScrollTo(dragStartScroll - (TouchX() - dragStartX));
	}

	void ScrollTo(float value)
	{
		scroll = Mathf.Clamp(value, 0f, Mathf.Max(0f, contentLength - VisibleAreaLength));
		Vector3 position = contentContainer.transform.localPosition;
		position.x = -scroll;
		contentContainer.transform.localPosition = position;
	}
}
