using System;
using UnityEngine;

/// <summary>
/// Something the player drags: a press on its tk2dUIItem (unless locked down) grabs it, it follows
/// the pointer keeping the grab offset, and on release it eases back to where it was taken from
/// while it is returnable.
/// Set up in Awake, since Berry has its own Start, OnEnable and OnDisable.
/// </summary>
public class GrabItem : MonoBehaviour
{
	public bool grabbed;
	public bool isReturnable = true;
	public bool isLockedDown;
	public float returnSpeed = 10;

	public event Action OnGrabbed;
	public event Action OnReleased;

	/// <summary>
	/// When set, the item leaves its parent as it is grabbed.
	/// </summary>
	protected bool isParentReleased;

	tk2dUIItem uiItem;
	Vector3 homePosition;
	Vector3 grabOffset;
	bool isReturning;

	void Awake()
	{
		uiItem = GetComponent<tk2dUIItem>();
		if (uiItem != null)
		{
			uiItem.OnDown += Grab;
			uiItem.OnRelease += Release;
		}
	}

	void Update()
	{
		if (grabbed)
		{
			transform.position = PointerPosition() + grabOffset;
		}
		// isReturnable is read every frame, so a release handler that clears it stops the return.
		else if (isReturning && isReturnable)
		{
			transform.position = Vector3.Lerp(transform.position, homePosition, Time.deltaTime * returnSpeed);
			if (Vector3.Distance(transform.position, homePosition) < 0.5f)
			{
				transform.position = homePosition;
				isReturning = false;
			}
		}
	}

	void Grab()
	{
		if (isLockedDown || grabbed)
			return;

		if (isParentReleased)
			transform.SetParent(null);

		// Home is where it was taken from, unless it was still on its way back there.
		if (!isReturning)
			homePosition = transform.position;
		grabOffset = transform.position - PointerPosition();
		grabbed = true;
		isReturning = false;
		if (OnGrabbed != null)
			OnGrabbed();
	}

	public void Release()
	{
		if (!grabbed)
			return;

		grabbed = false;
		isReturning = true;
		if (OnReleased != null)
			OnReleased();
	}

	Vector3 PointerPosition()
	{
		Vector3 pointer = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		pointer.z = transform.position.z;
		return pointer;
	}
}
