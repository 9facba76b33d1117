// Stand-in for UnityEngine's PolygonCollider2D (engine not available here): the outline points tk2d sprites set.
namespace UnityEngine
{
	public partial class Collider2D : Behaviour
	{
	}

	public partial class PolygonCollider2D : Collider2D
	{
		public Vector2[] points = new Vector2[0];
	}
}
