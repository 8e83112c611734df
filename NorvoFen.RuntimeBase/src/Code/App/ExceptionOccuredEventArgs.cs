/*
 * Carries an exception to handlers of Host's ExceptionOccured event, and lets a handler record how
 * handling should be routed in RoutingResult.
 */
using System;

namespace NorvoFen.RuntimeBase.Code.App
{
	/// <summary>Event arguments for the <see cref="NorvoFen.RuntimeBase.Code.AppHost.Host.ExceptionOccured">corresponding event</see>.</summary>
	public class ExceptionOccuredEventArgs : EventArgs
	{
		public enum HandlerRoutingResult
		{
			Default,
			Continue,
			Stop,
		}

		/// <summary>
		/// Starts as Default, the enum's zero value, until a handler assigns RoutingResult.
		/// </summary>
		private HandlerRoutingResult _routingResult;
		private readonly Exception _exception;

		public ExceptionOccuredEventArgs(Exception exception)
		{
			_exception = exception;
		}

		public Exception Exception
		{
			get { return _exception; }
		}

		public HandlerRoutingResult RoutingResult
		{
			get { return _routingResult; }
			set { _routingResult = value; }
		}
	}
}
