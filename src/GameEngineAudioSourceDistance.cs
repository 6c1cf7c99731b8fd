/*
 * Sets an AudioSource's volume every frame from distance, measured to the main camera, to a target
 * transform, or to the world origin when no target is set. Start makes the source fully 2D, so
 * Unity's own 3D rolloff does not also lower the volume.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class GameEngineAudioSourceDistance : MonoBehaviour {
	public float volume;
	public bool useMainCameraAsTarget;
	public Transform target;
	public float minDistance;
	public float maxDistance;
	private AudioSource audioSource;
	private Camera mainCamera;

	void Start() {
		audioSource = GetComponent<AudioSource>();
		audioSource.spatialBlend = 0.0f; // fully 2D;
		mainCamera = Camera.main;
	}

	void Update() {
		if(audioSource != null) {
			float distance = 0;
			if(useMainCameraAsTarget) {
				// Uses the camera cached in Start, so a camera tagged MainCamera must exist when
				// Start runs.
				distance = Vector3.Distance(transform.position, mainCamera.transform.position);
			} else {
				if(target != null) {
					distance = Vector3.Distance(transform.position, target.position);
				} else {
					distance = Vector3.Distance(transform.position, Vector3.zero);
				}
			}
			// The distance-mapped factor is multiplied by the volume field and clamped to the 0–1
			// range.
			audioSource.volume = Mathf.Clamp01(GameEngineMath.ScaleValueInvertedWithSourceClamped(distance, minDistance, maxDistance, 1, 0f) * volume);
		}
	}
}
