using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Shows a marker above this object only on the client whose PhotonView owns it.
/// </summary>
[RequireComponent(typeof(PhotonView))]
public class HighlightOwnedGameObj : Photon.MonoBehaviour
{
    public GameObject PointerPrefab;
    public float Offset = 0.5f;
    private Transform markerTransform;

    void Update()
    {
        if (this.photonView.isMine)
        {
            // instantiate a 'pointer' when the PhotonView component instance is owned by this client
            if (this.markerTransform == null)
            {
                GameObject pointer = Instantiate(this.PointerPrefab);
                // Parenting makes the marker go away with the object.
                pointer.transform.parent = gameObject.transform;
                this.markerTransform = pointer.transform;
            }

            Vector3 pos = base.gameObject.transform.position;
            this.markerTransform.position = new Vector3(pos.x, pos.y + Offset, pos.z);
            // The marker is placed Offset above the object in world space and kept unrotated,
            // whatever the object's own rotation.
            this.markerTransform.rotation = Quaternion.identity;

        }
        else if (this.markerTransform != null)
        {
            // in case the PhotonView components' owner changed, destroy the pointer GameObject
            Destroy(this.markerTransform.gameObject);
            // Clearing the reference lets the marker be created again if ownership comes back.
            this.markerTransform = null;
        }
    }
}
