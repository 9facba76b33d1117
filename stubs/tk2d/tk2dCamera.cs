// Stand-in for 2D Toolkit's tk2dCamera (library not available here): the native resolution and the camera it drives.
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class tk2dCamera : MonoBehaviour
{
	// The game's scenes are authored at 2048 x 1536.
	public int nativeResolutionWidth = 2048;
	public int nativeResolutionHeight = 1536;

	public Camera ScreenCamera
	{
		get { return GetComponent<Camera>(); }
	}
}
