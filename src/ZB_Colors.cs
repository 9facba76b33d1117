/*
 * Unpacks a packed hex integer into a Color by shifting each byte down and dividing it by 255. An
 * int or a uint argument picks the overload.
 */
using UnityEngine;

public static class ZB_Colors
{
	public static Color orange { get { return HexToColor(0xFFA500); } }

	/// <summary>
	/// 0xRRGGBB, opaque.
	/// </summary>
	public static Color HexToColor(int hex)
	{
		// 0xFFA500 gives r = 1, g = 165/255 ≈ 0.647 and b = 0.
		return new Color(((hex >> 16) & 0xFF) / 255f, ((hex >> 8) & 0xFF) / 255f, (hex & 0xFF) / 255f, 1f);
	}

	/// <summary>
	/// 0xRRGGBBAA.
	/// </summary>
	public static Color HexToColor(uint hex)
	{
		return new Color(((hex >> 24) & 0xFF) / 255f, ((hex >> 16) & 0xFF) / 255f, ((hex >> 8) & 0xFF) / 255f, (hex & 0xFF) / 255f);
	}
}
