namespace SyvaZa.Runtime.Protocols.Base
{
    /// <summary>
    /// This is the base class of all results returned by a publishing engine.
    /// </summary>
    public abstract class BaseResult
    {
        /// <summary>
        /// Whether the operation was cancelled before it ended.
        /// </summary>
        public bool WasCancelled { get; set; }
    }
}
