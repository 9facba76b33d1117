/*
 * On Awake, reads raw image bytes from a Resources text asset at path and decodes them into a
 * texture. It builds a tk2d sprite from that texture, then lets an AutoScaleTexture on the same
 * object rescale it if one is present.
 */
using UnityEngine;

public class BackgroundLoader : MonoBehaviour {
	public string path;
	public bool useMipMaps = false;
	public TextureFormat textureFormat = TextureFormat.RGB24;
	public tk2dBaseSprite.Anchor anchor = tk2dBaseSprite.Anchor.MiddleCenter;
	public float pixelsPerMeter = 1f;
	
	private void Awake() {
		if (string.IsNullOrEmpty(path)) {
			Debug.LogWarning(transform.name + " : BackgroundLoader path not set.");
		}
		else {
			LoadImage();
			// Scaling runs after loading so that it acts on the sprite just created.
			ScaleImage();
		}
	}
	
	private void LoadImage() {
		tk2dSpriteFromTexture sprite = gameObject.AddComponent<tk2dSpriteFromTexture>();
		TextAsset data = Resources.Load<TextAsset>(path);
		// The 1×1 size is only a starting size, because Texture2D.LoadImage resizes the texture to
		// the decoded image's dimensions.
		Texture2D texture = new Texture2D(1, 1, textureFormat, useMipMaps);
		texture.LoadImage(data.bytes);
		texture.wrapMode = TextureWrapMode.Clamp;
		sprite.Create(tk2dSpriteCollectionSize.PixelsPerMeter(pixelsPerMeter), texture, anchor);
		// Once decoded, the byte asset is no longer needed, so it is unloaded.
		Resources.UnloadAsset(data);
		data = null;
	}
	
	private void ScaleImage() {
		AutoScaleTexture autoScale = GetComponent<AutoScaleTexture>();
		if (autoScale != null) {
			autoScale.ScaleTexture();
		}
	}
}
