using UnityEngine;

/// <summary>
/// A room member with the match state the game keeps for it. NetworkManager fills playFabId, name,
/// rank, location and the picture from the player properties each client publishes.
/// </summary>
public class NetworkPlayer : GameEngineNetworkPlayer
{
	public bool isOpponent;
	public bool leftGame;
	public bool hasFinished;
	public bool hasTurn;
	public bool isReady;
	public bool instantiated;
	public bool skippedIntro;
	public bool paidFee;
	public bool timeOver;

	public GameEngineValueSecure score = new GameEngineValueSecure();

	public PlayerSkater playerSkater;

	public int rank;
	public string location;
	public Sprite spriteProfilePicture;
	public string avatarURL;
}
