// Stand-in for I2 Localization (I2.Loc): the game only names the namespace.
namespace I2.Loc
{
	internal static class I2LocPlaceholder { }
}
