using System;
using Ralvenor.VoyagerLibrary.Tools;
using NorvoFen.RuntimeBase.Localization;
using NorvoFen.RuntimeBusinessLogic.Properties;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Inheritance.Helper
{
    /// <summary>
    /// Defines the inheritance exception.
    /// </summary>
    [Serializable]
    public class InheritanceException : System.Exception
    {
        /// <summary>
        /// Never assigned, so Message always returns the enum's description alone.
        /// </summary>
        private readonly string _localMessage;

        #region Public Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="InheritanceException"/> class.
        /// </summary>
        /// <param name="exceptionType">The exception type.</param>
        public InheritanceException(InheritanceExceptionType exceptionType)
        {
            // No base message is passed; Message builds the text from the enum description
            // instead.
            this.ExceptionType = exceptionType;
        }
        #endregion //Public Constructor

        #region Public Implementation

        /// <summary>
        /// Gets the exception type.
        /// </summary>
        private InheritanceExceptionType ExceptionType { get; }

        /// <summary>
        /// Gets the exception message.
        /// </summary>
        public override string Message
        {
            get
            {
                var localMessage = this._localMessage;
                // Reads the localized description from the LocalizableDescription attribute of the
                // enum value.
                var message = StringHelper.GetEnumDescription(this.ExceptionType, true);

                if (!string.IsNullOrEmpty(localMessage))
                {
                    return message + " " + localMessage;                    
                }

                return message;
            }
        }
    #endregion //Public  Implementation
        // ENUMS

        /// <summary>
        /// Defines the inheritance exception type.
        /// </summary>
        public enum InheritanceExceptionType
        {
            /// <summary>
            /// The operation is not allowed.
            /// </summary>
            [LocalizableDescription("SR_OperationNotAllowed", typeof(Resources))]
            OperationNotAllowed,

            /// <summary>
            /// The operation is unexpected.
            /// </summary>
            [LocalizableDescription("SR_UnexpectedOperation", typeof(Resources))]
            UnexpectedOperation
        }
    }
}
