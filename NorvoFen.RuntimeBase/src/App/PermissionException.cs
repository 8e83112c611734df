using System;

namespace NorvoFen.RuntimeBase.App
{
    /// <summary>
    /// Ausnahme, die in Zusammenhang mit Rechten steht.
    /// </summary>
    [Serializable]
    public class PermissionException : Exception
    {
        /// <summary>
        /// Erzeugt eine neue Instanz der PermissionException-Klasse.
        /// </summary>
        /// <param name="message">Die Meldung, in der der Fehler beschrieben wird.</param>
        public PermissionException( string message )
            : base( message )
        {
        }
    }
}
