// Stand-in for FullSerializer (JSON serializer): the game only names the namespace.
namespace FullSerializer
{
	internal static class FullSerializerPlaceholder { }
}
