using UnityEngine;

/// <summary>
/// enables DepthBuffer for a camera
/// </summary>
[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class GameEngineCameraEnableDepthBuffer : MonoBehaviour {

	/// <summary>
	/// An existing non-None depth mode is kept, in edit mode as well.
	/// </summary>
	void Start () {
		if (GetComponent<Camera>().depthTextureMode == DepthTextureMode.None) {
			GetComponent<Camera>().depthTextureMode = DepthTextureMode.Depth;
		}
	}
}
