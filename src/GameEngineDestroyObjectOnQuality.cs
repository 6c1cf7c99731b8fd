/*
 * In Awake, removes this GameObject when the quality level is outside the inclusive min–max range,
 * deactivating it if justDisable is set and destroying it otherwise.
 */
using UnityEngine;

public class GameEngineDestroyObjectOnQuality : MonoBehaviour
{
	public GameEngineQuality.QualityLevel minimumQualityLevel;
	public GameEngineQuality.QualityLevel maximumQualityLevel = GameEngineQuality.QualityLevel.High;

	public bool justDisable;

	public void Awake() {
		int qualityLevel = GameEngineSingleton<GameEngineQuality>.Instance.GetQualityLevel();

		// Falling below the minimum and rising above the maximum lead to the same action; only the
		// range test differs.
		if((int)minimumQualityLevel > qualityLevel) {
			if(justDisable) {
				this.gameObject.SetActive(false);
			} else {
				Destroy(this.gameObject);
			}
		} else 
		if((int)maximumQualityLevel < qualityLevel) {
			if(justDisable) {
				this.gameObject.SetActive(false);
			} else {
				Destroy(this.gameObject);
			}
		}
	}
}
