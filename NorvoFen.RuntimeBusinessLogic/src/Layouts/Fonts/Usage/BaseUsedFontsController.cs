/*
 * Keeps a list of font usages as XML in a project's dynamic settings, under a key that each
 * subclass supplies. A read reloads the settings when the caller asks to bypass the cache or when
 * the stored text is empty. Every write serializes the whole list and flushes the settings. Adding
 * or removing a font first rereads the stored list, then changes it and writes it back whole.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Collections;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Usage;

public abstract class BaseUsedFontsController
{
	[JsonIgnore]
	private WebProject WebProject { get; }

	protected abstract string Key { get; }

	protected BaseUsedFontsController(WebProject webProject)
	{
		WebProject = webProject;
	}

	/// <summary>
	/// Duplicates are judged by the first family in each Family value, ignoring case. For example,
	/// "'Open Sans', serif" and "open sans" both reduce to Open Sans and count as one entry.
	/// </summary>
	public IEnumerable<FontUsage> GetAllWebFontsThatNeedToBeIncluded(IEnumerable<string> additionalWebFontFamilesToTakeIntoAccount = null, bool bypassCache = false)
	{
		return getFonts(additionalWebFontFamilesToTakeIntoAccount, bypassCache).DistinctByBy((FontUsage x, FontUsage y) => FontsDetector.CheckExtractWebFontFamily(x.Family).EqualsNoCase(FontsDetector.CheckExtractWebFontFamily(y.Family))).ToList();
	}

	private void setFonts(List<FontUsage> value, bool wantNotifyWebFonts)
	{
		string text = value.SerializeToXml();
		WebProject.SettingsDynamic[Key] = text;
		WebProject.SettingsDynamic.Flush(wantNotifyWebFonts);
		LogAndTraceHelper.LogInfo("Remembered Web Fonts from '" + Key + "': " + text);
	}

	private List<FontUsage> getFonts(IEnumerable<string> additionalWebFontFamilesToTakeIntoAccount, bool bypassCache)
	{
		// A missing setting reads as empty text, which also forces the reload below.
		string text = WebProject.SettingsDynamic[Key]?.ToString() ?? string.Empty;
		if (bypassCache || string.IsNullOrEmpty(text))
		{
			WebProject.SettingsDynamic.Reload();
			text = WebProject.SettingsDynamic[Key]?.ToString() ?? string.Empty;
		}

		// Extra families are appended only to the returned list, as usages with only Family set.
		// They are never written back to the settings.
		List<FontUsage> list = FontUsageExtensions.DeserializeFromXml(text).ToList();
		string[] array = additionalWebFontFamilesToTakeIntoAccount?.ToArray();
		if (array != null && array.Any())
		{
			list.AddRange(array.Select((string a) => new FontUsage { Family = a }));
		}

		return list;
	}

	public void AddFont(FontUsage font, bool wantNotifyWebFonts = true)
	{
		LogAndTraceHelper.LogInfo($"Adding Web Font to '{Key}': '{font.Family}', '{font.Kind}', '{font.UsingElementID}'.");
		// Removes any earlier entry with the same family (ignoring case), kind and element ID.
		// Adding the same usage twice therefore leaves one entry.
		RemoveAllFonts((FontUsage f) => f.Family.EqualsNoCase(font.Family) && f.Kind == font.Kind && f.UsingElementID == font.UsingElementID, wantNotifyWebFonts: true);
		List<FontUsage> list = getFonts(null, bypassCache: true);
		list.Add(font);
		setFonts(list, wantNotifyWebFonts);
	}

	public void RemoveAllFonts(Predicate<FontUsage> removePredicate, bool wantNotifyWebFonts = true)
	{
		List<FontUsage> list = getFonts(null, bypassCache: true);
		// A null or empty stored list is left alone, so nothing is written or flushed.
		if (list?.Count > 0)
		{
			list.RemoveAll(removePredicate);
			setFonts(list, wantNotifyWebFonts);
		}
	}

	public void RemoveAllFonts(bool wantNotifyWebFonts = true)
	{
		LogAndTraceHelper.LogInfo("Removing all Web Fonts from '" + Key + "'.");
		setFonts(new List<FontUsage>(), wantNotifyWebFonts);
	}
}
