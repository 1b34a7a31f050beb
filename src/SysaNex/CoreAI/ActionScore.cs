/*
 * Enums for AI action outcomes (continue, complete, end frame, cancel, restart, replace, suspend)
 * and for action lifecycle events.
 */
namespace SysaNex.CoreAI
{
    public enum ActionResult
    {
        Continue,
        Complete,
        CompleteAndEndFrame,
        EndFrame,
        CancelSchedule,
        RestartSchdule,
        Replace,
        Suspend 
       
    }

    public enum ActionEvent
    {
        Start,
        Update,
        Exit,
        Suspend,
        Resume
    }
}
