// Stand-in for SimpleJSON's JSONData (library not available here): a string, number or bool leaf.
namespace SimpleJSON
{
	internal sealed class JSONData : JSONNode
	{
		private readonly string text;

		// Strings hold their unescaped text, numbers their text as written, bools "true"/"false".
		internal JSONData(string aText)
		{
			text = aText;
		}

		public override string Value { get { return text; } }
	}
}
