// Stand-in for the Prime31 plugins (Prime31): the game only names the namespace.
namespace Prime31
{
	internal static class Prime31Placeholder { }
}
