/*
 * Plain data holder pairing a user ID with an integer online status that starts at 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameEngineChatFriend {
    public string userID;
    public int onlineStatus = 0;
}
