/*
 * Drives the player's arm aim and two-bone IK rig constraints. Awake builds one shared aim target
 * and rebuilds the rig. Each Update places that target along the camera's pitch, clamped to
 * m_AimLimits, then advances two weight fades. ChangeAimWeight and ChangeIKWeight start those
 * fades, and LerpAimWeights and LerpIKWeights apply them every frame. Aim and IK each keep their
 * own timer and duration, and both arms share them.
 */
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Animations.Rigging;

public class AnimationInfluencer : MonoBehaviour
{
    public GameObject m_RightArmConstraint;
    public GameObject m_LeftArmConstraint;
    public Transform m_CameraTarget;

    /// <summary>
    /// Pitch limits in degrees: x is the minimum and y is the maximum used in the clamp in Update.
    /// </summary>
    public Vector2 m_AimLimits;

    private MultiAimConstraint rightAim;
    private TwoBoneIKConstraint rightIK;
    private MultiAimConstraint leftAim;
    private TwoBoneIKConstraint leftIK;
    private GameObject target;

    private float oldRightAimWeight;
    private float newRightAimWeight;
    private float oldLeftAimWeight;
    private float newLeftAimWeight;
    private float lerpAimDuration;
    private float timeAim;

    private float oldRightIKWeight;
    private float newRightIKWeight;
    private float oldLeftIKWeight;
    private float newLeftIKWeight;
    private float lerpIKDuration;
    private float timeIK;

    void Awake()
    {
        // A fresh object that both aim constraints point at. Update moves it every frame.
        target = new GameObject("AimTarget");
        rightAim = m_RightArmConstraint.GetComponent<MultiAimConstraint>();
        rightIK = m_RightArmConstraint.GetComponent<TwoBoneIKConstraint>();
        leftAim = m_LeftArmConstraint.GetComponent<MultiAimConstraint>();
        leftIK = m_LeftArmConstraint.GetComponent<TwoBoneIKConstraint>();

        // One source with weight 1, so each aim constraint follows only the new target.
        WeightedTransform sourceObject = new(target.transform, 1.0f);
        WeightedTransformArray weightedTransformArray = new();
        weightedTransformArray.Add(sourceObject);
        rightAim.data.sourceObjects = weightedTransformArray;
        leftAim.data.sourceObjects = weightedTransformArray;

        // The rig is rebuilt because the source objects were assigned after the constraints were
        // set up.
        Player.Instance.Body.GetComponent<RigBuilder>().Build();
    }

    void Update()
    {
        // Signed pitch between the head reference and the camera, measured around the camera's
        // right axis. For example, 40° with limits (-30, 30) is clamped to 30°.
        var headAngle = Vector3.SignedAngle(m_CameraTarget.forward, Player.Instance.CameraHolder.transform.forward, Player.Instance.CameraHolder.transform.right);
        headAngle = Mathf.Clamp(headAngle, m_AimLimits.x, m_AimLimits.y);
        var limitedRotation = Quaternion.AngleAxis(headAngle, Vector3.right);
        var headDir = limitedRotation * Vector3.forward;
        var worldDir = m_CameraTarget.transform.TransformDirection(headDir);
        // The target sits 5 units from the camera holder along the clamped direction.
        var worldAimTarget = Player.Instance.CameraHolder.transform.position + worldDir * 5f;
        target.transform.position = worldAimTarget;

        LerpAimWeights();
        LerpIKWeights();
    }

    /// <summary>
    /// Enum values other than RightArm and LeftArm are ignored.
    /// </summary>
    public void ChangeOffset(ArmConstraints constraints, Vector3 newOffset)
    {
        if (constraints == ArmConstraints.RightArm)
        {
            rightAim.data.offset = newOffset;
        }
        else if (constraints == ArmConstraints.LeftArm)
        {
            leftAim.data.offset = newOffset;
        }
    }

    public void ChangeLimits(Vector2 newLimits)
    {
        m_AimLimits = newLimits;
    }

    /// <summary>
    /// Only the chosen arm gets a new start and end weight, but the duration and timer are shared.
    /// A call for one arm therefore also restarts the other arm's fade from its previously stored
    /// start weight.
    /// </summary>
    public void ChangeAimWeight(ArmConstraints constraints, float newWeight, float duration)
    {
        if (constraints == ArmConstraints.RightArm) 
        {
            oldRightAimWeight = rightAim.weight;
            newRightAimWeight = newWeight;
        }
        else if (constraints == ArmConstraints.LeftArm)
        {
            oldLeftAimWeight = leftAim.weight;
            newLeftAimWeight = newWeight;
        }

        lerpAimDuration = duration;
        timeAim = 0.0f;
    }

    /// <summary>
    /// The progress is timeAim / lerpAimDuration. For example, with a duration of 0.5 and 0.25 s
    /// elapsed, the weight is halfway between old and new. Once the timer reaches the duration, the
    /// weights are set to the targets every frame. This overrides any other writer. At start all
    /// fields are 0, so the aim weights are held at 0 until ChangeAimWeight is called. A duration
    /// of 0 snaps at once and never divides.
    /// </summary>
    void LerpAimWeights()
    {
        if (timeAim < lerpAimDuration)
        {
            rightAim.weight = Mathf.Lerp(oldRightAimWeight, newRightAimWeight, timeAim / lerpAimDuration);
            leftAim.weight = Mathf.Lerp(oldLeftAimWeight, newLeftAimWeight, timeAim / lerpAimDuration);
            timeAim += Time.deltaTime;
        }
        else
        {
            rightAim.weight = newRightAimWeight;
            leftAim.weight = newLeftAimWeight;
        }
    }

    public void ChangeIKWeight(ArmConstraints constraints, float newWeight, float duration)
    {
        if (constraints == ArmConstraints.RightArm)
        {
            oldRightIKWeight = rightIK.weight;
            newRightIKWeight = newWeight;
        }
        else if (constraints == ArmConstraints.LeftArm)
        {
            oldLeftIKWeight = leftIK.weight;
            newLeftIKWeight = newWeight;
        }

        lerpIKDuration = duration;
        timeIK = 0.0f;
    }

    /// <summary>
    /// This works the same way as LerpAimWeights, but on the IK weights with their own timer.
    /// </summary>
    void LerpIKWeights()
    {
        if (timeIK < lerpIKDuration)
        {
            rightIK.weight = Mathf.Lerp(oldRightIKWeight, newRightIKWeight, timeIK / lerpIKDuration);
            leftIK.weight = Mathf.Lerp(oldLeftIKWeight, newLeftIKWeight, timeIK / lerpIKDuration);
            timeIK += Time.deltaTime;
        }
        else
        {
            rightIK.weight = newRightIKWeight;
            leftIK.weight = newLeftIKWeight;
        }
    }
}
