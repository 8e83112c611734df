using System;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Core
{
	/// <summary>
	/// This is a weird exception type which is temporarilly used to notify 
	/// the user about a problem in the writtein script.
	/// </summary>
	[Serializable]
	public class RenderScriptNotifyException : Exception
	{
		#region Constructor

		/// <summary>
		/// Private so the only ways to make one are ThrowNew (wrapping) and Create (unwrapping).
		/// </summary>
		private RenderScriptNotifyException(string message)
			: base(message)
		{
		}

		#endregion Constructor

		#region Static helpers to wrap or unwrap

		// INFO: as the program internally relies on exceptions to unwind process
		// on severe problems we throw such an exception when the script code demands so
		// (lib_ThrowNotifyException("msg")). By using this class we support special exception
		// handlers at all necessary code places to handle these exceptions in a unique way.
		// Unfortunately there's a complicated exception wrapper structure being flung around
		// and very often we only get the raw stack trace message for the exception, and not 
		// the structured exception info. We rely on special tokens in the stack trace message
		// identifying that this exception is a specific RenderScriptNotifyException which 
		// must be called back to the user.

		private const string MessageWrapperPrefix = "<<<<<<<<<BEFORE<<<<<<<<";

		/// <summary>
		/// Both markers must survive in the message text; detection requires both to be present.
		/// </summary>
		private const string MessageWrapperSuffix = ">>>>>>>>>AFTER>>>>>>>>>";

		/// <summary>
		/// Determines whether the given message text makes the impression 
		/// the wrap from a script exception (lib_ThrowNotifyException) .
		/// </summary>
		public static bool IsRenderScriptNotifyException(string rawMessage)
		{
			// Only checks that both markers are there, not their order, so any text with both
			// markers anywhere counts.
			return !string.IsNullOrEmpty(rawMessage)
				&& rawMessage.Contains(RenderScriptNotifyException.MessageWrapperPrefix)
				&& rawMessage.Contains(RenderScriptNotifyException.MessageWrapperSuffix);
		}
		/// <summary>
		/// Extracts the "true" message contained in the possibly 
		/// "polluted" raw exception message.
		/// </summary>
		private static string ExtractMessage(string rawMessage)
		{
			// Removes every occurrence of the markers but leaves any text around them, such as
			// stack trace lines, in place.
			if(string.IsNullOrEmpty(rawMessage))
				return rawMessage;
			// what we've thrown are the real markers! 
			return rawMessage.Replace(MessageWrapperPrefix, string.Empty).Replace(MessageWrapperSuffix, string.Empty);
		}

		/// <summary>
		/// Transforms the raw message string into an Exception object.
		/// </summary>
		public static RenderScriptNotifyException Create(string rawMessage)
		{
			return new RenderScriptNotifyException(ExtractMessage(rawMessage));
		}

		/// <summary>
		/// Throws a new RenderScriptNotifyException with the specified message.
		/// </summary>
		public static void ThrowNew(string message)
		{
			// A null message becomes empty text between the markers.
			string newMessageText = string.Format("{0}{1}{2}", MessageWrapperPrefix, message, MessageWrapperSuffix);
			throw new RenderScriptNotifyException(newMessageText);
		}

		#endregion Static helpers to wrap or unwrap
	}
}
