// Stand-in for 2D Toolkit's tk2dBaseSprite (library not available here): the state every tk2d sprite keeps.
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public abstract class tk2dBaseSprite : MonoBehaviour
{
	public enum Anchor { LowerLeft, LowerCenter, LowerRight, MiddleLeft, MiddleCenter, MiddleRight, UpperLeft, UpperCenter, UpperRight }

	tk2dSpriteCollectionData collection;
	protected tk2dSpriteCollectionData collectionInst;
	// Index of the definition last found; a missing name leaves it (kept in range) because subclasses
	// index the collection's definitions with it.
	protected int _spriteId;
	protected Vector3 _scale = Vector3.one;
	protected Color _color = Color.white;
	protected List<PolygonCollider2D> polygonCollider2D = new List<PolygonCollider2D>();
	string spriteName;
	// The name asked for is not in the collection: the name is kept and nothing is shown.
	bool missing;

	public tk2dSpriteCollectionData Collection
	{
		get { return collection; }
	}

	// -1 while the sprite shows nothing.
	public int spriteId
	{
		get { return missing ? -1 : _spriteId; }
	}

	public Color color
	{
		get { return _color; }
		set { _color = value; }
	}

	public Vector3 scale
	{
		get { return _scale; }
		set
		{
			_scale = value;
			UpdateVertices();
		}
	}

	public bool FlipX
	{
		get { return _scale.x < 0f; }
		set { scale = new Vector3(value ? -Mathf.Abs(_scale.x) : Mathf.Abs(_scale.x), _scale.y, _scale.z); }
	}

	public bool FlipY
	{
		get { return _scale.y < 0f; }
		set { scale = new Vector3(_scale.x, value ? -Mathf.Abs(_scale.y) : Mathf.Abs(_scale.y), _scale.z); }
	}

	// The definition shown; for a missing name an empty one (no vertices) that carries the name.
	public tk2dSpriteDefinition CurrentSprite
	{
		get
		{
			if (collectionInst == null)
				return null;
			if (missing)
				return new tk2dSpriteDefinition { name = spriteName };
			return _spriteId < collectionInst.spriteDefinitions.Length ? collectionInst.spriteDefinitions[_spriteId] : null;
		}
	}

	public tk2dSpriteDefinition GetCurrentSpriteDef()
	{
		return CurrentSprite;
	}

	public void SetSprite(string name)
	{
		SetSprite(collection, name);
	}

	public void SetSprite(tk2dSpriteCollectionData newCollection, string name)
	{
		int id = newCollection == null ? -1 : newCollection.GetSpriteIdByName(name, -1);
		Show(newCollection, id, name);
	}

	public void SetSprite(tk2dSpriteCollectionData newCollection, int id)
	{
		bool found = newCollection != null && id >= 0 && id < newCollection.spriteDefinitions.Length;
		Show(newCollection, found ? id : -1, found ? newCollection.spriteDefinitions[id].name : null);
	}

	void Show(tk2dSpriteCollectionData newCollection, int id, string name)
	{
		collection = newCollection;
		collectionInst = newCollection == null ? null : newCollection.inst;
		spriteName = name;
		missing = id < 0;
		if (!missing)
			_spriteId = id;
		else if (collectionInst != null && _spriteId >= collectionInst.spriteDefinitions.Length)
			_spriteId = 0;
		UpdateVertices();
		UpdateCollider();
	}

	// Bounds of the shown definition in local space, scaled.
	public virtual Bounds GetBounds()
	{
		tk2dSpriteDefinition def = CurrentSprite;
		if (def == null || def.positions.Length == 0)
			return new Bounds();
		Bounds bounds = new Bounds(Vector3.Scale(def.positions[0], _scale), Vector3.zero);
		foreach (Vector3 p in def.positions)
			bounds.Encapsulate(Vector3.Scale(p, _scale));
		return bounds;
	}

	protected virtual void UpdateVertices()
	{
	}

	// Physics2D mesh definitions get one PolygonCollider2D per outline (added as needed); the rest are disabled.
	protected virtual void UpdateCollider()
	{
		tk2dSpriteDefinition def = CurrentSprite;
		int count = 0;
		if (def != null && def.physicsEngine == tk2dSpriteDefinition.PhysicsEngine.Physics2D && def.colliderType == tk2dSpriteDefinition.ColliderType.Mesh)
		{
			count = def.polygonCollider2D.Length;
			for (int i = 0; i < count; i++)
			{
				if (i == polygonCollider2D.Count)
					polygonCollider2D.Add(gameObject.AddComponent<PolygonCollider2D>());
				Vector2[] points = new Vector2[def.polygonCollider2D[i].points.Length];
				for (int j = 0; j < points.Length; j++)
					points[j] = Vector3.Scale(def.polygonCollider2D[i].points[j], _scale);
				polygonCollider2D[i].points = points;
				polygonCollider2D[i].enabled = true;
			}
		}
		for (int i = count; i < polygonCollider2D.Count; i++)
			polygonCollider2D[i].enabled = false;
	}
}
