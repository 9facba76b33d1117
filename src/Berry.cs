/*
 * Handles a grabbable berry that flies off-screen when released. Start caches the tk2dUIItem and
 * subscribes OnRelease. On release the berry becomes non-returnable and, unless it is in a mouth,
 * tweens upward and then destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Berry : GrabItem {

	public BerryType.BerryTypes berryType;

	tk2dUIItem tkItem;
	public bool isInMouth;

	void OnEnable()
	{
		// The first OnEnable runs before Start, so tkItem is still null then and only Start
		// subscribes, which avoids a double subscription.
		if (tkItem != null)
		{
			tkItem.OnRelease += OnRelease;
		}
	}

	void OnDisable()
	{
		if (tkItem != null)
		{
			tkItem.OnRelease -= OnRelease;
		}
	}

	// Use this for initialization
	void Start () {

		tkItem = GetComponent<tk2dUIItem> ();

		if (tkItem != null)
		{
			tkItem.OnRelease += OnRelease;
		}
		isParentReleased = true;
	}

	void OnRelease()
	{
		isReturnable = false;

		BounceOff ();

	}

	public void BounceOff()
	{

		if (!isInMouth)
			StartCoroutine (BounceOffMovement());
	}

	IEnumerator BounceOffMovement()
	{

		float ranMove = Random.Range (-300f, 300f);
		// The target x is a random value between -300 and 300. The target y is the camera's native
		// resolution height. The move lasts half a second with an InQuad ease.
		Tween tween = gameObject.transform.DOMove (new Vector3(ranMove, Camera.main.GetComponent<tk2dCamera>().nativeResolutionHeight), .5f).SetEase (Ease.InQuad);

		yield return tween.WaitForCompletion();

		Destroy (gameObject);

	}


}
