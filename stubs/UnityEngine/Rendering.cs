// Stand-in for UnityEngine's renderers, materials, shaders, meshes and GL (engine not available here): values are kept, nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Shader : Object
	{
	}

	public partial class Material : Object
	{
		public Shader shader;
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		// The renderer whose own copy this is (see Renderer.material).
		internal int ownerRenderer;

		internal Material()
		{
		}

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			colors = new Dictionary<string, Color>(source.colors);
			floats = new Dictionary<string, float>(source.floats);
			textures = new Dictionary<string, Texture>(source.textures);
		}

		public Color color
		{
			get { return colors.TryGetValue("_Color", out Color c) ? c : Color.white; }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return textures.TryGetValue("_MainTex", out Texture t) ? t : null; }
			set { SetTexture("_MainTex", value); }
		}

		public void SetColor(string name, Color value)
		{
			colors[name] = value;
		}

		public void SetFloat(string name, float value)
		{
			floats[name] = value;
		}

		public void SetTexture(string name, Texture value)
		{
			textures[name] = value;
		}
	}

	public partial class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];

		// The box around the vertices, in the mesh's own space.
		public Bounds bounds
		{
			get
			{
				if (vertices.Length == 0)
					return new Bounds(Vector3.zero, Vector3.zero);
				Bounds b = new Bounds(vertices[0], Vector3.zero);
				foreach (Vector3 v in vertices)
					b.Encapsulate(v);
				return b;
			}
		}
	}

	public partial class MeshFilter : Component
	{
		public Mesh sharedMesh;

		public Mesh mesh
		{
			get { return sharedMesh ?? (sharedMesh = new Mesh()); }
			set { sharedMesh = value; }
		}
	}

	public partial class Renderer : Component
	{
		public bool enabled = true;
		Material sharedMaterialValue;

		public Material sharedMaterial
		{
			get { return sharedMaterialValue; }
			set { sharedMaterialValue = value; }
		}

		// The renderer's own copy of its material, made on first use as Unity does, so changing it touches no other renderer.
		public Material material
		{
			get
			{
				if (sharedMaterialValue == null || sharedMaterialValue.ownerRenderer != GetInstanceID())
				{
					Material own = sharedMaterialValue == null ? new Material() : new Material(sharedMaterialValue);
					own.name = (sharedMaterialValue == null ? "Default-Material" : sharedMaterialValue.name) + " (Instance)";
					own.ownerRenderer = GetInstanceID();
					sharedMaterialValue = own;
				}
				return sharedMaterialValue;
			}
			set { sharedMaterialValue = value; }
		}

		// World-space box around the object's mesh (its MeshFilter), or an empty box at its position.
		public Bounds bounds
		{
			get
			{
				MeshFilter filter = GetComponent<MeshFilter>();
				Vector3 p = transform.position;
				if (filter == null || filter.sharedMesh == null || filter.sharedMesh.vertices.Length == 0)
					return new Bounds(p, Vector3.zero);
				Bounds local = filter.sharedMesh.bounds;
				Matrix4x4 m = transform.localToWorldMatrix;
				Bounds world = new Bounds(m.MultiplyPoint3x4(local.min), Vector3.zero);
				for (int i = 0; i < 8; i++)
				{
					Vector3 corner = new Vector3((i & 1) == 0 ? local.min.x : local.max.x, (i & 2) == 0 ? local.min.y : local.max.y, (i & 4) == 0 ? local.min.z : local.max.z);
					world.Encapsulate(m.MultiplyPoint3x4(corner));
				}
				return world;
			}
		}
	}

	public partial class MeshRenderer : Renderer
	{
	}

	public partial class SpriteRenderer : Renderer
	{
		public Color color = Color.white;
	}

	public static class GL
	{
		// Fills the active render texture with the colour (nothing else is drawn into it).
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor, float depth = 1f)
		{
			if (clearColor && RenderTexture.active != null)
				RenderTexture.active.content = backgroundColor;
		}
	}
}
