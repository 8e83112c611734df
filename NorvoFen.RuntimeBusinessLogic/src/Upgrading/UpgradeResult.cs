/*
 * Collects the outcome of an upgrade run: a list of entries that each pair a severity with a
 * message text, plus the project base path, whether a major version jump happened and which
 * rebuild is suggested. Callers add entries to ErrorsAndWarnings, then read
 * AnythingToShowToEndUser or HasErrors to decide what to report. A list holding only Info entries
 * never counts as something to show.
 */
using System.Collections.Generic;
using System.Linq;
using Ralvenor.VoyagerLibrary.Common.Collections;
using NorvoFen.RuntimeBase.Localization;
using NorvoFen.RuntimeBusinessLogic.Upgrading.Web;

namespace NorvoFen.RuntimeBusinessLogic.Upgrading
{
	public sealed class UpgradeResult
	{
		public UpgradeResult()
		{
			// The list is created here and its setter is private, so it is not null after
			// construction and callers can only change its contents.
			ErrorsAndWarnings = new List<MyTuple<EntryType, string>>();
		}

		/// <summary>
		/// This is the one to be used by the calling code!
		/// </summary>
		public bool AnythingToShowToEndUser
		{
			get { return ErrorsAndWarnings.Count > 0 && hasWarningsOrErrors; }
		}

		private bool hasWarningsOrErrors
		{
			get { return ErrorsAndWarnings.Any(i => i.Item1 == EntryType.Error || i.Item1 == EntryType.Warning); }
		}

		public string ProjectBasePath { get; set; }
		public List<MyTuple<EntryType, string>> ErrorsAndWarnings { get; private set; }
		public bool IsMajorVersionUpgrade { get; internal set; }
		public RebuildType RebuildSuggestion { get; internal set; }

		public bool HasErrors
		{
			get { return ErrorsAndWarnings.Any(i => i.Item1 == EntryType.Error); }
		}

		public enum EntryType
		{
			[LocalizableDescriptionAttribute("EntryType_Error", typeof(WebUpgradingResources))]
			Error,

			[LocalizableDescriptionAttribute("EntryType_Warning", typeof(WebUpgradingResources))]
			Warning,

			[LocalizableDescriptionAttribute("EntryType_Info", typeof(WebUpgradingResources))]
			Info
		}

		public enum RebuildType
		{
			None,
			Build,
			Rebuild
		}
	}
}
