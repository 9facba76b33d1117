// Stand-in for the namespaces of 2D Toolkit (library not available here) that the scripts name in using lines; nothing in them is used.
namespace tk2dUI
{
	// Keeps the namespace visible to the game's assembly.
	internal static class NamespaceMarker
	{
	}
}

namespace tk2dRuntime.TileMap
{
	// Keeps the namespace visible to the game's assembly.
	internal static class NamespaceMarker
	{
	}
}
