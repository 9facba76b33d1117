/*
 * Byte-sized option enums for the StatsMonitor display: alignment, mode, render mode, style and
 * theme, plus an internal view-invalidation kind.
 */
namespace StatsMonitor
{
	public enum SMAlignment : byte
	{
		UpperLeft,
		UpperCenter,
		UpperRight,
		LowerRight,
		LowerCenter,
		LowerLeft
	}

	public enum SMMode : byte
	{
		Active,
		Inactive,
		Passive
	}

	public enum SMRenderMode : byte
	{
		Overlay,
		Camera
	}

	public enum SMStyle : byte
	{
		Minimal,
		StatsOnly,
		Standard,
		Full
	}

	public enum SMTheme : byte
	{
		Default,
		Plain,
		Opaque,
		Oblique
	}

	internal enum SMViewInvalidationType : byte
	{
		All,
		Style,
		Layout
	}
}
