/*
 * In Awake, destroys every listed component when the current quality level is outside the
 * inclusive range from minimumQualityLevel to maximumQualityLevel.
 */
using UnityEngine;

public class GameEngineDestroyComponentsOnQuality : MonoBehaviour
{
	public GameEngineQuality.QualityLevel minimumQualityLevel;
	public GameEngineQuality.QualityLevel maximumQualityLevel = GameEngineQuality.QualityLevel.High;
	public Component[] components;

	public void Awake() {
		int qualityLevel = GameEngineSingleton<GameEngineQuality>.Instance.GetQualityLevel();

		// The enum values are compared as ints. For example, with min 1 and max 2, the components
		// stay at levels 1 and 2 and are destroyed at 0 or 3.
		if((int)minimumQualityLevel > qualityLevel) {
			foreach(Component component in components) {
				Destroy(component);
			}
		} else 
		if((int)maximumQualityLevel < qualityLevel) {
			foreach(Component component in components) {
				Destroy(component);
			}
		}
	}
}
