/// <summary>
/// Game-wide settings: disconnect refund limits, the double-coins pot cap, training time, and flags
/// that force the Facebook SDK on or off.
/// </summary>
public class PlayerAccountTitleDataGameConfiguration {

    public PlayerAccountTitleDataGameConfigurationDisconnectRefunds DisconnectRefunds;
    public int DoubleCoinsMaxPot;
    public int TrainingTime;
    public bool ForceFacebookSDKEnable;
    public bool ForceFacebookSDKDisable;
    public bool ForceFacebookSDKAndroidTVEnable;
    public bool ForceFacebookSDKAndroidTVDisable;

}
