/*
 * Reads the raw client input and server result JSON strings that a ServerBackendException carries
 * in its Data under "inputJson" and "resultJson". It parses the result into a JObject only when
 * NorvoFenJsonHelper.IsValidJson accepts it.
 */
using Newtonsoft.Json.Linq;
using NorvoFen.RuntimeBase.Sys;

namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.RemoteWebApi
{
	public static class ServerBackendExceptionExtensions
	{
		#region Public methods

		public static string GetClientInputRawJson(this ServerBackendException e)
		{
			// A null exception, or an entry that is not a string, yields null.
			return e?.Data["inputJson"] as string;
		}

		public static string GetServerResultRawJson(this ServerBackendException e)
		{
			return e?.Data["resultJson"] as string;
		}

		public static JObject GetServerResultJson(this ServerBackendException e)
		{
			var resultJson = GetServerResultRawJson(e);
			// Text the helper rejects gives null instead of a parse attempt.
			return NorvoFenJsonHelper.IsValidJson(resultJson) ? JObject.Parse(resultJson) : null;
		}

		#endregion
	}
}
