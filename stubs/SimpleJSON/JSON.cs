// Stand-in for SimpleJSON's JSON entry point (library not available here); parsing is done by System.Text.Json.
namespace SimpleJSON
{
	public static class JSON
	{
		public static JSONNode Parse(string aJSON)
		{
			return JSONNode.Parse(aJSON);
		}
	}
}
