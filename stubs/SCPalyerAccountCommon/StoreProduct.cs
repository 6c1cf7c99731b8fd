// Stand-in for the SCPalyerAccountCommon library: StoreProduct, only the target of a using alias.
namespace SCPalyerAccountCommon
{
	public class StoreProduct { }
}
