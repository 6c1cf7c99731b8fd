/*
 * Keeps one player's input: three button counters and two stick vectors, fed by gamepad axes and
 * buttons through GameEngineInput and, when joypadVisuals is set, by screen touches. Each
 * UpdateData call first ages release states and advances held counters. It then reads touches,
 * then sticks, then buttons, and last records which button was just released. The Button* query
 * methods only read the counters, so their answers reflect the latest UpdateData call. Touches on
 * the left half drive joyL; touches on the right half drive joyR and also press and release
 * button3.
 */
using UnityEngine;

public class JoypadData
{
	/// <summary>
	/// Button counter: 0 is idle and 1 marks the update a press begins. It counts up by one per
	/// UpdateData while held. It becomes -1 on the release update, then -2, -3 and -4 on the next
	/// updates before returning to 0.
	/// </summary>
	public int button1;

	public int button2;

	public int button3;

	public Vector2 joyL;

	public Vector2 joyR;

	/// <summary>
	/// Hold time shared by all three buttons. Each held button adds Game.deltaTime per update, so
	/// two held buttons make it grow twice as fast. It restarts at 0 whenever any counter reaches
	/// 1.
	/// </summary>
	public float buttonPressTime;

	/// <summary>
	/// With -1, UpdateData ages the counters but skips all touch, axis and button reading.
	/// </summary>
	public int indexPlayer;

	/// <summary>
	/// True when the current press came from a gamepad button or stick. Only then can letting go of
	/// the gamepad input end the press, so a button3 press started by a touch is not ended just
	/// because the stick is not held down.
	/// </summary>
	public bool pushStartWithJoypad;

	/// <summary>
	/// Set when the stick moved joyL last update, so one more pass runs after the stick centres and
	/// zeroes joyL instead of leaving the last value.
	/// </summary>
	public bool runWithJoypad;

	public bool trickWithJoypad;

	public Joypad joypadVisuals;

	public int lastButtonPushed;

	public float lastButtonPressTime;

	public float timeSinceLastButtonPushed;

	/// <summary>
	/// Finger steering the left stick, or -1 after it lifts; lets an ending touch outside the left
	/// area still release the stick.
	/// </summary>
	private int fingerIdLeft;

	private int fingerIdRight;

	/// <summary>
	/// Leaves the joypad flags, finger ids and indexPlayer unchanged.
	/// </summary>
	public void Reset()
	{
		button1 = (button2 = (button3 = 0));
		joyL.Set(0f, 0f);
		joyR.Set(0f, 0f);
		buttonPressTime = 0f;
		lastButtonPushed = 0;
		lastButtonPressTime = 0f;
		timeSinceLastButtonPushed = 0f;
	}

	public void UpdateData()
	{
		GameEngineInput instance = GameEngineSingleton<GameEngineInput>.Instance;
		if (joypadVisuals != null)
		{
			joypadVisuals.joyBack.SetActive(joypadVisuals.showControls && joypadVisuals.hasTouch && !GameEngineSingleton<GameEngineInput>.Instance.IsControllerConnected());
			joypadVisuals.joyBackR.SetActive(joypadVisuals.showControls && !joypadVisuals.showButton3 && joypadVisuals.showControlsRight);
			joypadVisuals.joyBackRButton3.SetActive(joypadVisuals.showControls && joypadVisuals.showButton3 && joypadVisuals.showControlsRight && joypadVisuals.hasTouch && !GameEngineSingleton<GameEngineInput>.Instance.IsControllerConnected());
			// Returning here also skips the aging below, so every counter keeps its value while
			// input is ignored.
			if (joypadVisuals.ignoreInput)
			{
				return;
			}
		}
		GameProfile profile = GameEngineSingleton<GameProfile>.Instance;
		// Aging runs before new input is read. A -1 set at the end of the previous update is
		// therefore seen by callers for one full update before it becomes -2.
		if (button1 <= -1)
		{
			ButtonResetInternal(1);
		}
		if (button2 <= -1)
		{
			ButtonResetInternal(2);
		}
		if (button3 <= -1)
		{
			ButtonResetInternal(3);
		}
		if (button1 >= 1)
		{
			button1++;
			buttonPressTime += Game.deltaTime;
		}
		if (button2 >= 1)
		{
			button2++;
			buttonPressTime += Game.deltaTime;
		}
		if (button3 >= 1)
		{
			button3++;
			buttonPressTime += Game.deltaTime;
		}
		if (indexPlayer == -1)
		{
			return;
		}
		if (joypadVisuals != null)
		{
			// Touches are applied before the gamepad axes, so an active stick overwrites what a
			// touch wrote into joyL or joyR this update.
			Touch[] touches = instance.touches;
			for (int i = 0; i < touches.Length; i++)
			{
				Touch touch = touches[i];
				HandleTouchInput(touch.position, touch.phase, touch.fingerId);
			}
		}
		// Runs when either axis leaves a tiny noise band or the stick was active last update. Each
		// axis under 0.2 snaps to zero, e.g. (0.15, 0.7) becomes (0, 0.7).
		if (Mathf.Abs(instance.GetAxis("Move Horizontal", indexPlayer)) > 0.01f || Mathf.Abs(instance.GetAxis("Move Vertical", indexPlayer)) > 0.01f || runWithJoypad)
		{
			joyL.x = instance.GetAxis("Move Horizontal", indexPlayer);
			joyL.y = instance.GetAxis("Move Vertical", indexPlayer);
			if (Mathf.Abs(joyL.x) < 0.2)
			{
				joyL.x = 0f;
			}
			if (Mathf.Abs(joyL.y) < 0.2)
			{
				joyL.y = 0f;
			}
			if (Global.global.game.ignoreControls)
			{
				joyL = Vector2.zero;
			}
			runWithJoypad = joyL.x != 0f || joyL.y != 0f;
			if (joypadVisuals != null)
			{
				RectTransform joyBackRect = joypadVisuals.joyBack.GetComponent<RectTransform>();
				// radiusL is half the backdrop width times scaleFactor, and dividing by
				// scaleFactor again places the knob at joyL times 90% of half the width in canvas
				// units. For example, width 200 and joyL.x 1 give x 90.
				float radiusL = joyBackRect.rect.width * 0.5f * joypadVisuals.canvas.scaleFactor;
				joypadVisuals.joyFront.GetComponent<RectTransform>().localPosition = new Vector3(joyL.x * radiusL * 0.9f / joypadVisuals.canvas.scaleFactor, joyL.y * radiusL * 0.9f / joypadVisuals.canvas.scaleFactor, 0f);
			}
		}
		if (Mathf.Abs(instance.GetAxis("Trick Horizontal", indexPlayer)) > 0.01f || Mathf.Abs(instance.GetAxis("Trick Vertical", indexPlayer)) > 0.01f || trickWithJoypad)
		{
			joyR.x = instance.GetAxis("Trick Horizontal", indexPlayer);
			joyR.y = instance.GetAxis("Trick Vertical", indexPlayer);
			if (Mathf.Abs(joyR.x) < 0.2)
			{
				joyR.x = 0f;
			}
			if (Mathf.Abs(joyR.y) < 0.2)
			{
				joyR.y = 0f;
			}
			if (Global.global.game.ignoreControls)
			{
				joyR = Vector2.zero;
			}
			trickWithJoypad = joyR.x != 0f || joyR.y != 0f;
			if (joypadVisuals != null)
			{
				RectTransform joyBackRRect = joypadVisuals.joyBackR.GetComponent<RectTransform>();
				float radiusR = joyBackRRect.rect.width * 0.5f * joypadVisuals.canvas.scaleFactor;
				joypadVisuals.joyFrontR.GetComponent<RectTransform>().localPosition = new Vector3(joyR.x * radiusR * 0.9f / joypadVisuals.canvas.scaleFactor, joyR.y * radiusR * 0.9f / joypadVisuals.canvas.scaleFactor, 0f);
			}
		}
		// buttonUp holds the held state from GetButton. A new press is taken only while the
		// counter is 0, so a press during the release updates (-1 to -4) is ignored.
		bool buttonUp = instance.GetButton("Pass", indexPlayer);
		bool buttonDown = instance.GetButtonDown("Pass", indexPlayer);
		if (!buttonUp && button1 > 0 && pushStartWithJoypad)
		{
			button1 = -1;
		}
		else if (buttonDown && button1 == 0)
		{
			button1 = 1;
			pushStartWithJoypad = true;
		}
		bool buttonUp2 = instance.GetButton("Shoot", indexPlayer);
		bool buttonDown2 = instance.GetButtonDown("Shoot", indexPlayer);
		if (!buttonUp2 && button2 > 0 && pushStartWithJoypad)
		{
			button2 = -1;
		}
		else if (buttonDown2 && button2 == 0)
		{
			button2 = 1;
			pushStartWithJoypad = true;
		}
		bool buttonUp3 = false;
		bool buttonDown3 = false;
		// On a gamepad, button3 is the trick stick pushed down past -0.1. The same value serves as
		// held and as pressed, so a press starts on any update the stick is down while button3 is
		// 0.
		buttonUp3 = instance.GetAxis("Trick Vertical", indexPlayer) < -0.1f;
		buttonDown3 = buttonUp3;
		if (!buttonUp3 && button3 > 0 && pushStartWithJoypad)
		{
			button3 = -1;
		}
		else if (buttonDown3 && button3 == 0)
		{
			button3 = 1;
			pushStartWithJoypad = true;
		}
		// Only button3 is suppressed here; button1 and button2 keep working.
		if (Global.global.game.ignoreControls)
		{
			button3 = 0;
		}
		if (button1 == 1 || button2 == 1 || button3 == 1)
		{
			buttonPressTime = 0f;
		}
		timeSinceLastButtonPushed += Game.deltaTime;
		// If several buttons are released on the same update, button1 wins over button2 and
		// button2 over button3.
		if (button1 == -1)
		{
			lastButtonPushed = 1;
			lastButtonPressTime = buttonPressTime;
			timeSinceLastButtonPushed = 0f;
		}
		else if (button2 == -1)
		{
			lastButtonPushed = 2;
			lastButtonPressTime = buttonPressTime;
			timeSinceLastButtonPushed = 0f;
		}
		else if (button3 == -1)
		{
			lastButtonPushed = 3;
			lastButtonPressTime = buttonPressTime;
			timeSinceLastButtonPushed = 0f;
		}
	}

	public Rect GetScreenCoordinates(RectTransform uiElement)
	{
		Vector3[] array = new Vector3[4];
		uiElement.GetWorldCorners(array);
		// GetWorldCorners fills the corners clockwise from bottom-left, so index 0 is bottom-left
		// and index 2 is top-right.
		return new Rect(array[0].x, array[0].y, array[2].x - array[0].x, array[2].y - array[0].y);
	}

	private void HandleTouchInput(Vector2 touchPos, TouchPhase touchPhase, int fingerId)
	{
		// Handles a touch inside the rect over the left half and lower 85% of the screen, or an
		// ending touch from the tracked left finger.
		if (GameEngineMath.DoesLeftBottomRectContainPoint(new Rect(0f, 0f, Screen.width * 0.5f, (float)Screen.height * 0.85f), touchPos) || ((touchPhase == TouchPhase.Canceled || touchPhase == TouchPhase.Ended) && fingerId != -1 && fingerId == fingerIdLeft))
		{
			RectTransform joyBackRect = joypadVisuals.joyBack.GetComponent<RectTransform>();
			float radius = joyBackRect.rect.width * 0.5f * joypadVisuals.canvas.scaleFactor;
			if (touchPhase == TouchPhase.Canceled || touchPhase == TouchPhase.Ended)
			{
				joyL.Set(0f, 0f);
				fingerIdLeft = -1;
			}
			else
			{
				Vector3 center = joyBackRect.TransformPoint(0f, 0f, 0f);
				// The offset from the backdrop centre is normalised: under 10 scaled pixels it
				// becomes zero, inside the radius it is divided by the radius, and beyond that it
				// is cut to unit length. With radius 150, (75, 0) becomes (0.5, 0) and (300, 0)
				// becomes (1, 0).
				joyL = touchPos - (Vector2)center;
				float magnitude = joyL.magnitude;
				if (magnitude < 10f * joypadVisuals.canvas.scaleFactor)
				{
					joyL.Set(0f, 0f);
				}
				else if (magnitude < radius)
				{
					joyL.Set(joyL.x / radius, joyL.y / radius);
				}
				else
				{
					joyL.Set(joyL.x / magnitude, joyL.y / magnitude);
				}
				if (fingerId != -1)
				{
					fingerIdLeft = fingerId;
				}
			}
			if (Global.global.game.ignoreControls)
			{
				joyL = Vector2.zero;
			}
			joypadVisuals.joyFront.GetComponent<RectTransform>().localPosition = new Vector3(joyL.x * radius * 0.9f / joypadVisuals.canvas.scaleFactor, joyL.y * radius * 0.9f / joypadVisuals.canvas.scaleFactor, 0f);
		}
		if (!GameEngineMath.DoesLeftBottomRectContainPoint(new Rect((float)Screen.width * 0.5f, 0f, Screen.width * 0.5f, (float)Screen.height * 0.85f), touchPos) && (touchPhase != TouchPhase.Canceled && touchPhase != TouchPhase.Ended || fingerId == -1 || fingerId != fingerIdRight))
		{
			return;
		}
		RectTransform joyBackRRect = joypadVisuals.joyBackR.GetComponent<RectTransform>();
		float radiusR = joyBackRRect.rect.width * 0.5f * joypadVisuals.canvas.scaleFactor;
		if (touchPhase == TouchPhase.Canceled || touchPhase == TouchPhase.Ended)
		{
			joyR.Set(0f, 0f);
			fingerIdRight = -1;
		}
		else
		{
			Vector3 centerR = joyBackRRect.TransformPoint(0f, 0f, 0f);
			joyR = touchPos - (Vector2)centerR;
			float magnitude2 = joyR.magnitude;
			if (magnitude2 < 10f * joypadVisuals.canvas.scaleFactor)
			{
				joyR.Set(0f, 0f);
			}
			else if (magnitude2 < radiusR)
			{
				joyR.Set(joyR.x / radiusR, joyR.y / radiusR);
			}
			else
			{
				joyR.Set(joyR.x / magnitude2, joyR.y / magnitude2);
			}
			if (fingerId != -1)
			{
				fingerIdRight = fingerId;
			}
		}
		if (Global.global.game.ignoreControls)
		{
			joyR = Vector2.zero;
		}
		joypadVisuals.joyFrontR.GetComponent<RectTransform>().localPosition = new Vector3(joyR.x * radiusR * 0.9f / joypadVisuals.canvas.scaleFactor, joyR.y * radiusR * 0.9f / joypadVisuals.canvas.scaleFactor, 0f);
		// A right-side touch also acts as button3. Began presses it and clears
		// pushStartWithJoypad; lifting or cancelling sets the release value -1.
		switch (touchPhase)
		{
		case TouchPhase.Began:
			button3 = 1;
			pushStartWithJoypad = false;
			break;
		case TouchPhase.Canceled:
		case TouchPhase.Ended:
			button3 = -1;
			break;
		}
		if (Global.global.game.ignoreControls)
		{
			button3 = 0;
		}
	}

	private void ButtonResetInternal(int button)
	{
		switch (button)
		{
		case 1:
			// -1 to -3 step one further down; anything below -3 returns to 0.
			button1 = ((button1 >= -3) ? (button1 - 1) : 0);
			break;
		case 2:
			button2 = ((button2 >= -3) ? (button2 - 1) : 0);
			break;
		case 3:
			button3 = ((button3 >= -3) ? (button3 - 1) : 0);
			break;
		}
	}

	public void ButtonReset(int button)
	{
		// 0 resets all three buttons. The last-release values are cleared for any argument.
		if (button == 1 || button == 0)
		{
			button1 = 0;
		}
		if (button == 2 || button == 0)
		{
			button2 = 0;
		}
		if (button == 3 || button == 0)
		{
			button3 = 0;
		}
		lastButtonPushed = 0;
		lastButtonPressTime = 0f;
		timeSinceLastButtonPushed = 0f;
	}

	public bool ButtonPush(int button)
	{
		switch (button)
		{
		case 1:
			return button1 >= 1;
		case 2:
			return button2 >= 1;
		case 3:
			return button3 >= 1;
		default:
			// Any number other than 1 to 3 asks about all three buttons.
			return button1 >= 1 || button2 >= 1 || button3 >= 1;
		}
	}

	public bool ButtonPushAfterStart(int button)
	{
		switch (button)
		{
		case 1:
			// True only after the press update, once the counter has been advanced past 1.
			return button1 > 1;
		case 2:
			return button2 > 1;
		case 3:
			return button3 > 1;
		default:
			return button1 > 1 || button2 > 1 || button3 > 1;
		}
	}

	public bool ButtonPushStart(int button)
	{
		switch (button)
		{
		case 1:
			// True only on the single update a press began.
			return button1 == 1;
		case 2:
			return button2 == 1;
		case 3:
			return button3 == 1;
		default:
			return button1 == 1 || button2 == 1 || button3 == 1;
		}
	}

	public bool ButtonPushEnd(int button)
	{
		// Reports no release while lastButtonPressTime is zero, as after Reset or ButtonReset.
		// Otherwise it is true during the four updates a counter stays negative.
		if (lastButtonPressTime == 0f)
		{
			return false;
		}
		switch (button)
		{
		case 1:
			return button1 <= -1;
		case 2:
			return button2 <= -1;
		case 3:
			return button3 <= -1;
		default:
			return button1 <= -1 || button2 <= -1 || button3 <= -1;
		}
	}
}
