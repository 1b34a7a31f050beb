/*
 * After animation each frame, copies the target's world X rotation into every listed bone's local
 * Y rotation and keeps the bones' local X and Z.
 */
using UnityEngine;

public class LookAt : MonoBehaviour
{
    public Vector2 MaxAngles;
    public Transform Target;
    public Transform[] Bones;
    private Vector3 startTargetPosition;
    private float currentAngle;

    void Start()
    {
        startTargetPosition = Target.position;
    }

    void LateUpdate()
    {
        currentAngle = Vector3.Angle(startTargetPosition, Target.position);
        foreach(Transform t in Bones)
        t.localEulerAngles = new Vector3(t.localEulerAngles.x, Target.eulerAngles.x, t.localEulerAngles.z);
    }
}
