using System;
using System.Collections.Generic;
using UnityEngine;

public class GameEngineChallengeRequest {
	public string playerName;

	public string playerID;

	public Sprite playerProfileImage;

	public string uid;

	public bool sendRequest;

	//this is used to transfer additional data to the receiver and back
	public Dictionary<string, object> data;

	//create a new one to send to someone
	public GameEngineChallengeRequest(string playerID, string playerName, Sprite playerProfileImage) {
		this.playerName = playerName;
		this.playerID = playerID;
		this.playerProfileImage = playerProfileImage;
		// The same uid is stored under "UID" in data so the receiver can read it back.
		this.uid = Guid.NewGuid().ToString();
        
        //this is a dictionary for custom content e.g. the chosen game
		data = new Dictionary<string, object>();
		data.Add ("UID", this.uid);        
	}

    //used to create from chat message
    public GameEngineChallengeRequest (GameEngineChatMessage chatMessage) {
        playerName = chatMessage.senderPlayerName;
        playerID = chatMessage.senderPlayerID;
        playerProfileImage = chatMessage.senderPlayerImage;

        // The payload must be a dictionary holding "ChallengeData", otherwise the cast or lookup
        // throws. A missing "UID" leaves uid null.
        data = ((Dictionary<string, object>)chatMessage.payload)["ChallengeData"] as Dictionary<string, object>;
        object uidValue;
        data.TryGetValue("UID", out uidValue);
        uid = uidValue as string;
    }
}
