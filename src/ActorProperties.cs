/// <summary>
/// Byte constants used as keys for player name, inactive flag and user ID.
/// </summary>
public class ActorProperties
{
    public const byte PlayerName = 255;
    public const byte IsInactive = 254;
    public const byte UserId = 253;
}
