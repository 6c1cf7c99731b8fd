/*
 * Trigger volume that moves the audio mixer to a mood snapshot on entry and back to the Default
 * snapshot on exit, each over 0.5 seconds. Entry sets reverbLevel to 0 and cancels any pending
 * ReverbDone. Exit schedules ReverbDone to drop reverbLevel to -80 once the transition is over.
 */
using UnityEngine;
using UnityEngine.Audio;

public class MoodArea : MonoBehaviour 
{
	public float startDB = -5;

	public AudioMixer 			audioMixer;
	public AudioMixerSnapshot 	audioSnapshot;
	private AudioMixerSnapshot	defaultSnapshot;

	private bool isMoodActive = false;

	public void Awake()
	{
		// make the trigger check mesh invisible
		this.GetComponent<MeshRenderer>().enabled = false;
		defaultSnapshot = audioMixer.FindSnapshot("Default");
	}

	public void OnTriggerEnter(Collider collider)
	{
		// isMoodActive ignores repeated enters and exits, such as those caused by several
		// colliders.
		if(isMoodActive)
			return;

		isMoodActive = true;
			
		// stop/reset before restarting
		this.CancelInvoke("ReverbDone");

		audioMixer.SetFloat("reverbLevel", 0);
		audioSnapshot.TransitionTo(0.5f);
	}

	public void OnTriggerExit(Collider collider)
	{
		if(!isMoodActive)
			return;

		this.Invoke("ReverbDone", 0.5f);
		isMoodActive = false;

		defaultSnapshot.TransitionTo(0.5f);
	}

	public void ReverbDone()
	{
		audioMixer.SetFloat("reverbLevel", -80);
	}
}
