using UnityEngine;

/// <summary>
/// A path laid out in the editor: world positions from start to end.
/// </summary>
public class EditorPathCreator : MonoBehaviour
{
	public Vector3[] points;
}
