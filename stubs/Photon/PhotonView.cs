// Stand-in for PUN classic: PhotonView, PhotonPlayer, PhotonMessageInfo, PhotonStream, PunRPC, PhotonTargets, Photon.MonoBehaviour and Photon.PunBehaviour.
using System;
using ExitGames.Client.Photon;
using Newtonsoft.Json.Linq;
using UnityEngine;

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

public struct PhotonMessageInfo
{
	public readonly PhotonPlayer sender;
	internal PhotonMessageInfo(PhotonPlayer sender) { this.sender = sender; }
}

// Only named by the game's IPunObservable.
public class PhotonStream
{
}

public class PhotonPlayer
{
	internal string nick = "";

	internal PhotonPlayer(bool isLocal) { IsLocal = isLocal; }

	// The actor number in the room; -1 outside one.
	public int ID { get; internal set; } = -1;
	public string UserId { get; internal set; }
	public bool IsLocal { get; }
	public bool IsMasterClient => PhotonNetwork.room != null && PhotonNetwork.room.masterId == ID;
	public Hashtable CustomProperties { get; internal set; } = new Hashtable();

	public string NickName
	{
		get { return nick; }
		set
		{
			nick = value ?? "";
			if (IsLocal && PhotonNetwork.room != null) PhotonNetwork.Request(new JObject { ["op"] = "pprops", ["actor"] = ID, ["props"] = RelayWire.Enc(new Hashtable()), ["nick"] = nick });
		}
	}

	// Null values remove keys. The local player's properties travel with its next join; in a room the others get them.
	public void SetCustomProperties(Hashtable propertiesToSet)
	{
		if (IsLocal || PhotonNetwork.room == null) PhotonNetwork.Merge(CustomProperties, propertiesToSet);
		if (PhotonNetwork.room != null) PhotonNetwork.Request(new JObject { ["op"] = "pprops", ["actor"] = ID, ["props"] = RelayWire.Enc(propertiesToSet) });
	}
}

public class PhotonView : Photon.MonoBehaviour
{
	[SerializeField] internal int viewIdField;
	[SerializeField] internal int ownerIdField;
	[SerializeField] internal object[] instantiationDataField;

	public int viewID
	{
		get { return viewIdField; }
		set { PhotonNetwork.Unregister(this); viewIdField = value; PhotonNetwork.Register(this); }
	}

	// 0 for a scene view (the master client controls it).
	public int ownerId => ownerIdField;
	public object[] instantiationData => instantiationDataField;
	public PhotonPlayer owner => PhotonNetwork.Find(ownerId);
	public bool isMine => ownerId == PhotonNetwork.player.ID || (owner == null && PhotonNetwork.player.IsMasterClient);

	public void RPC(string methodName, PhotonTargets target, params object[] parameters) => PhotonNetwork.Rpc(this, methodName, target, parameters);

	void OnDestroy() => PhotonNetwork.Unregister(this);
}

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		PhotonView pvCache;
		public PhotonView photonView
		{
			get
			{
				if (pvCache == null) pvCache = GetComponent<PhotonView>();
				return pvCache;
			}
		}
	}

	public class PunBehaviour : MonoBehaviour
	{
	}
}
