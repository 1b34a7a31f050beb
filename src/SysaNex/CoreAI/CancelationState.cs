namespace SysaNex.CoreAI
{
    /// <summary>
    /// Values written into a query slot's AtomicNavigationToken. Each is the number of
    /// NavigationServer.LateUpdate passes (after the job is done) before the slot is reclaimed:
    /// a query that its client cancelled goes on the first pass, a completed one stays for one
    /// more frame so that its client can still fetch and claim the path.
    /// </summary>
    public enum CancelationState
    {
        None = 0,
        MarkedForRemoval = 1,
        Completed = 2
    }
}
