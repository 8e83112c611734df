using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Ralvenor.VoyagerLibrary.Logging;

namespace NorvoFen.LegacyRuntimeBase.Sys
{
	/// <summary>
	///	Helper/extension functions for working with CultureInfos.
	/// </summary>
	public static class CultureHelper
	{
		/// <summary>
		/// Each call builds a new array, so changing it does not change the list. The first entry,
		/// en-US, is the fallback in lookups.
		/// </summary>
		public static CultureInfo[] SupportedUICultures
		{
			get
			{
				var retVal = new List<CultureInfo>
				                  	{
				                  		new CultureInfo(@"en-US"),
				                  		new CultureInfo(@"de-DE"),
				                  	};
				return retVal.ToArray();
			}
		}

		/// <summary>
		/// Same cultures and order as SupportedUICultures. The first entry is the fallback for
		/// spell checking.
		/// </summary>
		private static IList<CultureInfo> supportedSpellCheckerCultures
		{
			get
			{
				var retVal = new List<CultureInfo>
				                  	{
				                  		new CultureInfo(@"en-US"),
				                  		new CultureInfo(@"de-DE"),
				                  	};
				return retVal.ToArray();
			}
		}

		public static CultureInfo GetSupportedUICultureFromTwoLetterIsoLanguageName(string twoLetterIsoLanguageName)
		{
			return doGetCultureFromTwoLetterIsoLanguageName(SupportedUICultures, twoLetterIsoLanguageName);
		}

		public static CultureInfo GetSupportedSpellCheckerCultureFromTwoLetterIsoLanguageName(string twoLetterIsoLanguageName)
		{
			return doGetCultureFromTwoLetterIsoLanguageName(supportedSpellCheckerCultures, twoLetterIsoLanguageName);
		}

		/// <summary>
		///	Sets a new culture (formatting issues) for all UI elements - especialy needed if the application language was switched after 
		///	the main form was initialized.
		/// </summary>
		/// <param name="ci"></param>
		public static void ApplyCultureToAllUIElements(CultureInfo ci)
		{
			LogCentral.Current.LogInfo(string.Format("Applying culture '{0}' to all UI elements.", ci.Name));
			// The chain assigns right to left: Application.CurrentCulture, then the thread UI
			// culture, then the thread culture. ci must not be null.
			Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = Application.CurrentCulture = ci;
		}

		/// <summary>
		/// Sets a new culture to the current thread's CurrentCulture and CurrentUICulture (formatting and translation issues).
		/// </summary>
		/// <param name="ci"></param>
		public static void ApplyCultureToCurrentThread(CultureInfo ci)
		{
			LogCentral.Current.LogInfo(string.Format("Applying culture '{0}' to current thread.", ci.Name));
			// Only the calling thread changes. Other threads keep their cultures.
			Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = ci;
		}

		/// <summary>
		/// Is the given language suported for spell checking (available speller)?
		/// </summary>
		/// <param name="language2">Two-chars only.</param>
		public static bool IsSupportedLanguage2ForSpellChecking(string language2)
		{
			// Null, empty, or any length other than two throws. The match ignores case.
			if (string.IsNullOrEmpty(language2) || language2.Length != 2)
			{
				throw new ArgumentException();
			}
			return supportedSpellCheckerCultures.Any(ci => string.Compare(language2, ci.TwoLetterISOLanguageName, StringComparison.OrdinalIgnoreCase) == 0);
		}

		/// <summary>
		/// Expects a number of cultures and searches for the one whose language matches the given culture - or the first given culture otherwise
		/// </summary>
		/// <param name="cultureInfos">The supported cultures</param>
		/// <param name="cultureInfoToMatch"></param>
		/// <returns>The best fitting culture or the first given culture otherwise</returns>
		public static CultureInfo GetMatchingCulture(CultureInfo[] cultureInfos, CultureInfo cultureInfoToMatch)
		{
			// An empty or null list returns null instead of a fallback. cultureInfoToMatch must
			// not be null. The first match by language wins, so "de-AT" returns "de-DE".
			if (cultureInfos == null || cultureInfos.Length <= 0)
			{
				return null;
			}
			foreach (CultureInfo cultureInfo in cultureInfos)
			{
				if (string.Compare(cultureInfo.TwoLetterISOLanguageName, cultureInfoToMatch.TwoLetterISOLanguageName, StringComparison.OrdinalIgnoreCase) == 0)
				{
					return cultureInfo;
				}
			}
			return cultureInfos[0];
		}

		private static CultureInfo doGetCultureFromTwoLetterIsoLanguageName(IList<CultureInfo> cultureToSearchIn, string twoLetterIsoLanguageName)
		{
			// A null name fails on Length. Any length other than two throws ArgumentException.
			if (twoLetterIsoLanguageName.Length != 2)
			{
				throw new ArgumentException();
			}
			foreach (CultureInfo cultureInfo in cultureToSearchIn)
			{
				if (string.Compare(cultureInfo.TwoLetterISOLanguageName.Substring(0, 2), twoLetterIsoLanguageName, StringComparison.OrdinalIgnoreCase) == 0)
				{
					return cultureInfo;
				}
			}
			// An unknown language falls back to the list's first culture, en-US.
			return cultureToSearchIn[0];
		}

		/// <summary>
		///	Searches the supported UI cultures and returns the two-letter language of the one matching the given culture, or of the first supported UI culture otherwise.
		/// </summary>
		public static string GetSupportedLanguage2(CultureInfo cultureInfo)
		{
			// The culture's Name must have at least two characters. Only its first two are
			// compared, so "de-CH" maps to "de".
			string searched = cultureInfo.Name.Substring(0, 2);
			foreach (CultureInfo knownCulture in SupportedUICultures)
			{
				string cultureLang2 = knownCulture.Name.Substring(0, 2);
				if (string.Compare(cultureLang2, searched, StringComparison.OrdinalIgnoreCase) == 0)
				{
					return knownCulture.TwoLetterISOLanguageName;
				}
			}
			return SupportedUICultures[0].TwoLetterISOLanguageName;
		}
	}
}
