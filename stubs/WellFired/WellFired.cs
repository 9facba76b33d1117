// Stand-in for the WellFired library (not available here): the game names its namespace in a using line but uses none
// of its types, and a namespace exists in another assembly only through a type, so it holds one marker.
namespace WellFired
{
	static class NamespaceMarker
	{
	}
}
