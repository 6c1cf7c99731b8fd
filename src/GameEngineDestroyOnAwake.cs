/*
 * Destroys its own GameObject in Awake, so the object is removed as soon as it is loaded or
 * instantiated.
 */
using UnityEngine;

public class GameEngineDestroyOnAwake : MonoBehaviour {

    public void Awake() {
        Destroy(this.gameObject);
    }
}
