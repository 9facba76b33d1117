/*
 * Sets each sorted sprite's local z from its local y, and can reorder the hierarchy to match.
 */
using UnityEngine;
using System.Linq;

public class SortedSprite : MonoBehaviour
{
	public float verticalAdjust;
}

public class SpriteSorter : MonoBehaviour
{
	public float spacing = 1;
	public float startZ;
	public bool reorderHierarchy;
	SortedSprite[] spriteArray;
	
	public void FindAll() {
		spriteArray					= GetComponentsInChildren<SortedSprite>();
	}
	
	public void Sort() {
		FindAll();
		// Lower y plus verticalAdjust always gets the lower z. From startZ 0, y values 5, -2, 3
		// get z 2, 0, 1 with spacing 1, and z 0, -2, -1 with spacing -1.
		spriteArray					= spriteArray.OrderBy(x => x.transform.localPosition.y + x.verticalAdjust).ToArray();
		if (spacing < 0)
			spriteArray				= spriteArray.Reverse().ToArray();
		
		int siblingIndex			= transform.childCount - spriteArray.Length;
		float positionValue			= startZ;
		
		foreach (SortedSprite sprite in spriteArray)
		{	sprite.transform.SetZLocal(positionValue);
			positionValue			+= spacing;
			if (reorderHierarchy) {
				sprite.transform.SetSiblingIndex(siblingIndex);
				siblingIndex++;
			}
		}	
	}
	
	public void Reset() {
		FindAll();
		foreach (SortedSprite sprite in spriteArray)
			sprite.transform.SetZLocal(0);
	}
}
