/*
 * Runs pending fill checks after its camera renders, then clears both flags so each runs once.
 */
using UnityEngine;

public class CheckAuroraPixels : MonoBehaviour
{
	void OnPostRender  () 
	{
		if (checkBase)
			AuroraPaint.CheckPercentComplete(true, Vector3.zero);

		if (checkCurrent)
			AuroraPaint.CheckPercentComplete(false, Vector3.zero);

		checkBase = checkCurrent = false;
	}

	public static bool checkBase;
	public static bool checkCurrent;
}
