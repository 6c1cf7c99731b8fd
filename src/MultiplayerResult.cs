/*
 * Records the outcome of one multiplayer match. The constructor stores both scores in
 * GameEngineValueSecure wrappers and decides win and draw from the end reason. It fills the local
 * side from the given player or else the signed-in account, and the opponent from the given player
 * or placeholders. A missing player is expected only with Simulate; otherwise an error is logged,
 * but the result is still built.
 */
using UnityEngine;

public class MultiplayerResult
{
    public enum Reason
    {
        MatchEnd,
        Simulate,
        GiveUpLocal,
        GiveUpOpponent
    }

    public string name;
    public string oppponenName;
    public string opponentCountry;
    public string oponnentPlayerID;
    public int rank;
    public int opponentRank;
    public string country;

    public GameEngineValueSecure score;
    public GameEngineValueSecure opponentScore;

    public bool win;
    public bool draw;

    public Sprite profileImage;
    public Sprite opponentProfileImage;

    public string opponentAvatarURL;

    public bool resultHandled;
    public bool refundableDisconnect;

    public Reason reason;
    public bool xpLoss;

    public MultiplayerResult(Reason reason_, NetworkPlayer localPlayer, NetworkPlayer opponentPlayer, int scoreLocal, int scoreOpponent, bool looseXp = false)
    {
        score = new GameEngineValueSecure();
        opponentScore = new GameEngineValueSecure();

        if (GameEngineSingleton<Autoplay>.Instance.isAutoplayActive)
            Debug.Log("MultiplayerResult::New, reason: " + reason_);

        reason = reason_;

        profileImage = GameEngineSingleton<PlayerAccount>.Instance.userProfile.userProfilePicture;
        // This starts as the default picture and is replaced below only when an opponent player is
        // given.
        opponentProfileImage = GameEngineSingleton<PlayerAccount>.Instance.userDefaultProfilePicture;

        score.Value = scoreLocal;
        opponentScore.Value = scoreOpponent;

        xpLoss = looseXp;

        // A give-up by either side decides the result whatever the score. For MatchEnd and
        // Simulate, equal scores are a draw and otherwise the higher local score wins. For
        // example, 12 to 9 gives win true, and 9 to 9 gives draw true and win false.
        switch (reason)
        {
            case Reason.GiveUpOpponent:
                win = true;
                draw = false;
                break;
            case Reason.GiveUpLocal:
                win = false;
                draw = false;
                break;
            default:
                draw = (score.Value == opponentScore.Value);
                win = (draw == false && score.Value > opponentScore.Value);
                break;
        }

        if (localPlayer != null)
        {
            name = localPlayer.name;
            rank = localPlayer.rank;
            country = localPlayer.location;
        }
        else
        {
            name = GameEngineSingleton<PlayerAccount>.Instance.userProfile.userDisplayName;
            // The rank is looked up from the account's experience through the rank table.
            rank = GameEngineSingleton<GameProfile>.Instance.rankDefinition.GetRankInfo(GameEngineSingleton<PlayerAccount>.Instance.userProfile.xp).rank;
            country = GameEngineSingleton<PlayerAccount>.Instance.userProfile.userCountryCode;

            if (reason_ != Reason.Simulate)
                Debug.LogError("MultiplayerResult with no local player and no simulation!");
        }

        if (opponentPlayer != null)
        {
            oppponenName = opponentPlayer.name;
            opponentRank = opponentPlayer.rank;
            opponentProfileImage = opponentPlayer.spriteProfilePicture;
            opponentAvatarURL = opponentPlayer.avatarURL;
            opponentCountry = opponentPlayer.location;
            oponnentPlayerID = opponentPlayer.playFabId;
        }
        else
        {
            oppponenName = "Other player";
            // Random.Range with int arguments excludes the upper bound, so the placeholder rank
            // falls from 1 to 149.
            opponentRank = UnityEngine.Random.Range(1,150);
            opponentCountry = null;

            if (reason_ != Reason.Simulate)
                Debug.LogError("MultiplayerResult with no opponent player and no simulation!");
        }
    }

    public void InitCommon()
    {
    }
}
