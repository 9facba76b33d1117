/*
 * Holds serializable data for frame animations. A sequence has layers and named triggers, and each
 * layer has per-frame data: a symbol, a transform, a tint and an optional tween curve.
 */
using UnityEngine;

[System.Serializable]
public struct FateLibraryItemData
{
	public int id;
	public string name;
	public int frames;
	public Vector2 offset;
}

[System.Serializable]
public struct FateLayerData
{
	public string name;
	public int layerIndex;
	public FateFrameData[] frames;
	/// <summary>
	/// Besides its data, each layer holds references to a GameObject and a FateSprite.
	/// </summary>
	public GameObject gameObject;
	public FateSprite sprite;
}

public enum FateFrameLoopType
{
	SingleFrame,
	PlayOnce,
	Loop
};

[System.Serializable]
public struct FateFrameData
{
	public int symbolID;
	public int frameIndex;
	public FateFrameLoopType loop;
	public int firstFrame;
	public float alpha;
	
	public bool visible;
	public float x;
	public float y;
	public float scaleX;
	public float scaleY;
	public float skewX;
	public float skewY;
	public bool tint;
	public Color tintColor;
	public float tintPercent;
	public bool tween;
	public Vector2[] tweenCurve;
}

[System.Serializable]
public struct FateSequenceData
{
	public string name;
	public float fps;
	public float duration;
	public int frames;
	public FateLayerData[] layers;
	public FateTriggerData[] triggers;
}

[System.Serializable]
public struct FateTriggerData
{
	public string name;
	public int frameIndex;
}

/// <summary>
/// Numbers differ from FateFrameLoopType: Loop is 1 here, but 1 there is PlayOnce, so casting
/// between the two changes the meaning.
/// </summary>
public enum FateLoopType
{
	Once,
	Loop
};

public enum FateSpriteColorMode
{
	Normal,
	OverrideColor,
	OverrideAlpha,
	OverrideColorAndAlpha
}
