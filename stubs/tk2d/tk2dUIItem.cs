// Stand-in for 2D Toolkit's tk2dUIItem (library not available here): a button raising down, up, click and release;
// click only when the touch is released over the item's 2D collider (an item without one takes the host at its word).
using System;
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
	public event Action OnDown;
	public event Action OnUp;
	public event Action OnClick;
	public event Action OnRelease;
	public event Action<tk2dUIItem> OnDownUIItem;
	public event Action<tk2dUIItem> OnUpUIItem;
	public event Action<tk2dUIItem> OnClickUIItem;
	public event Action<tk2dUIItem> OnReleaseUIItem;

	// When set, a press on an item given this one as parent presses this one too.
	public bool registerPressFromChildren;
	tk2dUIItem parentUIItem;
	bool pressed;
	tk2dUITouch touch;

	// While pressed, the position follows Input.mousePosition.
	public tk2dUITouch Touch
	{
		get
		{
			if (pressed)
				touch.position = Input.mousePosition;
			return touch;
		}
	}

	public void ManuallySetParent(tk2dUIItem parentUIItem)
	{
		this.parentUIItem = parentUIItem;
	}

	// Ends a press without a click (up, then release).
	public void Release()
	{
		if (!pressed)
			return;
		pressed = false;
		if (!isActiveAndEnabled)
			return;
		OnUp?.Invoke();
		OnUpUIItem?.Invoke(this);
		OnRelease?.Invoke();
		OnReleaseUIItem?.Invoke(this);
	}

	// Host side: a touch goes down on this item (mouse button 0 goes down there too).
	public void HostPress(Vector2 screenPosition)
	{
		Input.PressMouse(0, screenPosition);
		Press(screenPosition);
	}

	// Host side: the touch comes up: up, click if over this item, then release (a disabled item raises none).
	public void HostRelease(Vector2 screenPosition)
	{
		Input.ReleaseMouse(0, screenPosition);
		ReleaseAt(screenPosition);
	}

	void Press(Vector2 screenPosition)
	{
		if (!isActiveAndEnabled)
			return;
		pressed = true;
		touch.position = screenPosition;
		OnDown?.Invoke();
		OnDownUIItem?.Invoke(this);
		if (parentUIItem != null && parentUIItem.registerPressFromChildren)
			parentUIItem.Press(screenPosition);
	}

	void ReleaseAt(Vector2 screenPosition)
	{
		if (!pressed)
			return;
		pressed = false;
		touch.position = screenPosition;
		if (isActiveAndEnabled)
		{
			OnUp?.Invoke();
			OnUpUIItem?.Invoke(this);
			if (IsOver(screenPosition))
			{
				OnClick?.Invoke();
				OnClickUIItem?.Invoke(this);
			}
			OnRelease?.Invoke();
			OnReleaseUIItem?.Invoke(this);
		}
		if (parentUIItem != null)
			parentUIItem.ReleaseAt(screenPosition);
	}

	bool IsOver(Vector2 screenPosition)
	{
		Collider2D area = GetComponent<Collider2D>();
		if (area == null || Camera.main == null)
			return true;
		Bounds bounds = area.bounds;
		Vector3 point = Camera.main.ScreenToWorldPoint(screenPosition);
		point.z = bounds.center.z;
		return bounds.Contains(point);
	}
}

// The touch pressing a tk2dUIItem.
public struct tk2dUITouch
{
	public Vector2 position;
}
