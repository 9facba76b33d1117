/*
 * Static helpers for the main camera, transforms and strings. Most are extension methods that
 * change some position components and keep the rest. Recursive layer setting is handed to
 * CuriousUtilities, and Colorize builds a rich-text color tag through ColorToHex.
 */
using UnityEngine;

/// <summary>
/// Shared helpers and the Transform, GameObject and string extensions the scripts use.
/// </summary>
public static class ZB_Utilities
{
	/// <summary>
	/// The size in world units that the main camera sees; logs it when asked.
	/// </summary>
	public static Vector2 WorldSize(bool log = false)
	{
		Camera cam = Camera.main;
		// Maps the viewport corners (0,0) and (1,1) into the world, and Abs keeps both sides of
		// the size positive.
		Vector3 min = cam.ViewportToWorldPoint(Vector3.zero);
		Vector3 max = cam.ViewportToWorldPoint(Vector3.one);
		Vector2 size = new Vector2(Mathf.Abs(max.x - min.x), Mathf.Abs(max.y - min.y));
		if (log)
		{
			Debug.Log("World size: " + size);
		}
		return size;
	}

	public static void DestroyChildren_Immediate(Transform parent)
	{
		// Counts down from the last child because DestroyImmediate removes each child at once,
		// which would shift the indices of the children after it.
		for (int i = parent.childCount - 1; i >= 0; i--)
		{
			Object.DestroyImmediate(parent.GetChild(i).gameObject);
		}
	}

	/// <summary>
	/// The angle in degrees (0 to 360) of the direction from b to a, plus the offset.
	/// </summary>
	public static float AngleFromPoints(Vector3 a, Vector3 b, float offset = 0)
	{
		// Example: a = (0,1) and b = (0,0) give 90. For a = (0,-1), Atan2 gives -90, which wraps
		// to 270. The offset is added after the wrap, so the result can go past 360.
		float angle = Mathf.Atan2(a.y - b.y, a.x - b.x) * Mathf.Rad2Deg;
		if (angle < 0)
		{
			angle += 360;
		}
		return angle + offset;
	}

	public static GameObject FindInChildren(this GameObject gameObject, string name)
	{
		// The search is depth first: each child's subtree is searched before the next sibling, and
		// the first match wins. The object itself is never compared.
		foreach (Transform child in gameObject.transform)
		{
			if (child.name == name)
			{
				return child.gameObject;
			}
			GameObject found = child.gameObject.FindInChildren(name);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	public static void SetXY(this Transform transform, float x, float y)
	{
		transform.position = new Vector3(x, y, transform.position.z);
	}

	public static void SetXY(this Transform transform, Vector2 position)
	{
		transform.SetXY(position.x, position.y);
	}

	public static void SetXYLocal(this Transform transform, float x, float y)
	{
		transform.localPosition = new Vector3(x, y, transform.localPosition.z);
	}

	public static void SetZLocal(this Transform transform, float z)
	{
		Vector3 position = transform.localPosition;
		position.z = z;
		transform.localPosition = position;
	}

	public static void SetLocalPosZ(this Transform transform, float z)
	{
		transform.SetZLocal(z);
	}

	/// <summary>
	/// The child of that name, made when there is none.
	/// </summary>
	public static GameObject GetNewChild(this Transform transform, string name)
	{
		Transform child = transform.Find(name);
		if (child == null)
		{
			child = new GameObject(name).transform;
			// Passing false parents the child without keeping its world position, so it sits at
			// the parent's local origin.
			child.SetParent(transform, false);
		}
		return child.gameObject;
	}

	public static void DestroyChildren(this Transform transform)
	{
		// Destroy takes effect only after the current update, so the children can be enumerated
		// while they are being destroyed.
		foreach (Transform child in transform)
		{
			Object.Destroy(child.gameObject);
		}
	}

	public static void SetLayer(this Transform transform, int layer, bool recursive)
	{
		if (recursive)
		{
			CuriousUtilities.SetLayerRecursive(transform.gameObject, layer);
		}
		else
		{
			transform.gameObject.layer = layer;
		}
	}

	public static string Colorize(this string text)
	{
		return text.Colorize(Color.yellow);
	}

	public static string Colorize(this string text, Color color)
	{
		return "<color=#" + ColorToHex(color) + ">" + text + "</color>";
	}

	static string ColorToHex(Color color)
	{
		// Each channel is clamped, scaled and truncated, so 0.5 becomes 127, or "7F". Alpha is
		// dropped.
		return ((int)(Mathf.Clamp01(color.r) * 255)).ToString("X2") + ((int)(Mathf.Clamp01(color.g) * 255)).ToString("X2") + ((int)(Mathf.Clamp01(color.b) * 255)).ToString("X2");
	}
}
