// Stand-in for 2D Toolkit's tk2dSpriteCollectionData (library not available here): sprite definitions found by name.
using UnityEngine;

public class tk2dSpriteCollectionData : MonoBehaviour
{
	public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];

	// The instance in use (this stand-in has no platform variants).
	public tk2dSpriteCollectionData inst
	{
		get { return this; }
	}

	public int GetSpriteIdByName(string name, int defaultValue)
	{
		for (int i = 0; i < spriteDefinitions.Length; i++)
			if (spriteDefinitions[i] != null && spriteDefinitions[i].name == name)
				return i;
		return defaultValue;
	}
}

// How many texture pixels make one world unit.
public class tk2dSpriteCollectionSize
{
	public float pixelsPerMeter = 1f;

	public static tk2dSpriteCollectionSize PixelsPerMeter(float pixelsPerMeter)
	{
		return new tk2dSpriteCollectionSize { pixelsPerMeter = pixelsPerMeter };
	}
}
