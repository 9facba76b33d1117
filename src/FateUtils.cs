using UnityEngine;

public static class FateUtils
{
	/// <summary>
	/// "#RRGGBB" or "RRGGBB".
	/// </summary>
	public static Color HexToColor(string hex)
	{
		return ZB_Colors.HexToColor(System.Convert.ToInt32(hex.TrimStart('#'), 16));
	}
}
