/*
 * Turns exception messages into display text: a SOAP exception message is cut down to its readable
 * part, and #data(key) placeholders are replaced with values from the exception's Data dictionary.
 * GetTextWithReplacedDataValues runs the cleanup first and then the replacement.
 */
#region using

using System;
using System.Resources;
using System.Text.RegularExpressions;
using System.Web.Services.Protocols;

#endregion

namespace NorvoFen.LegacyRuntimeBase.Sys
{
	public static class ExceptionHelper
	{
		/// <summary>
		/// Matches #data(key) or #data('key') with optional spaces; the first group holds the key
		/// text without the quotes.
		/// </summary>
		private const string SearchPattern = @"#data\(\s*\'?([^'\)]+)\'?\s*\)";
		private static readonly Regex Rx = new Regex (SearchPattern);

		/// <summary>
		/// For a SoapException, keeps the text after the first '---&gt;' up to the next newline,
		/// strips the listed type names, colons and leading dots, and shrinks runs of up to four
		/// spaces to one; ' System.ArgumentException: Bad id' becomes 'Bad id'. Other exceptions
		/// return Message unchanged.
		/// </summary>
		public static string CleanupSoapExceptionMessage (Exception exception)
		{
			if (exception is SoapException)
			{
				string ret = exception.Message;
				if (!string.IsNullOrEmpty (ret))
				{
					if (ret.Contains ("--->"))
						ret = ret.Substring (ret.IndexOf ("--->", StringComparison.Ordinal) + "--->".Length);
					if (ret.Contains ("\n"))
						ret = ret.Substring (0, ret.IndexOf ('\n'));
					ret = ret.Replace (typeof (SoapException).FullName, string.Empty);
					ret = ret.Replace (typeof (System.ApplicationException).FullName, string.Empty);
					ret = ret.Replace (typeof (Exception).FullName, string.Empty);
					ret = ret.Replace (typeof (ArgumentException).FullName, string.Empty);
					ret = ret.Replace (typeof (NullReferenceException).FullName, string.Empty);
					ret = ret.Trim ().Trim (new[] {':'}).Trim ();
					ret = ret.Trim ().TrimStart (new[] {'.'}).Trim ();
					ret = ret.Replace (":", string.Empty);
					ret = ret.Replace ("  ", " ");
					ret = ret.Replace ("  ", " ");
				}
				return ret;
			}
			return exception.Message;
		}

		public static string GetTextWithReplacedDataValues (Exception x)
		{
			string result = CleanupSoapExceptionMessage (x);
			if (result.Contains ("#data"))
			{
				MatchCollection matches = Rx.Matches (result);
				foreach (Match mainMatch in matches)
				{
					var matchGroups = ProducerStringHelper.GetEffectiveMatchGroups (mainMatch);
					string matchKey = matchGroups[1].Value;
					string matchValue = x.Data[matchKey] == null ? string.Empty : x.Data[matchKey].ToString ();
					result = result.Replace (mainMatch.Value, matchValue);
				}
			}

			return result.Trim ();
		}
	}
}
