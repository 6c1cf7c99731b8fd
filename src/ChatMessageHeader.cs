using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A section header in the HUD's chat list.
/// </summary>
public class ChatMessageHeader : MonoBehaviour
{
	public Text labelHeader;
}
