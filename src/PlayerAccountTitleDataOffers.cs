/// <summary>
/// Holds only the delay for switching offer buttons.
/// </summary>
public class PlayerAccountTitleDataOffers {
	public int OfferButtonSwitchDelay;
}
