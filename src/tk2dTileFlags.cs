using UnityEngine;

/// <summary>
/// Flags to control the render features of a tile
/// </summary>
[System.Flags]
public enum tk2dTileFlags
{
	None = 0,
	/// <summary>
	/// The flags use bits 24 to 26. For example, FlipX | Rot90 is 0x05000000, and the low 24 bits
	/// stay clear.
	/// </summary>
	FlipX = 1 << 24,
	FlipY = 1 << 25,
	Rot90 = 1 << 26
}
