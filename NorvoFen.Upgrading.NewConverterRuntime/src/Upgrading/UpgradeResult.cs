using System;
using System.Collections.Generic;
using System.Linq;
using NorvoFen.RuntimeBase.Localization;
using NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Web;

namespace NorvoFen.Upgrading.NewConverterRuntime.Upgrading
{
	/// <summary>
	/// Result of upgrading
	/// </summary>
	public sealed class UpgradeResult
	{
		/// <summary>
		/// Type of an entry
		/// </summary>
		public enum EntryType
		{
			/// <summary>
			/// Error or Fehler
			/// </summary>
			[LocalizableDescription(nameof(WebUpgradingResources.EntryType_Error), typeof(WebUpgradingResources))]
			Error,

			/// <summary>
			/// Warning or Warnung
			/// </summary>
			[LocalizableDescription(nameof(WebUpgradingResources.EntryType_Warning), typeof(WebUpgradingResources))]
			Warning,

			/// <summary>
			/// Info or Information
			/// </summary>
			[LocalizableDescription(nameof(WebUpgradingResources.EntryType_Info), typeof(WebUpgradingResources))]
			Info,
		}

		/// <summary>
		/// Rebuild suggestion
		/// </summary>
		public enum RebuildType
		{
			/// <summary>
			/// No, website creation is not needed
			/// </summary>
			None,

			/// <summary>
			/// Yes, website creation is needed
			/// </summary>
			Build,

			/// <summary>
			/// Yes, website needs to be totally rebuilt
			/// </summary>
			Rebuild,
		}

		#region Properties

		/// <summary>
		/// Indicates whether the upgrader wants to provide information to the end-user
		/// </summary>
		public bool AnythingToShowToEndUser
		{
			// True when there are end-user infos, or when at least one entry is a warning or an
			// error. Info entries alone do not count.
			get
			{
				return
					!string.IsNullOrWhiteSpace(EndUserInfos) ||
					(
						ErrorsWarningsAndInfos.Count > 0 &&
						hasWarningsOrErrors
					);
			}
		}

		/// <summary>
		/// Indicates whether there are warnings or errors
		/// </summary>
		private bool hasWarningsOrErrors
		{
			// Error and Warning count here; Info and any other entry type do not.
			get
			{
				return ErrorsWarningsAndInfos.Any(i =>
					{
						switch (i.Item1)
						{
							case EntryType.Error:
							case EntryType.Warning:
								return true;

							default:
								return false;
						}
					});
			}
		}

		/// <summary>
		/// Indicates the old project path --- new as in, it is NOT
		/// the original input path, but a temporary folder during
		/// upgrade
		/// </summary>
		public string ProjectBasePath { get; set; }
		/// <summary>
		/// Indicates whether this was a major upgrade, e.g. from 
		/// "Version 1" to "Version 2"
		/// </summary>
		public bool IsMajorVersionUpgrade { get; internal set; }

		/// <summary>
		/// For a major version upgrade, this states the folder path of the temporary project, if
		/// there has been an error during upgrading - likely, only the most recent
		/// temporary copy will be put here (that could be the the 2nd but last copy
		/// if something went awfully wrong!).
		/// </summary>
		public string TemporaryProjectOnErrorFolderPath { get; set; }

		/// <summary>
		/// Website rebulding suggestion
		/// </summary>
		public RebuildType RebuildSuggestion { get; internal set; }

		/// <summary>
		/// Output preparation or Website creation did not finish,
		/// so no web success output will finally be present.
		/// </summary>
		public bool OutputPreparationIncomplete { get; internal set; }

		/// <summary>
		/// Indicates whether there HasErrors
		/// </summary>
		public bool HasErrors
		{
			// Only Error entries count. Warnings do not make this true.
			get
			{
				return ErrorsWarningsAndInfos.Any(i =>
				{
					switch (i.Item1)
					{
						case EntryType.Error:
							return true;

						default:
							return false;
					}
				});
			}
		}
		
		/// <summary>
		/// Additional infos for the end user (i.e. notifications that may be ignored since upgrading
		/// being successful)
		/// </summary>
		public string EndUserInfos { get; set; }

		/// <summary>
		/// Use this list to show things like 1. warning about this and that, 2. about errors that have occurred,
		/// and 3. maybe some infos about status besides notifications above.
		/// </summary>
		public List<Tuple<UpgradeResult.EntryType, string>> ErrorsWarningsAndInfos { get; } = new List<Tuple<EntryType, string>>();

		/// <summary>
		/// Where do the warnings and errors come from? Which exceptions have been caught?
		/// </summary>
		public List<Exception> Exceptions { get; } = new List<Exception>();
	    /// <summary>
	    /// Contains exceptions that are usually thrown during validation but have been ignored by the user
	    /// (either because this option is set or the user clicked OK when this was asked in a dialog).
	    /// </summary>
	    public List<Exception> IgnoredValidationExceptions { get; } = new List<Exception>();

		#endregion
	}
}
