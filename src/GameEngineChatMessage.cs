/*
 * Stores a chat message as a string-keyed dictionary, so the whole message can be sent and
 * received as one object, and reads it back through typed properties on fixed keys. The sending
 * constructor fills the sender fields from the PlayerAccount singleton and can embed the profile
 * picture as a string. The static factory wraps a received dictionary and adds the channel name.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameEngineChatMessage {

    public Dictionary<string, object> dictionary;

    /// <summary>
    /// Creates an empty message; the factory below replaces its dictionary.
    /// </summary>
    public GameEngineChatMessage() {
        dictionary = new Dictionary<string, object>();
    }

    public GameEngineChatMessage (string userID, string message, object payload = null, bool sendProfileImage = false)
    {
        // create
        dictionary = new Dictionary<string, object>();
        dictionary.Add("SenderPlayerID", GameEngineSingleton<PlayerAccount>.Instance.userProfile.userPlayerAccountID);
        dictionary.Add("SenderPlayerName", GameEngineSingleton<PlayerAccount>.Instance.userProfile.userDisplayName);

        dictionary.Add("Message", message);
        dictionary.Add("Payload", payload);
        dictionary.Add("ReceiverPlayerID", userID);

        if(sendProfileImage) {
            // SenderPlayerImage is only added when sendProfileImage is true. Without it, reading
            // senderPlayerImage hits a missing key and the dictionary indexer throws
            // KeyNotFoundException.
            dictionary.Add("SenderPlayerImage", GameEngineMisc.TextureToString(GameEngineSingleton<PlayerAccount>.Instance.userProfile.userProfilePicture.texture, TextureFormat.RGB24, true, 30000));
        }
    }

    /// <summary>
    /// Each getter indexes the dictionary directly, so every key it reads must be present. ToString
    /// also needs a non-null value, for example a non-null receiver userID.
    /// </summary>
    public string receiverPlayerID { get { return dictionary["ReceiverPlayerID"].ToString(); } }
    public string senderPlayerID { get { return dictionary["SenderPlayerID"].ToString(); } }
    public string senderPlayerName { get { return dictionary["SenderPlayerName"].ToString(); } }
    public Sprite senderPlayerImage { get { return GameEngineMisc.StringToSprite((string)dictionary["SenderPlayerImage"]); }}
    public string message { get { return dictionary["Message"].ToString(); } }
    public object payload { get { return dictionary["Payload"]; } }

    static public GameEngineChatMessage GameEngineChatMessageFromReceivedData (string sender, object message, string channelName)
    {
        GameEngineChatMessage gameEngineChatMessage = new GameEngineChatMessage();

        //copy dictionary data
        gameEngineChatMessage.dictionary = (Dictionary<string, object>)message;

        //add channel name
        gameEngineChatMessage.dictionary.Add("ChannelName", channelName);
        
        return gameEngineChatMessage;
    }
}
