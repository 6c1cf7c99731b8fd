// Stand-in for the ad SDK (Ads): the game only names the namespace.
namespace Ads
{
	internal static class AdsPlaceholder { }
}
