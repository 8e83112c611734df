/*
 * Exception type for workflow errors, providing the standard constructors, including the protected
 * serialization constructor.
 */
using System;
using System.Runtime.Serialization;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.OperationalAspects.Workflow
{
    public class WorkflowException : Exception
    {
        public WorkflowException() { }
        public WorkflowException(string message) : base(message) { }
        protected WorkflowException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        public WorkflowException(string message, Exception innerException) : base(message, innerException) { }
    }
}
