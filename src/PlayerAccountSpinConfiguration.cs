/*
 * Settings for one spin wheel. The constructor creates an empty Pies list, so Pies does not start
 * null.
 */
using System.Collections.Generic;

public class PlayerAccountSpinConfiguration {

	public int Target;
	public bool Premium;
	public bool CanSpin;
    public bool VideoSpinAvailable;

	public bool cancelled;

	public List<PlayerAccountSpinConfigurationPie> Pies;
	
	public PlayerAccountSpinConfiguration() {

		Pies = new List<PlayerAccountSpinConfigurationPie>();

	}
	
}
