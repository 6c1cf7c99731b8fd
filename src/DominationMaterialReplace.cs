using UnityEngine;

/// <summary>
/// In take-over modes every renderer using materialDominationReplace is given materialDomination,
/// which is then tinted in the team colours as ramps are taken.
/// </summary>
public class DominationMaterialReplace : MonoBehaviour
{
	public Material materialDomination;
	public Material materialDominationReplace;
}
