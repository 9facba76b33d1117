// Stand-in for 2D Toolkit's tk2dSlicedSprite (library not available here): a sprite stretched to its dimensions.
using UnityEngine;

public class tk2dSlicedSprite : tk2dBaseSprite
{
	Vector2 _dimensions;

	// Size in pixels.
	public Vector2 dimensions
	{
		get { return _dimensions; }
		set { _dimensions = value; }
	}
}
