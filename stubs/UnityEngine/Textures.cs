// Stand-in for UnityEngine's Texture2D pixels, RenderTexture and a camera's target texture (engine not available here):
// nothing is drawn; a render texture holds the colour it was last cleared to, and reading it copies that colour.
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

		// Takes the size from a PNG's header; the picture itself is not decoded.
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G')
				return false;
			width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
			height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
			pixels = null;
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
