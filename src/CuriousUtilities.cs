/*
 * Small helpers: WithAlpha edits and returns a copy because Color is a struct, and
 * SetLayerRecursive walks the whole hierarchy depth first.
 */
using UnityEngine;

public static class CuriousUtilities
{
	public static Color WithAlpha(this Color color, float alpha)
	{
		color.a = alpha;
		return color;
	}

	public static void SetLayerRecursive(GameObject gameObject, int layer)
	{
		gameObject.layer = layer;
		foreach (Transform child in gameObject.transform)
		{
			SetLayerRecursive(child.gameObject, layer);
		}
	}
}
