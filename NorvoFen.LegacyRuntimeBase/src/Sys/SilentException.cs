/*
 * Defines an exception that can carry an optional parameterless callback, which whoever catches it
 * runs through PerformAction.
 */
namespace NorvoFen.LegacyRuntimeBase.Sys
{
    using System;

    public class SilentException : Exception
    {
        /// <summary>
        /// Only the delegate constructor sets this; the other constructors leave it null, so
        /// PerformAction then does nothing.
        /// </summary>
        private readonly ActionDelegate _action;

        public SilentException()
        {
        }

        public SilentException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public SilentException(ActionDelegate action)
        {
            _action = action;
        }

        public void PerformAction()
        {
            if (_action != null)
            {
_action();
}
}

        public delegate void ActionDelegate();
    }
}
