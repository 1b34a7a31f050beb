/*
 * Character motor states, the delegate signature for state changes that receives the old and new
 * state, and ground surface classes.
 */
namespace SysaNex.Core
{
    public enum MotorState
    {
        InAir,
        Grounded,
        Sliding
    }

    public delegate void MotorStateChangedDelegate(MotorState oldState, MotorState newState);

    public enum SurfaceType
    {
        None,
        Stable,
        Unstable,
        Stair
    }
}
