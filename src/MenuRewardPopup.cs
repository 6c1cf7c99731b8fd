/// <summary>
/// The reward popup of the menu manager (menuManager.menuRewardPopup): the GameEngineRewardPopup
/// as the game names it.
/// </summary>
public class MenuRewardPopup : GameEngineRewardPopup
{
}
