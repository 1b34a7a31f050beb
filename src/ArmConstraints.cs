/// <summary>
/// Two-value enum naming an arm: RightArm is 0, LeftArm is 1.
/// </summary>
public enum ArmConstraints
{
    RightArm, LeftArm
}
