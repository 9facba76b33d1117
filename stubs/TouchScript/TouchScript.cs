// Stand-in for the TouchScript input library (not available here): the game names its namespaces TouchScript and
// TouchScript.Gestures in using lines but uses none of its types, and a namespace exists in another assembly only
// through a type, so each holds one marker.
namespace TouchScript
{
	static class NamespaceMarker
	{
	}
}

namespace TouchScript.Gestures
{
	static class NamespaceMarker
	{
	}
}
