/// <summary>
/// Plain data pairing a minimum rank with a reward string and text.
/// </summary>
public class VideoReward
{
    public int			MinRank;
    public string		Reward;
    public string	 	Text;
}
