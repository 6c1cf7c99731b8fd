// Stand-in for the Facebook SDK (Facebook.Unity): the game only names the namespace; the SDK is not available.
namespace Facebook.Unity
{
	internal static class FacebookPlaceholder { }
}
