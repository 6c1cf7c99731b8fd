using UnityEngine;

/// <summary>
/// Game-wide constants: match clock, music volumes, fall-off limits, focus colours, input action ids
/// and the private chat messages of the revenge handshake.
/// </summary>
public static class Defs
{
	// Rewired action ids, read with GameEngineInput.GetButtonDown(actionID)
	public enum GameEngineInputActionID
	{
		UICancel = 0,
	}

	// Seconds of one run, and the seconds an extra-time item adds in a match
	public const float kBattleTime = 60.0f;
	public const float kExtraTime = 15.0f;

	// Background music volumes: in a level, while a taunt plays, and on the summary
	public const float kBackgroundVolume = 0.6f;
	public const float kBackgroundTauntVolume = 0.2f;
	public const float kBackgroundSummaryVolume = 0.4f;

	// The board has fallen off the level when it is below kFallOffY, still falling faster than
	// kFallOffSpeedY and has been in the air longer than kFallOffAirTime seconds
	public const float kFallOffY = -5.0f;
	public const float kFallOffSpeedY = -5.0f;
	public const float kFallOffAirTime = 1.0f;

	// Colours of a focusable control
	public static readonly Color kGameEngineFocusDefaultColorNormal = Color.white;
	public static readonly Color kGameEngineFocusDefaultColorFocus = new Color(1.0f, 0.8f, 0.0f, 1.0f);

	// Revenge handshake: the request messages go to the opponent, the answers are shown in the
	// speech bubbles
	public const string kRevengeRequestYes = "Revenge";
	public const string kRevengeRequestNo = "NoRevenge";
	public const string kRevengeYes = "复仇！";
	public const string kRevengeNo = "不复仇";
}
