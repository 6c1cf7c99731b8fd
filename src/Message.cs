/*
 * One score message row. Start applies the text, points and size factor to the labels and layout,
 * collapses the reveal panel to width 0 and enlarges the score label. Each Update widens the panel
 * back over about a second and shrinks the score scale to 1. Once fully revealed, it counts
 * timeToLiveLeft down, fades height and alpha over the last closeTime seconds, then destroys
 * itself. A sub-message passes its renewed lifetime up to its parent.
 */
using UnityEngine;
using UnityEngine.UI;

public class Message : MonoBehaviour 
{
	[HideInInspector]
	public string		text = string.Empty;
	[HideInInspector]
	public int 			points;
	[HideInInspector]
	public float		size = 1.0f;

	public Text 		labelText, labelScore;
	public RectTransform 	panelReveal;

	private float 		revealTime;
	private float 		panelRevealWidth;

	private float 		_timeToLive = 1.25f;
	public float 		closeTime = 0.5f;
	[HideInInspector]
	public Message		parentMessage;

	public float 		timeToLive { get{return _timeToLive;} set{_timeToLive = value;} }
	public float 		timeToLiveLeft;

	public Color		flashColor;
	public float		flashTimer;
	private CanvasGroup	canvasGroup;
	private RectTransform rectTransform;
	private LayoutElement layoutElement;

	private float		initialHeight;

	private void Start()
	{
		labelText.text = text + " ";
		// A points value of -66666666 leaves the score label empty; any other value is shown as a
		// number.
		if(points == -66666666)
		{
			labelScore.text = string.Empty;
		}
		else
		{
			labelScore.text = points.ToString ();
		}

		// Font sizes are scaled and then truncated to int; size 0.75 turns 30 into 22.
		labelText.fontSize = (int)(labelText.fontSize * size);
		labelScore.fontSize = (int)(labelScore.fontSize * size);

		canvasGroup = GetComponent<CanvasGroup> ();
		layoutElement = GetComponent<LayoutElement> ();
		rectTransform = GetComponent<RectTransform> ();


		layoutElement.minHeight = (int)(layoutElement.minHeight * size);
		layoutElement.preferredHeight = (int)(layoutElement.preferredHeight * size);
		rectTransform.SetSizeWithCurrentAnchors (RectTransform.Axis.Vertical, rectTransform.rect.height*size);


		panelRevealWidth = panelReveal.rect.width;
		revealTime = 0.0f;
		panelReveal.SetSizeWithCurrentAnchors (RectTransform.Axis.Horizontal, 0.0f);
		labelScore.transform.localScale = new Vector3 (1.2f, 1.2f, 1.2f);
		timeToLiveLeft = timeToLive;
		// initialHeight is taken after scaling, so the close animation shrinks from the scaled
		// height.
		initialHeight = layoutElement.minHeight;

		// Restarts the parent's reveal at 0 and resets its remaining life to this message's
		// timeToLive, so the parent does not close before the child that has just appeared.
		if (parentMessage != null) 
		{
			parentMessage.revealTime = revealTime;
			parentMessage.timeToLiveLeft = timeToLive;
		}

		labelText.gameObject.SetActive (true);
		labelScore.gameObject.SetActive (true);
	}

	private void Update()
	{
		revealTime += Time.deltaTime;
		if (revealTime > 1.0f) 
		{
			revealTime = 1.0f;
		}

		// Required to update here to keep size in sync with score
		Vector3 scale = labelScore.transform.localScale;
		if (scale.x > 1.0f) 
		{
			scale.x -= Time.deltaTime;
			if (scale.x < 1.0f)
			{
				scale.x = 1.0f;
			}
			labelScore.transform.localScale = new Vector3 (scale.x, scale.x, scale.x);
		}

		// Interpolates from the current width toward the full width as t rises, so growth eases in
		// and reaches full width when revealTime is 1.
		float panelWidth = Mathf.Lerp (panelReveal.rect.width, panelRevealWidth, revealTime);
		panelReveal.SetSizeWithCurrentAnchors (RectTransform.Axis.Horizontal, panelWidth);

		if (revealTime >= 1.0f) 
		{
			timeToLiveLeft -= Time.deltaTime;

			// Over the last closeTime seconds, height and alpha fall linearly; with closeTime 0.5
			// and 0.25 left, both are at half.
			if (timeToLiveLeft <= closeTime) 
			{
				float height = Mathf.Lerp (0.0f, initialHeight, timeToLiveLeft / closeTime);
				layoutElement.minHeight = (int)height;
				layoutElement.preferredHeight = (int)height;

				rectTransform.SetSizeWithCurrentAnchors (RectTransform.Axis.Vertical, height);

				canvasGroup.alpha = Mathf.Lerp (0.0f, 1.0f, timeToLiveLeft / closeTime);

			}

			if (timeToLiveLeft <= 0.0f) 
			{
				Destroy (gameObject);
			}
		}

		// Color.clear turns flashing off. Otherwise the text pulses between white and flashColor,
		// and sin(8t) gives a period of about 0.79 seconds.
		if (flashColor != Color.clear)
		{
			flashTimer += Time.deltaTime;

			labelText.color = Color.Lerp (Color.white, flashColor, 0.5f + Mathf.Sin (flashTimer * 8.0f) * 0.5f);
		}
	}

	public void SetText(string text_)
	{
		text = text_ + " ";
		labelText.text = text;
	}

	public void AddPoints(int points_)
	{
		SetPoints (points + points_);
	}

	/// <summary>
	/// New points restart the score pop and the full lifetime, and pass the renewed lifetime on to
	/// the parent.
	/// </summary>
	public void SetPoints(int points_)
	{
		points = points_;
		labelScore.text = points.ToString (); 
		labelScore.transform.localScale = new Vector3 (1.2f, 1.2f, 1.2f);
		timeToLiveLeft = timeToLive;

		if (parentMessage != null) 
		{
			parentMessage.timeToLiveLeft = timeToLiveLeft;
		}
	}
}
