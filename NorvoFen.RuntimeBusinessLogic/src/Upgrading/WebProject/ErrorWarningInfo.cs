using System;

namespace NorvoFen.RuntimeBusinessLogic.Upgrading.WebProject
{
	/// <summary>
	///   This class is essentially for the upgrade-prologue-script to notify the user about problems. Usually projects stored as system
	///   projects are converted to friendly projects (system projects are always succeed in loading as they are assumed high-priority things)
	///   so the Upgrading is a great place to let the user know where it failed, why and what it skipped when doing the conversion.
	/// </summary>
	public sealed class ErrorWarningInfo
	{
		/// <summary>
		/// Severity of the entry.
		/// </summary>
		public WebProjectUpgradeResultEntryType Type
		{
			get;
			set;
		}

		public string Text
		{
			get;
			set;
		}

		/// <summary>
		/// Text and Error are set independently; either may be left unset.
		/// </summary>
		public Exception Error
		{
			get;
			set;
		}
	}
}
