/*
 * Interaction phases with explicit values 0 through 6, from BeginHold to Fail.
 */
namespace SysaNex
{
    public enum InteractionEvent
    {
        BeginHold = 0,
        Hold = 1,
        Begin = 2,
        Update = 3,
        Cancel = 4,
        End = 5,
        Fail = 6,
    }
}
