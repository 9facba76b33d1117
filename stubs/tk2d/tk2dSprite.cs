// Stand-in for 2D Toolkit's tk2dSprite (library not available here): a sprite whose mesh is its definition's quad, scaled.
using UnityEngine;

public class tk2dSprite : tk2dBaseSprite
{
	// The mesh positions as last built (empty while nothing is shown).
	Vector3[] meshPositions = new Vector3[0];

	public int GetNumVertices()
	{
		tk2dSpriteDefinition def = CurrentSprite;
		return def == null ? 0 : def.positions.Length;
	}

	protected override void UpdateVertices()
	{
		int count = GetNumVertices();
		meshPositions = new Vector3[count];
		if (count == 0)
			return;
		tk2dSpriteDefinition def = CurrentSprite;
		SetPositions(meshPositions, new Vector3[def.normals.Length], new Vector4[def.tangents.Length]);
	}

	protected virtual void SetPositions(Vector3[] positions, Vector3[] normals, Vector4[] tangents)
	{
		tk2dSpriteDefinition def = CurrentSprite;
		for (int i = 0; i < positions.Length; i++)
			positions[i] = Vector3.Scale(def.positions[i], _scale);
		def.normals.CopyTo(normals, 0);
		def.tangents.CopyTo(tangents, 0);
	}
}
