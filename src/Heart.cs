/*
 * A component whose only method, Start, does nothing.
 */
using UnityEngine;

public class Heart : MonoBehaviour 
{
	void Start ()
    {
		
	}
}
