/// <summary>
/// An int kept encrypted in memory (XOR with a key of its own), so a memory scanner does not find
/// the plain score.
/// </summary>
public class GameEngineValueSecure
{
	private static System.Random random = new System.Random();

	private int key;
	private int encryptedValue;

	public GameEngineValueSecure()
	{
		key = random.Next(int.MinValue, int.MaxValue);
		Value = 0;
	}

	public int Value
	{
		get { return encryptedValue ^ key; }
		set { encryptedValue = value ^ key; }
	}

	public override string ToString()
	{
		return Value.ToString();
	}
}
