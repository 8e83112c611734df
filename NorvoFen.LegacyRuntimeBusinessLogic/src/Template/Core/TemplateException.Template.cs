/*
 * Exception for template errors, carrying only a message.
 */
using System;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Core
{
    public class TemplateException : ApplicationException
    {
        public TemplateException(string message)
            : base(message)
        {
        }
    }
}
