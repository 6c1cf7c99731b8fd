/*
 * Drives the camera in one of two modes. TransformTo eases it toward a target transform, and
 * Follow tracks a GameObject with offsets and a zoom that sets height, pitch and field of view.
 * Each setter clears the other mode's target. LateUpdateCamera does the per-frame work and must be
 * called by outside code each frame. Shake overlays a decaying roll, and Reset drops both targets
 * and restores basePos and the rotation captured in Awake.
 */
using System.Collections;
using UnityEngine;


public class CameraMove : MonoBehaviour
{

    public GameObject follow;
    public GameObject maxLeft;
    public GameObject maxRight;
    public GameObject maxBottom;
    public GameObject maxTop;
    public Transform transformTo;

    private float transformTimer;
    private float transformSpeedFactor;

    private float zoom;
    private float camY;
    private float camZ;
    private float initFOV;
    private float moveX;
    private float moveZ;

    public Vector3 basePos;
    public Vector3 currentPosition;

    public Quaternion orgRotation;
    public bool moveUp;
    public bool hover;
    public float maxX;

    private float moveUpStep = 0;

    void Awake()
    {
        this.orgRotation = this.transform.rotation;
    }

    void Start()
    {
        // Follow subtracts from this cached field of view, so Start must run before Follow.
        initFOV = GetComponent<Camera>().fieldOfView;
    }

    public float getMoveX()
    {
        return moveX;
    }

    public void Reset()
    {
        follow = null;
        transformTo = null;

        transform.position = basePos;
        transform.rotation = orgRotation;
    }

    public void TransformTo(Transform transformToCam, float initTimer = 0f, float speedFactor = 1f)
    {
        transformTo = transformToCam;
        transformTimer = initTimer;
        transformSpeedFactor = speedFactor;
        follow = null;

        // The timer grows by multiplication, so a zero would never grow; 0.01 is the floor.
        if (transformTimer < 0.01f)
        {
            transformTimer = 0.01f;
        }
    }

    public void Follow(GameObject go, float zoomIn, float moveCamX, float moveCamZ, float camHeight, float camDistance)
    {
        follow = go;
        this.zoom = zoomIn;
        this.camY = camHeight;
        this.camZ = camDistance;
        this.moveX = moveCamX;
        this.moveZ = moveCamZ;

        transformTo = null;
        hover = false;

        // Each zoom unit narrows the view by 2 degrees: an initial field of view of 60 with zoom 5
        // gives 50.
        GetComponent<Camera>().fieldOfView = initFOV - zoomIn * 2;
    }

    public void LateUpdateCamera()
    {
        float deltaTimeFactor = Game.deltaTimeFactor;

        if (transformTo != null)
        {
            transform.position = Vector3.Lerp(transform.position, transformTo.position, transformTimer);
            transform.rotation = Quaternion.Lerp(transform.rotation, transformTo.rotation, transformTimer);
            // At factor 1 the timer grows by about 17% per frame, reaching 1 from 0.01 in about 29
            // frames, and the Lerp then lands exactly on the target. If speedFactor times
            // deltaTimeFactor pushes the multiplier below 1, the timer shrinks and the approach
            // slows.
            transformTimer *= 1.1721023f * transformSpeedFactor * deltaTimeFactor;
        }
        else
        {
            Vector3 position = Vector3.zero;

            if (follow != null)
            {
                var followX = follow.transform.position.x;
                var followY = follow.transform.position.y;
                var followZ = follow.transform.position.z;

                if (maxX != 0)
                {
                    // A nonzero maxX confines horizontal tracking to plus or minus its absolute
                    // value.
                    followX = Mathf.Clamp(followX, -Mathf.Abs(maxX), Mathf.Abs(maxX));
                }

                if (moveUp)
                {
                    moveUpStep += .02f;
                }
                else
                {
                    moveUpStep -= .02f;
                }

                // Each call moves the step 0.02 toward the goal, so a full raise or lower takes 50
                // calls.
                moveUpStep = Mathf.Clamp01(moveUpStep);

                position = new Vector3(followX + moveX, camY + followY, camZ + followZ + moveZ);
                // Zooming lowers the camera: zoom 3 gives -6 units, with the effect capped at 8
                // either way.
                position.y += Mathf.Clamp(-zoom, -4, 4) * 2;
                // At full raise the camera is 5 units higher, 2 units farther back and pitched 25
                // degrees more.
                position.y += moveUpStep * 5;
                position.z += moveUpStep * 2;

                // X snaps to the target, while Y and Z ease 20% of the way per frame, scaled by
                // Game.deltaTimeFactor.
                transform.position = new Vector3(position.x, Mathf.Lerp(currentPosition.y, position.y, .2f * deltaTimeFactor), Mathf.Lerp(currentPosition.z, position.z, .2f * deltaTimeFactor));
                // Stored before the hover sway is added, so the sway never feeds back into the
                // smoothing.
                currentPosition = transform.position;

                if (hover)
                {
                    transform.position += new Vector3(Mathf.Sin(Time.timeSinceLevelLoad * .7f) * .1f, 0, Mathf.Sin(Time.timeSinceLevelLoad * .4f) * 0.3f);
                }

                Vector3 eulerAngles = orgRotation.eulerAngles;
                // Zoom 3 tilts the camera by -15 degrees, capped at 25 either way.
                eulerAngles.x += Mathf.Clamp(-zoom, -5, 5) * 5;
                eulerAngles.x += moveUpStep * 25;

                transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(eulerAngles), .15f * deltaTimeFactor);
            }
        }
    }

    public void Shake(float duration)
    {
        StartCoroutine(ShakeCoRoutine(duration));
    }

    public IEnumerator ShakeCoRoutine(float duration)
    {
        float origRotation = transform.rotation.eulerAngles.z;
        float shake = 0f;
        float remain = duration;

        while (remain > 0)
        {
            remain -= Game.deltaTime;
            shake += .5f * Game.deltaTimeFactor;

            // Roll swings with an amplitude of 3 degrees that falls linearly to zero; at half the
            // duration it is 1.5 degrees.
            transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, (Mathf.Sin(shake)) * (3f * remain / duration));

            yield return null;
        }

        // Restores the roll captured when the shake began.
        transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, origRotation);
    }
}
