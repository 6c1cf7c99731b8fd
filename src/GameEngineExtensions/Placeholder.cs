namespace GameEngineExtensions
{
	/// <summary>
	/// Keeps the namespace in the build; the panels import it but use none of its types.
	/// </summary>
	internal class Placeholder
	{
	}
}
