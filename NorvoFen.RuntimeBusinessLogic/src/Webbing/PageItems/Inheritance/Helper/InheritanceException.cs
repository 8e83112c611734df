/*
 * Exception raised by inheritance operations, carrying an InheritanceExceptionType that selects a
 * localized text. Its Message is built when read: the description that
 * StringHelper.GetEnumDescription returns for the type, followed by a space and the caller's
 * message when one was given. The constructor without a message leaves the stored message null, so
 * Message is then the description alone.
 */
using System;
using NorvoFen.RuntimeBase.Localization;
using NorvoFen.RuntimeBusinessLogic.Properties;
using Ralvenor.VoyagerLibrary.Tools;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Inheritance.Helper
{
    [Serializable]
    public class InheritanceException : Exception
    {
        /// <summary>
        /// Kept apart from the base message so the Message override can append it after the type
        /// description.
        /// </summary>
        private readonly string _localMessage;

        public enum InheritanceExceptionType
        {
            [LocalizableDescription("SR_OperationNotAllowed", typeof(Resources))]
            OperationNotAllowed,

            [LocalizableDescription("SR_UnexpectedOperation", typeof(Resources))]
            UnexpectedOperation
        }

        public InheritanceException(InheritanceExceptionType exceptionType)
        {
            this.ExceptionType = exceptionType;
        }
       
        public InheritanceException(InheritanceExceptionType exceptionType, string message)
            : base(message)
        {
            _localMessage = message;
            this.ExceptionType = exceptionType;
        }

         public InheritanceException(InheritanceExceptionType exceptionType,
                                      string message, Exception inner)
            : base(message, inner)
        {
            _localMessage = message;
            this.ExceptionType = exceptionType;
        }

         public InheritanceExceptionType ExceptionType { get; private set; }

         /// <summary>
         /// Example: with OperationNotAllowed and the message "Page locked", the result is the
         /// description for OperationNotAllowed, then a space, then "Page locked"; with a null or
         /// empty message only the description is returned.
         /// </summary>
         public override string Message
         {
             get
             {
                 string localMessage = _localMessage;
                 string resultMessage = StringHelper.GetEnumDescription(ExceptionType);
                 if (!string.IsNullOrEmpty(localMessage))
                 {
                     return string.Format("{0} {1}", resultMessage, localMessage);
                 }
                 return resultMessage;
             }
         }
    }
}
