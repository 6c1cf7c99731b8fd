// Stand-in for TextMesh Pro (TMPro): the game only names the namespace.
namespace TMPro
{
	internal static class TMProPlaceholder { }
}
