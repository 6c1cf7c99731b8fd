/*
 * Fades a CanvasGroup in after a delay. Alpha is reset to zero on enable, the delay counts down
 * each frame, and alpha then eases toward one.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialText : MonoBehaviour
{
	public	float			fadeInDelay	= 0.0f;
	public Text				labelText = null;
	public CanvasGroup		canvasGroup = null;
	public Image			backgroundImage = null;
	
	public void OnEnable()
	{
		canvasGroup = GetComponent<CanvasGroup>();
		canvasGroup.alpha = 0.0f;
	}
	
	public void Update()
	{
		if (fadeInDelay > 0.0f)
		{
			fadeInDelay -= Time.deltaTime;
			if (fadeInDelay < 0.0f)
			{
				// Clamping to exactly zero matters because the fade below starts only on equality
				// with zero.
				fadeInDelay = 0.0f;
			}
		}
		
		if (fadeInDelay == 0.0f)
		{
			canvasGroup.alpha = Mathf.Lerp(canvasGroup.alpha, 1.0f, Time.deltaTime);
		}
	}
}
