// Stand-in for 2D Toolkit's tk2dSpriteFromTexture (library not available here): makes the sprite on its object show one texture.
using UnityEngine;

[RequireComponent(typeof(tk2dSprite))]
public class tk2dSpriteFromTexture : MonoBehaviour
{
	public Texture texture;
	public tk2dSpriteCollectionSize spriteCollectionSize = tk2dSpriteCollectionSize.PixelsPerMeter(1f);
	public tk2dBaseSprite.Anchor anchor = tk2dBaseSprite.Anchor.MiddleCenter;

	public void Create(tk2dSpriteCollectionSize spriteCollectionSize, Texture texture, tk2dBaseSprite.Anchor anchor)
	{
		this.spriteCollectionSize = spriteCollectionSize;
		this.texture = texture;
		this.anchor = anchor;
		ForceBuild();
	}

	// Rebuilds the one-sprite collection (kept on this object) from the texture's size and shows it.
	public void ForceBuild()
	{
		if (texture == null)
			return;
		tk2dSpriteCollectionData collection = GetComponent<tk2dSpriteCollectionData>();
		if (collection == null)
			collection = gameObject.AddComponent<tk2dSpriteCollectionData>();
		float ppm = spriteCollectionSize.pixelsPerMeter;
		collection.spriteDefinitions = new[] { tk2dSpriteDefinition.HostQuad(texture.name, new Vector2(texture.width / ppm, texture.height / ppm), anchor) };
		GetComponent<tk2dSprite>().SetSprite(collection, 0);
	}
}
