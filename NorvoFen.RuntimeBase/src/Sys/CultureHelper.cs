/*
 * Keeps the UI and spell-checker culture lists, maps a language code or culture onto an entry of
 * those lists, and applies a chosen culture to the current thread or to the WinForms application
 * as well. Each lookup falls back to the first list entry when nothing matches. Each list property
 * builds new CultureInfo objects on every read.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using NorvoFen.CommonInterfaces;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBase.Sys;

public static class CultureHelper
{
	public static CultureInfo[] SupportedUICultures
	{
		get
		{
			// Order matters: index 0 (en-US) is the fallback for every lookup in this class.
			var result = new List<CultureInfo> { new ("en-US"), new ("de-DE") };
			return result.ToArray ();
		}
	}

	private static IList<CultureInfo> supportedSpellCheckerCultures
	{
		get
		{
			var result = new List<CultureInfo> { new ("en-US"), new ("de-DE") };
			return result.ToArray ();
		}
	}


	/// <summary>
	/// The code must be exactly two characters, otherwise ArgumentException is thrown. Example:
	/// "fr" matches no entry and yields en-US.
	/// </summary>
	public static CultureInfo GetSupportedUICultureFromTwoLetterIsoLanguageName (string twoLetterIsoLanguageName)
	{
		return doGetCultureFromTwoLetterIsoLanguageName (SupportedUICultures, twoLetterIsoLanguageName);
	}

	public static CultureInfo GetSupportedSpellCheckerCultureFromTwoLetterIsoLanguageName (string twoLetterIsoLanguageName)
	{
		return doGetCultureFromTwoLetterIsoLanguageName (supportedSpellCheckerCultures, twoLetterIsoLanguageName);
	}

	public static void ApplyCultureToAllUIElements (CultureInfo ci)
	{
		LogAndTraceHelper.LogInfo ("Applying culture „" + ci.Name + "“ to all UI elements.");

		// The chained assignment gives the WinForms application culture and both thread cultures
		// the same object.
		Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = Application.CurrentCulture = ci;
	}

	public static void ApplyCultureToCurrentThread (CultureInfo ci)
	{
		LogAndTraceHelper.LogInfo ("Applying culture „" + ci.Name + "“ to current thread.");
		Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = ci;
	}

	/// <summary>
	/// Returns the first array entry with the same two-letter language, and returns the first entry
	/// if none matches. A null or empty array yields null.
	/// </summary>
	public static CultureInfo GetMatchingCulture (CultureInfo[] cultureInfos, CultureInfo cultureInfoToMatch)
	{
		if ((cultureInfos == null) || (cultureInfos.Length <= 0))
		{
			return null;
		}

		foreach (var cI in cultureInfos)
		{
			if (cI.TwoLetterISOLanguageName.EqualsNoCase (cultureInfoToMatch.TwoLetterISOLanguageName))
			{
				return cI;
			}
		}

		return cultureInfos[0];
	}

	private static CultureInfo doGetCultureFromTwoLetterIsoLanguageName (IList<CultureInfo> cultureToSearchIn, string twoLetterIsoLanguageName)
	{
		if (twoLetterIsoLanguageName.Length != 2)
		{
			throw new ArgumentException ();
		}

		foreach (var item in cultureToSearchIn)
		{
			if (item.TwoLetterISOLanguageName.Substring (0, 2).EqualsNoCase (twoLetterIsoLanguageName))
			{
				return item;
			}
		}

		return cultureToSearchIn[0];
	}

	public static string GetSupportedLanguage2 (CultureInfo cultureInfo)
	{
		// Compares the first two characters of the culture name. Example: "de-AT" gives "de" and
		// returns "de", while "fr-FR" matches nothing and returns "en".
		var twoIso = cultureInfo?.Name.Substring (0, 2);

		foreach (var cI in SupportedUICultures)
		{
			if (cI.Name.Substring (0, 2).EqualsNoCase (twoIso))
			{
				return cI.TwoLetterISOLanguageName;
			}
		}

		return SupportedUICultures[0].TwoLetterISOLanguageName;
	}
}
