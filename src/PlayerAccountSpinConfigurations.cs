/// <summary>
/// Holds a free and a premium wheel configuration; only the premium one gets Premium set to true.
/// </summary>
public class PlayerAccountSpinConfigurations {

	public PlayerAccountSpinConfiguration Free;
	public PlayerAccountSpinConfiguration Premium;
	
	public PlayerAccountSpinConfigurations () {

		Free = new PlayerAccountSpinConfiguration ();
		Premium = new PlayerAccountSpinConfiguration ();
		Premium.Premium = true;

	}
	
}
