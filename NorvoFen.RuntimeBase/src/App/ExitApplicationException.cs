using System;

namespace NorvoFen.RuntimeBase.App
{
    /// <summary>
    /// Ausnahme, die beim Aufruf der Methode ExitApplication() geworfen wird.
    /// </summary>
    [Serializable]
    public abstract class ExitApplicationException : Exception
    {
        /// <summary>
        /// Initialisiert eine neue Instanz des ExitApplicationException-Typs.
        /// </summary>
        protected ExitApplicationException()
        {
        }
    }
}
