using System;
using System.Text.RegularExpressions;
using Zeta.EnterpriseLibrary.Common.Sys;
using Zeta.EnterpriseLibrary.Tools.DataStructures;

namespace NorvoFen.RuntimeBase.Code.Sys {
	/// <summary>
	/// Provides helper methods for use with exceptions.
	/// </summary>
	public class ExceptionHelper {
		/// <summary>
		/// search pattern for substitution
		/// </summary>
		private const string _SEARCHPATTERN = @"#data\(\s*\'?([^'\)]+)\'?\s*\)";
		/// <summary>
		/// static, compiled regex for fast repeated processing and lower memory consumption
		/// </summary>
		private static readonly Regex _rx = new Regex(_SEARCHPATTERN, RegexOptions.Compiled);

		/// <summary>
		/// Gets the message of an exception with its #data directives replaced
		/// by the matching values of the exception's data collection.
		/// </summary>
		/// <returns>Message of the exception with the #data directives replaced</returns>
		public static string GetTextWithReplacedDataValues(Exception x) {
			// A null message is returned unchanged; only messages containing "#data" go through
			// the regex.
			string messageText = x.Message;
			if((messageText != null) && messageText.Contains("#data")) {
				MatchCollection matches = _rx.Matches(messageText);
				foreach(Match match in matches) {
					var groups = ProducerStringHelper.GetEffectiveMatchGroups(match);
					string identifier = groups[1].Value;
					// A key missing from Data, or mapped to null, becomes an empty string, so the
					// directive disappears from the text instead of staying visible.
					string newValue = (x.Data[identifier] == null) ? string.Empty : x.Data[identifier].ToString();
					// Replace swaps every occurrence of the matched text, so a directive repeated
					// in the message is filled on the first pass and later matches of it find
					// nothing left to replace.
					messageText = messageText.Replace(match.Value, newValue);
				}
			}
			return messageText;
		}

	}
}
