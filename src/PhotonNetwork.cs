/*
 * Declares two interfaces: one to serialize an object's state on a stream, one to create and
 * release objects by prefab id.
 */
using ExitGames.Client.Photon;
using UnityEngine;

public interface IPunObservable
{
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}

public interface IPunPrefabPool
{
    GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation);
    void Destroy(GameObject gameObject);
}
