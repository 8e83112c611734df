namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Core
{
    using System;

    using NorvoFen.SuperSlimScriptingEngine.Logging;

    /// <summary>
    /// Singleton Instance of the default logger class.
    /// </summary>
    internal static class DefaultSlimScriptEngineLogger
    {
        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <value>
        /// The instance.
        /// </value>
        public static ISlimScriptEngineLogger Instance => PrivateInstance.Value;

        /// <summary>
        /// The private static lazy singelton instance.
        /// </summary>
        private static readonly Lazy<ISlimScriptEngineLogger> PrivateInstance = new Lazy<ISlimScriptEngineLogger>(() => new CommonSlimScriptEngineLogger());
    }
}
