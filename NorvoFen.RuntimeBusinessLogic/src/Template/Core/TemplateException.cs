/*
 * Exception type for errors in template processing, carrying only a message.
 */
namespace NorvoFen.RuntimeBusinessLogic.Template.Core
{
	public class TemplateException : System.ApplicationException
	{
		public TemplateException(string message)
			: base(message)
		{
		}
	}
}
