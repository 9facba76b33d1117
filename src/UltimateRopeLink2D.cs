/*
 * Unity component whose only data is one public, Inspector-editable boolean flag.
 */
using UnityEngine;

public class UltimateRopeLink2D : MonoBehaviour
{
	public bool ExtensibleKinematic;
}
