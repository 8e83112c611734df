/*
 * Signals failures in cloud project operations and carries an ExceptionType; only the (type,
 * message) constructor sets it, so the other constructors leave Type at Unknown, the enum's zero
 * value.
 */
using System;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Cloud
{
    [Serializable]
    public class CloudException : Exception
    {
        #region Constructors
        public CloudException()
        {
        }

        public CloudException(ExceptionType exceptionType, string message)
            : base(message)
        {
            Type = exceptionType;
        }

        public CloudException(string message, Exception inner)
            : base(message, inner)
        {
        }
        #endregion

        #region Properties
        public ExceptionType Type { get; }
        #endregion

        #region Nested types
        public enum ExceptionType
        {
            Unknown,
            LockedByOther,
            RESTORED_SITE_NOT_FOUND_ON_CLOUD
        }
        #endregion
    }
}
