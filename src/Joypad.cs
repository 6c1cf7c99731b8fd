using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's controls in a level: the on-screen sticks (left = steer and push, right = ollie
/// and tricks, with the trick icons around it) and a game pad. Each frame the JoypadData reads
/// touches, axes and buttons and moves the stick knobs; the game reads and resets the input here.
/// </summary>
public class Joypad : MonoBehaviour
{
	public Canvas canvas;

	public GameObject joyBack;
	public GameObject joyFront;
	public GameObject joyBackR;
	public GameObject joyFrontR;
	public GameObject joyBackRButton3;

	[Header("Trick icons")]
	public Image imageUp;
	public Image imageUpRight;
	public Image imageRight;
	public Image imageDownRight;
	public Image imageDown;
	public Image imageDownLeft;
	public Image imageLeft;
	public Image imageUpLeft;

	public bool showControls = true;
	public bool showControlsRight = true;
	public bool showButton3 = true;
	public bool hasTouch = false;
	public bool ignoreInput = false;

	private JoypadData joypadData;

	#region Input

	public Vector2 joyL
	{
		get { return joypadData.joyL; }
		set { joypadData.joyL = value; }
	}

	public Vector2 joyR
	{
		get { return joypadData.joyR; }
		set { joypadData.joyR = value; }
	}

	public int button3
	{
		get { return joypadData.button3; }
		set { joypadData.button3 = value; }
	}

	public float buttonPressTime
	{
		get { return joypadData.buttonPressTime; }
	}

	public bool trickWithJoypad
	{
		get { return joypadData.trickWithJoypad; }
	}
	#endregion

	void Awake()
	{
		joypadData = new JoypadData();
		joypadData.joypadVisuals = this;
		joypadData.indexPlayer = 0;
	}

	void Start()
	{
		hasTouch = GameEngineSingleton<GameEngineInput>.Instance.hasTouch;
	}

	void Update()
	{
		joypadData.UpdateData();
	}

	/// <summary>
	/// True while the button is held; with afterStart only from the second frame of holding on.
	/// </summary>
	public bool ButtonPush(int button, bool afterStart)
	{
		return afterStart ? joypadData.ButtonPushAfterStart(button) : joypadData.ButtonPush(button);
	}

	public bool ButtonPushEnd(int button)
	{
		return joypadData.ButtonPushEnd(button);
	}

	/// <summary>
	/// Button 0 resets all buttons. With resetSticks both sticks are let go as well.
	/// </summary>
	public void ButtonReset(int button, bool resetSticks)
	{
		joypadData.ButtonReset(button);

		if (resetSticks)
		{
			ResetSticks();
		}
	}

	public void Reset()
	{
		joypadData.Reset();
		ResetSticks();
	}

	void ResetSticks()
	{
		joypadData.joyL = Vector2.zero;
		joypadData.joyR = Vector2.zero;
		joypadData.runWithJoypad = false;
		joypadData.trickWithJoypad = false;

		if (joyFront != null && joyFrontR != null)
		{
			joyFront.GetComponent<RectTransform>().localPosition = Vector3.zero;
			joyFrontR.GetComponent<RectTransform>().localPosition = Vector3.zero;
		}
	}
}
