// Stand-in for KinematicCharacterController.CharacterTransientGroundingReport (Kinematic Character Controller, the
// game's modified copy). It sits in the global namespace because both copies of KinematicCharacterMotorState in src
// (namespace SysaNex in SysaNex/KinematicStructs.cs and namespace KinematicCharacterController) name it with no using
// that would reach the other; only the global namespace is seen by both.
using UnityEngine;

public struct CharacterTransientGroundingReport
{
    public bool FoundAnyGround;
    public bool IsStableOnGround;
    public Vector3 GroundNormal;

    // The modified KCC's name for FoundAnyGround.
    public bool HasAnyGround
    {
        get { return FoundAnyGround; }
        set { FoundAnyGround = value; }
    }

    public void CopyFrom(CharacterTransientGroundingReport transientGroundingReport)
    {
        this = transientGroundingReport;
    }
}
