// Stand-in for SimpleJSON's placeholder for an absent node (library not available here): compares equal to null.
namespace SimpleJSON
{
	internal sealed class JSONMissing : JSONNode
	{
		internal static readonly JSONMissing Instance = new JSONMissing();

		private JSONMissing()
		{
		}
	}
}
