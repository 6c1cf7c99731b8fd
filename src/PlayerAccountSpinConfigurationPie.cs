/// <summary>
/// One wheel segment: a type string and an integer value.
/// </summary>
public class PlayerAccountSpinConfigurationPie {

	public string Type;
	public int Value;
	
}
