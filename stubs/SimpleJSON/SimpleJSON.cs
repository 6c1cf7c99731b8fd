// Stand-in for SimpleJSON (JSON parser): the game only names the namespace.
namespace SimpleJSON
{
	internal static class SimpleJSONPlaceholder { }
}
