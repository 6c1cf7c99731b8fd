/// <summary>
/// Values of Stick.trick, which holds the Stick.AnimationState of the running trick as an int.
/// </summary>
public static class stateTrick
{
	public const int None = (int)Stick.AnimationState.None;
}
