// Stand-in for the RageSpline vector-shape library (not available here): the shape keeps its fill colour and draws nothing.
// Its interface fragments (ISpline*.cs, IRageTriangulator) stand in src/.
using UnityEngine;

public partial class RageSpline : MonoBehaviour
{
	public Color fillColor1 = Color.white;

	// Rebuilds the shape's mesh in the library; nothing is drawn here.
	public void RefreshMesh()
	{
	}
}

public partial class Spline
{
	public enum OutlineType { None, Loop, Free }

	public enum CornerType { Default, Beak }
}
