/*
 * Hides its object at start when the screen edge on its side does not reach the cutoff, a point
 * cutOffX world units right of the object. Objects with positive x test against the right edge and
 * the others against the left; the gizmo draws the cutoff line in the editor.
 */
using UnityEngine;
using DG.Tweening;

public class TitleDaldedor : MonoBehaviour
{
	public int cutOffX;

	void Start()
	{
		Vector3 cutOffPosition = this.transform.position + Vector3.right * cutOffX;
		if (this.transform.position.x > 0)
		{
			// on the right
			Vector3 screenPoint = Camera.main.ScreenToWorldPoint(Vector3.right * Screen.width);
			// Example: object at x 500 with cutOffX 100 puts the cutoff at 600; a right edge at
			// 550 falls short, so the object is hidden.
			if (screenPoint.x < cutOffPosition.x)
			{
				this.gameObject.SetActive(false);
			}
		}
		else
		{
			// on the left
			Vector3 screenPoint = Camera.main.ScreenToWorldPoint(Vector3.zero);
			if (screenPoint.x > cutOffPosition.x)
			{
				this.gameObject.SetActive(false);
			}
		}
	}

	void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		Vector3 cutOffPosition = this.transform.position + Vector3.right * cutOffX;
		Gizmos.DrawLine(cutOffPosition, cutOffPosition + Vector3.up * 2000);
	}
}
