// Stand-in for UnityEngine's Texture2D pixels, RenderTexture and a camera's target texture (engine not available here):
// nothing is drawn; a render texture holds the colour it was last cleared to, and reading it copies that colour.
// LoadImage decodes PNG and JPEG through the StbImageSharp package.
using StbImageSharp;

namespace UnityEngine
{
	public enum TextureFormat { RGB24, RGBA32, ARGB32 }

	public enum TextureWrapMode { Repeat, Clamp }

	public enum RenderTextureFormat { ARGB32 }

	public partial class Texture
	{
		public TextureWrapMode wrapMode;
	}

	public partial class Texture2D
	{
		// Every pixel is fill until one region differs; then pixels holds them all (row by row from the bottom).
		Color fill = Color.clear;
		Color[] pixels;

		public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height)
		{
		}

		// Decodes the picture (PNG or JPEG) into the texture's size and pixels, rows from the bottom; false, and the texture
		// unchanged, if it cannot be decoded.
		public bool LoadImage(byte[] data)
		{
			ImageResult image;
			try
			{
				image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
			}
			catch (System.Exception)
			{
				return false;
			}
			width = image.Width;
			height = image.Height;
			pixels = new Color[width * height];
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
				{
					int i = ((height - 1 - y) * width + x) * 4;
					pixels[y * width + x] = new Color(image.Data[i] / 255f, image.Data[i + 1] / 255f, image.Data[i + 2] / 255f, image.Data[i + 3] / 255f);
				}
			return true;
		}

		public Color GetPixel(int x, int y)
		{
			if (pixels == null || width == 0 || height == 0)
				return fill;
			x = Mathf.Clamp(x, 0, width - 1);
			y = Mathf.Clamp(y, 0, height - 1);
			return pixels[y * width + x];
		}

		// Copies the region of the active render texture to (destX, destY).
		public void ReadPixels(Rect source, int destX, int destY)
		{
			Color c = RenderTexture.active != null ? RenderTexture.active.content : Color.black;
			int w = (int)source.width, h = (int)source.height;
			if (destX <= 0 && destY <= 0 && destX + w >= width && destY + h >= height)
			{
				fill = c;
				pixels = null;
				return;
			}
			if (pixels == null)
			{
				pixels = new Color[width * height];
				for (int i = 0; i < pixels.Length; i++)
					pixels[i] = fill;
			}
			for (int y = Mathf.Max(destY, 0); y < Mathf.Min(destY + h, height); y++)
				for (int x = Mathf.Max(destX, 0); x < Mathf.Min(destX + w, width); x++)
					pixels[y * width + x] = c;
		}

		public void Apply()
		{
		}
	}

	public partial class RenderTexture : Texture
	{
		static RenderTexture activeTexture;
		public bool autoGenerateMips = true;
		public bool useMipMap;
		public bool isPowerOfTwo;
		internal Color content = Color.clear;

		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
		}

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth)
		{
		}

		static RenderTexture()
		{
			EngineHost.OnReset += () => activeTexture = null;
		}

		public static RenderTexture active
		{
			get { return activeTexture; }
			set { activeTexture = value; }
		}

		public bool Create()
		{
			return true;
		}

		public void Release()
		{
			content = Color.clear;
		}
	}

	public partial class Camera
	{
		public RenderTexture targetTexture;

		// Draws nothing.
		public void Render()
		{
		}
	}
}
