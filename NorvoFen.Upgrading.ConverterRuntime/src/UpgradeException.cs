/*
 * Defines an exception for upgrade failures that can record the stage, upgrading or validating, in
 * which the failure happened.
 */
using System;
using System.Security;
using System.Security.Permissions;
namespace NorvoFen.Upgrading.ConverterRuntime.Upgrading
{
    [Serializable]
    public class UpgradeException : Exception
    {

        public enum UpgradeStage
        {
            Unknown,
            Upgrading,
            Validating
        }
  
        public UpgradeException() { }
        public UpgradeException(string message)
            : base(message) { }
        
        public UpgradeException(string message, 
            System.Exception inner)
            : base(message, inner) { }

        protected UpgradeException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }

        /// <summary>
        /// No constructor sets this, so callers assign it after construction; otherwise it stays
        /// Unknown, the enum's zero value.
        /// </summary>
        public UpgradeStage Stage { get; set; }

    }
}
