/// <summary>
/// Limits for disconnect refunds: minimum seconds played, and caps on consecutive and total
/// refunds.
/// </summary>
public class PlayerAccountTitleDataGameConfigurationDisconnectRefunds {

    public float MinSecondsPlayed;
    public int MaxConsecutiveRefunds;
    public int MaxTotalRefunds;

}
