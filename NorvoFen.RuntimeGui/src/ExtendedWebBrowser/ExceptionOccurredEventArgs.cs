/*
 * Wraps an exception, set once at construction, as read-only event data.
 */
using System;

namespace NorvoFen.RuntimeGui.ExtendedWebBrowser
{
	public class ExceptionOccurredEventArgs : EventArgs
	{
		public Exception Exception { get; }
		public ExceptionOccurredEventArgs(Exception exception) => Exception = exception;
	}
}
