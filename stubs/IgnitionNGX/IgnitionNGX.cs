// Stand-in for the IgnitionNGX plugin (IgnitionNGX): the game only names the namespace.
namespace IgnitionNGX
{
	internal static class IgnitionNGXPlaceholder { }
}
