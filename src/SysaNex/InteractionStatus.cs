/*
 * Interaction outcomes: Done 0, InProgress 1, CancelHold 2.
 */
namespace SysaNex
{
    public enum InteractionStatus
    {
        Done,
        InProgress,
        CancelHold
    }
}
