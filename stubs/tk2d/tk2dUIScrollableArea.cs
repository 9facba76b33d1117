// Stand-in for 2D Toolkit's tk2dUIScrollableArea (library not available here): its content, background button and length (no scrolling).
using UnityEngine;

public class tk2dUIScrollableArea : MonoBehaviour
{
	public GameObject contentContainer;
	public tk2dUIItem backgroundUIItem;
	float contentLength;

	public float ContentLength
	{
		get { return contentLength; }
		set { contentLength = value; }
	}
}
