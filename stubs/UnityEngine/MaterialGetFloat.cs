// Stand-in for UnityEngine's Material.GetFloat (engine not available here), for tests reading what a shader was given.
namespace UnityEngine
{
	public partial class Material
	{
		public float GetFloat(string name)
		{
			return floats.TryGetValue(name, out float value) ? value : 0f;
		}
	}
}
