/*
 * Switches a humanoid character between animator-driven motion and physics ragdoll. Awake collects
 * eleven body rigidbodies into ragdollBodyParts and starts in animated mode. EnableAnimation makes
 * the bodies kinematic with colliders off and turns the parent animator on; EnableRagdoll does the
 * reverse and hands each body to the delegate. InstantiateCharacter clones this object under a
 * parent, swaps the animator's avatar while the animator is disabled, and rebinds it afterwards.
 */
using UnityEngine;

public class GameEngineAnimatedCharacter : MonoBehaviour
{
    virtual public void Awake()
    {
        isRagdoll = false;
        isAnimated = true;

        // Eleven slots in a fixed order. An inspector field left empty leaves a null entry, which
        // both mode switches skip.
        ragdollBodyParts = new Rigidbody[11];
        ragdollBodyParts[0] = bodyPelvis;
        ragdollBodyParts[1] = bodyLeftHips;
        ragdollBodyParts[2] = bodyLeftKnee;
        ragdollBodyParts[3] = bodyRightHips;
        ragdollBodyParts[4] = bodyRightKnee;
        ragdollBodyParts[5] = bodyLeftArm;
        ragdollBodyParts[6] = bodyLeftElbow;
        ragdollBodyParts[7] = bodyRightArm;
        ragdollBodyParts[8] = bodyRightElbow;
        ragdollBodyParts[9] = bodyMiddleSpine;
        ragdollBodyParts[10] = bodyHead;

        // Awake ends in animated mode, with every assigned body kinematic and its collider
        // disabled.
        EnableAnimation();
    }

    virtual public void Start()
    {
    }

    virtual public void Update()
    {
    }

    virtual public GameEngineAnimatedCharacter InstantiateCharacter(Transform parent, IGameEngineAnimatedCharacter animatedCharacterInterface, Vector3 position, Quaternion rotation, Animator animator)
    {
        GameEngineAnimatedCharacter instance = null;
        if (animator != null)
        {
            // The animator is disabled while its avatar is swapped. It is then re-enabled and
            // rebound to the new hierarchy after the clone exists.
            animator.enabled = false;
            animator.avatar = avatar;
        }
        instance = Instantiate(this.gameObject, position, rotation).GetComponent<GameEngineAnimatedCharacter>();
        // parent must not be null, or this line throws. Calling .transform on a Transform returns
        // the Transform itself.
        instance.transform.SetParent(parent.transform);
        // Places the clone first among the parent's children.
        instance.transform.SetAsFirstSibling();
        instance.parentAnimator = animator;

        if (animator != null)
        {
            animator.enabled = true;
            animator.Rebind();
        }

        instance.characterDelegate = null;
        // With a null interface, no delegate is set, so EnableRagdoll makes no per-body callbacks.
        if (animatedCharacterInterface != null)
        {
            instance.characterDelegate = animatedCharacterInterface;
        }

        return instance;
    }

    virtual public void EnableAnimation()
    {
        if (parentAnimator != null)
        {
            parentAnimator.enabled = true;
        }

        foreach (Rigidbody bodyPart in ragdollBodyParts)
        {
            if (bodyPart != null)
            {
                // Velocities are zeroed before the body turns kinematic, so it carries no leftover
                // motion.
                bodyPart.velocity = new Vector3(0, 0, 0);
                bodyPart.angularVelocity = new Vector3(0, 0, 0);
                bodyPart.isKinematic = true;
                // Each listed body must have a Collider component, or GetComponent returns null
                // and this line throws.
                bodyPart.GetComponent<Collider>().enabled = false;
            }
        }
        isRagdoll = false;
        isAnimated = true;
    }

    virtual public void EnableRagdoll()
    {
        // isAnimated is not cleared here, so after EnableRagdoll both isRagdoll and isAnimated
        // read true.
        isRagdoll = true;

        if (parentAnimator != null)
        {
            parentAnimator.enabled = false;
        }

        foreach (Rigidbody bodyPart in ragdollBodyParts)
        {
            if (bodyPart != null)
            {
                bodyPart.isKinematic = false;
                bodyPart.GetComponent<Collider>().enabled = true;
                if (characterDelegate != null)
                {
                    // Called once per non-null body, after that body has become non-kinematic and
                    // its collider is enabled.
                    characterDelegate.EnableRagdollForBody(bodyPart, this);
                }
            }
        }
    }

    // Configuration
    [SerializeField]
    [HideInInspector]
    Transform bonePelvis;
    [SerializeField]
    [HideInInspector]
    Transform boneLeftHips;
    [SerializeField]
    [HideInInspector]
    Transform boneLeftKnee;
    [SerializeField]
    [HideInInspector]
    Transform boneLeftFoot;
    [SerializeField]
    [HideInInspector]
    Transform boneRightHips;
    [SerializeField]
    [HideInInspector]
    Transform boneRightKnee;
    [SerializeField]
    [HideInInspector]
    Transform boneRightFoot;
    [SerializeField]
    [HideInInspector]
    Transform boneLeftArm;
    [SerializeField]
    [HideInInspector]
    Transform boneLeftElbow;
    [SerializeField]
    [HideInInspector]
    Transform boneLeftHand;
    [SerializeField]
    [HideInInspector]
    Transform boneRightArm;
    [SerializeField]
    [HideInInspector]
    Transform boneRightElbow;
    [SerializeField]
    [HideInInspector]
    Transform boneRightHand;
    [SerializeField]
    [HideInInspector]
    Transform boneMiddleSpine;
    [SerializeField]
    [HideInInspector]
    Transform boneHead;

    [SerializeField]
    [HideInInspector]
    float strength;

    // fields
    public Rigidbody bodyPelvis;
    public Rigidbody bodyLeftHips;
    public Rigidbody bodyLeftKnee;
    public Rigidbody bodyRightHips;
    public Rigidbody bodyRightKnee;
    public Rigidbody bodyLeftArm;
    public Rigidbody bodyLeftElbow;
    public Rigidbody bodyRightArm;
    public Rigidbody bodyRightElbow;
    public Rigidbody bodyMiddleSpine;
    public Rigidbody bodyHead;
    public Transform transformLeftHand;
    public Transform transformRightHand;
    public Transform transformLeftFoot;
    public Transform transformRightFoot;

    // character configuration
    [HideInInspector]
    public Rigidbody[] ragdollBodyParts;

    [HideInInspector]
    public Avatar avatar;
    public SkinnedMeshRenderer meshRenderer;

    [SerializeField]
    [HideInInspector]
    private float totalMass = 75;

    /// <summary>
    /// Set by InstantiateCharacter. While it is null, the mode switches only change the
    /// rigidbodies.
    /// </summary>
    public Animator parentAnimator;

    [HideInInspector]
    public bool isRagdoll;
    [HideInInspector]
    public bool isAnimated;

    [HideInInspector]
    public IGameEngineAnimatedCharacter characterDelegate;
}
