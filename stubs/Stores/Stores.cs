// Stand-in for the stores plugin (Stores): the game only names the namespace.
namespace Stores
{
	internal static class StoresPlaceholder { }
}
