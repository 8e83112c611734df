using System;
using System.Collections.Generic;
using System.Linq;
using NorvoFen.LegacyRuntimeBase.Localization;
using NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web;
using Ralvenor.VoyagerLibrary.Common.Collections;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Upgrading
{
	/// <summary>
	/// Represents the result of upgrading a web project.
	/// </summary>
	public sealed class UpgradeResult
	{
		public UpgradeResult()
		{
			ErrorsAndWarnings=
				new List<MyTuple<EntryType,string>>();
			IgnoredValidationExceptions=
				new List<Exception>();
		}

		#region Public

		/// <summary>
		/// True only when the list holds at least one error or warning; info entries alone show
		/// nothing.
		/// </summary>
		public bool AnythingToShowToEndUser
		{
			get
			{
				return ( ErrorsAndWarnings.Count>0 && hasWarningsOrErrors );
			}
		}

		private bool hasWarningsOrErrors
		{
			get
			{
				return
					ErrorsAndWarnings.Any( delegate( MyTuple<EntryType, string> i )
					{
						return ( i.Item1==EntryType.Error )||( i.Item1==EntryType.Warning );
					} );
			}
		}

		public string ProjectBasePath { get; set; }

		/// <summary>
		/// A list of warnings that are present in the temporary project.
		/// Non-empty list indicates that the upgrade have added warnings.
		/// </summary>
		public List<MyTuple<EntryType,string>> ErrorsAndWarnings { get; private set; }

		/// <summary>
		/// A list of ignored validation exteptions.
		/// </summary>
		public List<Exception> IgnoredValidationExceptions { get; private set; }

		/// <summary>
		/// Gets or sets information about whether upgrade is a major version upgrade (cannot be 
		/// downgarded by simply using an older NorvoFen 11 version).
		/// </summary>
		public bool IsMajorVersionUpgrade { get; internal set; }

		/// <summary>
		/// Gets or sets the temporary project folder where possible valid project.config
		/// file went to and the original was stored.
		/// </summary>
		public string TemporaryProjectOnErrorFolderPath { get; set; }

		/// <summary>
		/// Some backward compatibility changes are done by the PRODUCER during upgrade.
		/// With this property you can find out which type of final activity is best to
		/// produce a perfect result after the upgrade.
		/// </summary>
		public RebuildType RebuildSuggestion { get; internal set; }

		public bool HasErrors
		{
			get
			{
				// True if any entry is an error; warnings do not count.
				return ErrorsAndWarnings.Any( i=>i.Item1==EntryType.Error );
			}
		}

		public enum EntryType
		{
			[LocalizableDescription("EntryType_Error",typeof(WebUpgradingResources))]
			Error,
			[LocalizableDescription("EntryType_Warning",typeof(WebUpgradingResources))]
			Warning,
			[LocalizableDescription("EntryType_Info",typeof(WebUpgradingResources))]
			Info,
		}

		public enum RebuildType
		{
			/// <summary>
			/// Intended if no rebuild activity is neccessary after validation.
			/// </summary>
			None,

			/// <summary>
			/// Intended after CreateNewProjectWithCompleteAssetInfo operation.
			/// Normally a call to Build() is enough.
			/// </summary>
			Build,

			/// <summary>
			/// Intended after Update operation.
			/// Normally a call to Rebuild is mandatory.
			/// </summary>
			Rebuild,
		}

		/// <summary>
		/// Empty if no temporary stuff has been created during upgrade.
		/// </summary>
		public string TemporaryFolderPath { get; set; }

		#endregion
	}
}
