namespace SysaNex
{
    public enum StepHandlingMethod
    {
        /// <summary>
        /// No step handling.
        /// </summary>
        None,
        /// <summary>
        /// Step rising from original position.
        /// </summary>
        Standard,
        /// <summary>
        /// Step rising above original position proportional to movement input.
        /// </summary>
        Extra
    }
}
