/*
 * An ApplicationException that carries only a caller-supplied message.
 */
using System;

namespace NorvoFen.RuntimeBusinessLogic.Template
{
	public class TemplateException : ApplicationException
	{
		public TemplateException(string message)
			: base(message)
		{

		}
	}
}
