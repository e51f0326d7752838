// Stands in for the SimpleJson library: the game only imports its namespace and uses none of its types.
// A namespace shows in a referenced assembly only through a type in it, hence this empty internal class.
namespace SimpleJson
{
	internal static class NamespaceMarker
	{
	}
}
