/*
 * Creates Message rows under this transform. Each method instantiates the prefab and sets its
 * fields before the new message's Start reads them. Multiplier messages go first, larger, last
 * 9999 seconds and flash in the score colour. Normal messages take a given sibling index.
 * Sub-messages are smaller and keep their parent alive.
 */
using UnityEngine;
using UnityEngine.UI;

public class Messages : MonoBehaviour 
{
	public GameObject	prefabMessage;

	private void Start()
	{
	
	}

	private void Update()
	{
		
	}

	public Message NewMultiplierMessage(string text, int points)
	{
		GameObject go = Instantiate(prefabMessage, transform, false);
		Message message = go.GetComponent<Message> ();

		message.transform.SetSiblingIndex (0);

		message.text = text;
		message.points = points;
		message.size = 1.25f;
		message.timeToLive = 9999.0f;
		message.flashColor = message.labelScore.color;

		return message;
	}

	public Message NewMessage(int messageIndex, string text, int points)
	{
		GameObject go = Instantiate(prefabMessage, transform, false);
		Message message = go.GetComponent<Message> ();

		message.transform.SetSiblingIndex (messageIndex);

		message.text = text;
		message.points = points;

		return message;
	}

	public Message NewSubMessage(Message parentMessage, int messageIndex, string text, int points)
	{
		GameObject go = Instantiate(prefabMessage, transform, false);
		Message message = go.GetComponent<Message> ();

		message.text = text;
		message.points = points;
		message.size = 0.75f;

		message.parentMessage = parentMessage;
		// Sibling order sets the position in the layout. A parent at index 2 with messageIndex 1
		// puts the child at index 3.
		message.transform.SetSiblingIndex (parentMessage.transform.GetSiblingIndex () + messageIndex);

		return message;
	}
}
