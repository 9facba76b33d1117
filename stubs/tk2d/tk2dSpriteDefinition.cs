// Stand-in for 2D Toolkit's tk2dSpriteDefinition (library not available here): one named sprite of a collection.
using UnityEngine;

public class tk2dSpriteDefinition
{
	public enum ColliderType { None, Mesh }
	public enum PhysicsEngine { Physics3D, Physics2D }

	public string name;
	public Vector3[] positions = new Vector3[0];
	public Vector3[] normals = new Vector3[0];
	public Vector4[] tangents = new Vector4[0];
	public ColliderType colliderType;
	public PhysicsEngine physicsEngine;
	public tk2dCollider2DData[] polygonCollider2D = new tk2dCollider2DData[0];

	// Host side: a quad of the given size (world units) whose origin sits on the anchor.
	public static tk2dSpriteDefinition HostQuad(string name, Vector2 size, tk2dBaseSprite.Anchor anchor = tk2dBaseSprite.Anchor.MiddleCenter)
	{
		float x = -((int)anchor % 3) * size.x / 2f, y = -((int)anchor / 3) * size.y / 2f;
		return new tk2dSpriteDefinition
		{
			name = name,
			positions = new[] { new Vector3(x, y, 0f), new Vector3(x + size.x, y, 0f), new Vector3(x, y + size.y, 0f), new Vector3(x + size.x, y + size.y, 0f) }
		};
	}
}

// One outline of a definition's 2D mesh collider.
public class tk2dCollider2DData
{
	public Vector2[] points = new Vector2[0];
}
