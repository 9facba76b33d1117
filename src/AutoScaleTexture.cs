using UnityEngine;

/// <summary>
/// Scales a tk2d sprite so its bounds match originalWidth by originalHeight in world units.
/// </summary>
public class AutoScaleTexture : MonoBehaviour
{
	public float originalWidth = 0f;
	public float originalHeight = 0f;
	public bool  ScaleOnStart = true;
	
	// Use this for initialization
	void Start()
	{
		// With the defaults of zero the sprite collapses to zero size, so set the dimensions
		// before Start.
		if(ScaleOnStart)
			ScaleTexture(originalWidth, originalHeight);
	}
	public void ScaleTexture()
	{
		ScaleTexture(originalWidth, originalHeight);
	}
	
	//original width and height
	public void ScaleTexture(float oW, float oH)
	{
		tk2dSprite tk = gameObject.GetComponent<tk2dSprite>();
		//remove scale
		tk.scale = new Vector3(1, 1, 1);
		
		//get new scale
		float scaleX = oW / tk.GetBounds().size.x;
		// E.g. 200 wanted over 50 native gives scale 4; a zero-size sprite bounds would divide by
		// zero.
		float scaleY = oH / tk.GetBounds().size.y;
		
		//reapply scale
		tk.scale = new Vector3(scaleX, scaleY, 1);
	}
	
	public void RevertTexture()
	{
		tk2dSprite tk = gameObject.GetComponent<tk2dSprite>();
		//remove scale
		tk.scale = new Vector3(1, 1, 1);
		return;
	}
}
