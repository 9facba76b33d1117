// Stand-in for UnityEngine's TextAsset constructors (engine not available here); tests make animation text with them.
using System.Text;

namespace UnityEngine
{
	public partial class TextAsset
	{
		public TextAsset()
		{
		}

		public TextAsset(string text)
		{
			bytes = Encoding.UTF8.GetBytes(text);
		}
	}
}
