/*
 * An exception whose message travels between two marker strings. ThrowNew wraps the text and
 * throws. IsRenderScriptNotifyException looks for both markers in a raw message, and Create strips
 * them to rebuild the exception.
 */
using System;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Core
{
	[Serializable]
	public class RenderScriptNotifyException : Exception
	{
		#region Constants

		private const string MessageWrapperPrefix = "<<<<<<<<<BEFORE<<<<<<<<";
		private const string MessageWrapperSuffix = ">>>>>>>>>AFTER>>>>>>>>>";

		#endregion Constants


		#region Constructors

		private RenderScriptNotifyException(string message)
			: base(message)
		{
		}

		#endregion Constructors


		#region Other Methods

		/// <summary>
		/// Needs both markers somewhere in the text, in any order. Null or empty text gives false.
		/// </summary>
		public static bool IsRenderScriptNotifyException(string rawMessage)
		{
			return !string.IsNullOrEmpty(rawMessage)
				&& rawMessage.Contains(MessageWrapperPrefix)
				&& rawMessage.Contains(MessageWrapperSuffix);
		}

		private static string ExtractMessage(string rawMessage)
		{
			if (string.IsNullOrEmpty(rawMessage))
				return rawMessage;

			// Removes every occurrence of both markers, so any text outside the markers stays in
			// the message.
			return rawMessage.Replace(MessageWrapperPrefix, string.Empty).Replace(MessageWrapperSuffix, string.Empty);
		}

		public static RenderScriptNotifyException Create(string rawMessage)
		{
			return new RenderScriptNotifyException(ExtractMessage(rawMessage));
		}

		public static void ThrowNew(string message)
		{
			var msg = string.Format("{0}{1}{2}",
				MessageWrapperPrefix,
				message,
				MessageWrapperSuffix);

			throw new RenderScriptNotifyException(msg);
		}
		#endregion Other Methods
	}
}
