/*
 * A tk2d sprite whose mesh, bounds and 2D polygon colliders are placed by a stored 2x2 matrix
 * (_mA, _mB, _mC, _mD), applied after the definition vertices are shifted by _offset, with y
 * flipped on output. The translation (_mX, _mY) goes to the transform's local position. Callers
 * push state through SetTransform, SetColor and UpdateSprite. UpdateSprite builds a frame's sprite
 * name from an item name and a zero-based frame index, may swap in an override sprite, and calls
 * SetSprite only when the collection or the name changes. GetScale and GetRotation read the stored
 * matrix back as a scale and an angle.
 */
using UnityEngine;

public class FateSprite : tk2dSprite  {
  [SerializeField][HideInInspector]
  public FateLayerData layerData;
  /// <summary>
  /// currentCollectionData and currentSpriteName hold the collection and name last passed to
  /// SetSprite; UpdateSprite compares against them to skip redundant calls.
  /// </summary>
  [SerializeField][HideInInspector]
  private tk2dSpriteCollectionData currentCollectionData = null;
  [SerializeField][HideInInspector]
  private string currentSpriteName = null;
  [SerializeField][HideInInspector]
  protected string _overrideSpriteName = null;
  [SerializeField]
  public FateSpriteColorMode colorMode;
  /// <summary>
  /// _mA to _mY hold the last SetTransform values. The four m entries form the matrix used by
  /// SetPositions, GetBounds and UpdateCollider, and _mX and _mY give the local position.
  /// </summary>
  [SerializeField][HideInInspector]
  private float _mA;
  [SerializeField][HideInInspector]
  private float _mB;
  [SerializeField][HideInInspector]
  private float _mC;
  [SerializeField][HideInInspector]
  private float _mD;
  [SerializeField][HideInInspector]
  private float _mX;
  [SerializeField][HideInInspector]
  private float _mY;

  /// <summary>
  /// This field is not serialized. Together with prevFrameIndex it remembers the last item and
  /// frame given to UpdateSprite, so the overrideSpriteName setter can draw them again.
  /// </summary>
  private string prevLibraryItemName = null;
  [SerializeField][HideInInspector]
  protected float _alpha = 1f;
  [SerializeField][HideInInspector]
  protected Vector2 _offset = Vector2.zero;
  /// <summary>
  /// -1 means no frame has been shown yet. UpdateSprite returns at once on a negative index, so
  /// setting overrideSpriteName before any frame only stores the name.
  /// </summary>
  private int prevFrameIndex = -1;

  /// <summary>
  /// A null or empty value turns substitution off, because UpdateSprite only substitutes a
  /// non-empty name.
  /// </summary>
  public string overrideSpriteName {
    set {
      _overrideSpriteName = value;
      // The last item and frame are drawn again at once; clearing the previous item name lets
      // them past the skip of an unchanged item and frame.
      string libraryItemName = prevLibraryItemName;
      prevLibraryItemName = null;
      UpdateSprite(currentCollectionData, libraryItemName, prevFrameIndex);
    }
    get {
      return _overrideSpriteName;
    }
  }

  #region public
  /// <summary>
  /// This property can only be written. It rewrites the color only when the value changes, and it
  /// keeps the existing RGB.
  /// </summary>
  public float alpha {
    set {
      if (_alpha != value) {
        _alpha = value;
        Color c = color;
        c.a = _alpha;
        color = c;
      }
    }
  }

  /// <summary>
  /// This only stores the value; it takes effect the next time SetPositions, GetBounds or
  /// UpdateCollider runs.
  /// </summary>
  public Vector2 offset {
    set {
      _offset = value;
    }
  }

  public void SetTransform (float mA, float mB, float mC, float mD, float mX, float mY) {
    // When all six values match the stored ones, nothing is rebuilt, so calling this every frame
    // with the same values is cheap.
    if (_mA != mA || _mB != mB || _mC != mC || _mD != mD || _mX != mX || _mY != mY) {
      _mA = mA;
      _mB = mB;
      _mC = mC;
      _mD = mD;
      _mX = mX;
      _mY = mY;
      // InitInstance runs first so that collectionInst is set before UpdateCollider indexes into
      // it.
      InitInstance();
      UpdateVertices();
      UpdateCollider();
      // mY is negated like the vertex y, so a positive mY moves the sprite down.
      transform.localPosition = new Vector3(_mX, -_mY, transform.localPosition.z);
    }
  }

	/// <summary>
	/// The tint blends white toward tintColor by tintPercent: red at 0.5 gives (1, 0.5, 0.5). The
	/// alpha setter keeps _alpha in step, and then the full color, including alpha a, replaces it.
	/// </summary>
	public void SetColor(float a, Color tintColor, float tintPercent) {
    alpha = a;
		var c = Color.Lerp(Color.white, tintColor, tintPercent);
		c.a = a;
		color = c;
	}

  public void UpdateSprite (tk2dSpriteCollectionData collectionData, string libraryItemName, int frameIndex) {
    if (collectionData == null) return;
    if (libraryItemName == null) return;
    if (frameIndex < 0) return;

    // Skipping an unchanged item and frame only happens while an override is set; without one, the
    // name comparison below avoids redundant SetSprite calls.
    if (_overrideSpriteName != null && _overrideSpriteName.Length > 0) {
      if (prevLibraryItemName == libraryItemName && prevFrameIndex == frameIndex) {
        return;
      }
    }

    // Frame indexes are zero-based, but the names are one-based with four digits: item "walk" at
    // frame 0 gives "walk-0001", and at frame 11 gives "walk-0012".
    string spriteName = libraryItemName + "-" + (frameIndex + 1).ToString("0000");
    prevLibraryItemName = libraryItemName;
    prevFrameIndex = frameIndex;

    // override sprite name
    if (_overrideSpriteName != null && _overrideSpriteName.Length > 0) {
      // The override replaces the name only when the computed frame name exists in this collection
      // (the id is not the -1 default); otherwise the frame's own sprite is kept.
      int spriteIndex = collectionData.GetSpriteIdByName(spriteName, -1);
      if (spriteIndex >= 0) {
        spriteName = _overrideSpriteName;
      }
    }

    if (currentCollectionData != collectionData || currentSpriteName != spriteName) {
      currentCollectionData = collectionData;
      currentSpriteName = spriteName;

      SetSprite(currentCollectionData, currentSpriteName);
    }
  }
  #endregion

  #region protected

  /// <summary>
  /// Each definition vertex is shifted by the offset (x minus, y plus) and then mapped to x' = x*mA
  /// - y*mC and y' = x*mB - y*mD, with y' negated. With mA = mD = 1 and mB = mC = 0, vertex (2, 3)
  /// gives y' = -3 and is stored as (2, 3), unchanged. z is scaled only by _scale.z. Normals and
  /// tangents are copied only when the array lengths match the definition.
  /// </summary>
  protected override void SetPositions (Vector3[] positions, Vector3[] normals, Vector4[] tangents) {
    tk2dSpriteDefinition def = collectionInst.spriteDefinitions[spriteId];
    int numVertices = GetNumVertices();
    for (int p = 0; p < numVertices; p++) {
      float x = def.positions[p].x - _offset.x;
      float y = def.positions[p].y + _offset.y;

      float xPrime = x * _mA - y * _mC;
      float yPrime = x * _mB - y * _mD;

      positions[p].x = xPrime;
      positions[p].y = -yPrime;
      positions[p].z = def.positions[p].z * _scale.z;
    }

    var numNormals = def.normals.Length;
    if (normals.Length == numNormals) {
      for (int p = 0; p < numNormals; p++) {
        normals[p] = def.normals[p];
      }
    }

    var numTangents = def.tangents.Length;
    if (tangents.Length == numTangents) {
      for (int p = 0; p < numTangents; p++) {
        tangents[p] = def.tangents[p];
      }
    }
  }

  /// <summary>
  /// Uses the same mapping as SetPositions, so the bounds match the drawn mesh. The first vertex
  /// sets the center so that the origin is not pulled into the box.
  /// </summary>
  public override Bounds GetBounds() {
    InitInstance();
    tk2dSpriteDefinition def = collectionInst.spriteDefinitions[_spriteId];
    var bounds = new Bounds();
    int numVertices = GetNumVertices();
    for (int p = 0; p < numVertices; p++) {
      float x = def.positions[p].x - _offset.x;
      float y = def.positions[p].y + _offset.y;

      float xPrime = x * _mA - y * _mC;
      float yPrime = x * _mB - y * _mD;

      if (p == 0) bounds.center = new Vector3(xPrime, -yPrime, def.positions[p].z * _scale.z);
      bounds.Encapsulate(new Vector3(xPrime, -yPrime, def.positions[p].z * _scale.z));
    }
    return bounds;
  }

  protected void InitInstance() {
    if (collectionInst == null && Collection != null)
      collectionInst = Collection.inst;
  }

  /// <summary>
  /// For Physics2D mesh colliders, each polygon's points are rewritten with the same mapping as the
  /// mesh. The first count polygons are enabled and any later ones are disabled.
  /// </summary>
  protected override void UpdateCollider() {
    base.UpdateCollider();
    tk2dSpriteDefinition def = collectionInst.spriteDefinitions[_spriteId];
    if (def.physicsEngine == tk2dSpriteDefinition.PhysicsEngine.Physics2D && def.colliderType == tk2dSpriteDefinition.ColliderType.Mesh) {
      int count = def.polygonCollider2D.Length;
      for (int i = 0; i < count; i++) {
        if (!polygonCollider2D[i].enabled) {
          polygonCollider2D[i].enabled = true;
        }
        Vector2[] points = def.polygonCollider2D[i].points;
        Vector2[] newPoints = new Vector2[points.Length];
        for (int j = 0; j < points.Length; j++) {
          float x = points[j].x - _offset.x;
          float y = points[j].y + _offset.y;

          float xPrime = x * _mA - y * _mC;
          float yPrime = x * _mB - y * _mD;

          newPoints[j].x = xPrime;
          newPoints[j].y = -yPrime;
        }
        polygonCollider2D[i].points = newPoints;
      }
      for (int i = count; i < polygonCollider2D.Count; i++) {
        if (polygonCollider2D[i].enabled) {
          polygonCollider2D[i].enabled = false;
        }
      }
    }
  }

  /// <summary>
  /// Each scale axis is the length of one matrix column: mA = 0 and mB = 2 give an x scale of 2.
  /// </summary>
  public Vector2 GetScale() {
    float x = Mathf.Sqrt( Mathf.Pow(_mA, 2) + Mathf.Pow(_mB, 2) );
    float y = Mathf.Sqrt( Mathf.Pow(_mC, 2) + Mathf.Pow(_mD, 2) );
    return new Vector2(x, y);
  }

  /// <summary>
  /// Takes the angle of the (mC, mD) column in degrees, subtracts 90 and flips the sign. The
  /// identity (mC = 0, mD = 1) gives atan2 = 90 and returns 0; mC = -1, mD = 0 gives 180 and
  /// returns -90.
  /// </summary>
  public float GetRotation() {
    float r = (180f / Mathf.PI) * Mathf.Atan2(_mD, _mC) - 90;
    return -r;
  }
  #endregion
}
