/*
 * Exception for inheritance rule violations that carries an InheritanceExceptionType. Its Message
 * starts with the type's localized description, read from the enum's LocalizableDescription
 * attribute via StringHelper, and appends any text given to the constructor.
 */
#region

using System;
using Ralvenor.VoyagerLibrary.Tools;
using NorvoFen.LegacyRuntimeBase.Localization;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;

#endregion

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Inheritance.Helper
{
    [Serializable]
    public class InheritanceException : Exception
    {
        /// <summary>
        /// Each value names a resource key whose localized text becomes the start of Message.
        /// </summary>
        public enum InheritanceExceptionType
        {
            [LocalizableDescription("SR_OperationNotAllowed", typeof (Resources))]
            OperationNotAllowed,

            [LocalizableDescription("SR_UnexpectedOperation", typeof (Resources))]
            UnexpectedOperation,
        }

        /// <summary>
        /// Keeps the constructor text separately because Message is overridden and never returns
        /// the base message; it stays null with the type-only constructor.
        /// </summary>
        private readonly string _localMessage;

        public InheritanceException(InheritanceExceptionType exceptionType)
            : base()
        {
            ExceptionType = exceptionType;
        }

        public InheritanceException(InheritanceExceptionType exceptionType, string message)
            : base(message)
        {
            _localMessage = message;
            ExceptionType = exceptionType;
        }

        public InheritanceException(InheritanceExceptionType exceptionType, string message, Exception inner)
            : base(message, inner)
        {
            _localMessage = message;
            ExceptionType = exceptionType;
        }

        public InheritanceExceptionType ExceptionType { get; private set; }

        /// <summary>
        /// For OperationNotAllowed with text "x", this returns the localized description, a space,
        /// then "x". Null or empty text returns the description alone.
        /// </summary>
        public override string Message
        {
            get
            {
                string description = StringHelper.GetEnumDescription(ExceptionType);
                string localMessage = _localMessage;
                if (!String.IsNullOrEmpty(localMessage))
                {
                    return String.Format("{0} {1}", description, localMessage);
                }
                return description;
            }
        }
    }
}
