using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This script is attached to our main UIScrollView objects.
/// It's sole purpose is to override any/all interactions with the scrollbars as we've hidden them.
/// </summary>


public class UIScrollViewHelper : MonoBehaviour
{
	private ScrollRect scrollRect;

	private void Awake()
	{
		scrollRect = GetComponent<ScrollRect>();
	}
	
	/// <summary>
	/// Runs in LateUpdate so the zero size is set after ScrollRect has resized the bars during the
	/// frame.
	/// </summary>
	private void LateUpdate()
	{
		if (scrollRect != null)
		{
			if (scrollRect.horizontalScrollbar != null)
			{
				// Written only when nonzero, so an unchanged bar isn't marked dirty every frame.
				if (scrollRect.horizontalScrollbar.size != 0f) scrollRect.horizontalScrollbar.size = 0f;
			}
			
			if (scrollRect.verticalScrollbar != null)
			{
				if (scrollRect.verticalScrollbar.size != 0f) scrollRect.verticalScrollbar.size = 0f;
			}
		}
	}
}
