/*
 * Runs the legacy runtime's full upgrade on one web project and copies the outcome into the
 * converter's own result object. Upgrade builds an UpgradeInformation from the caller's settings,
 * the shared MinimumLegacyHost and a project loaded on first use. It passes that to
 * UpgradeController.UpgradeEverything, then sorts the returned entries by type and turns the
 * rebuild suggestion into two flags. A null upgrade result yields empty arrays, false flags and
 * null folder paths. The project is cached in a field, so the instance given to the upgrade is the
 * same one closed afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing;
using NorvoFen.LegacyRuntimeBusinessLogic.Upgrading;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Downloading;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.Upgrading.MainConverter.App;
using NorvoFen.Upgrading.MainConverter.Upgrading.Main;

namespace NorvoFen.Upgrading.MainConverter.Upgrading.Legacy
{
	internal sealed class LegacyUpgradeController
	{
		/// <summary>
		/// Input settings, read in Upgrade and getInfoWebProject and never changed here.
		/// </summary>
		private readonly MainUpgradeInformation _info;
		/// <summary>
		/// Output object that Upgrade fills in place, so the caller sees the results through its
		/// own reference.
		/// </summary>
		private readonly MainUpgradeResult _result;
		/// <summary>
		/// Null until getInfoWebProject first runs, then reused by every later call.
		/// </summary>
		private NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.WebProject _webProject;

		public LegacyUpgradeController(MainUpgradeInformation info, MainUpgradeResult result)
		{
			this._info = info;
			this._result = result;
		}

		public void Upgrade()
		{
			// Most settings are copied straight from _info. The host and project come from the
			// helpers below, and the project is loaded here if it is not loaded yet.
			var ui = new UpgradeInformation
			{
				TotalSteps = 8,
				Force = this._info.Force,
				Host = getInfoHost(),
				IsMajorUpgrade = this._info.IsMajorVersionUpgrade,
				LayoutDownloadProcessImplementer = null,
				MajorUpgradeFromVersion = this._info.MajorUpgradeFromVersion,
				Progress = this._info.Progress,
				WebProject = getInfoWebProject(),
				KeepTemporaryProjectOnError = this._info.KeepTemporaryProjectOnError,
				IgnoreValidationErrors = this._info.IgnoreValidationErrors,
			};
			var result = UpgradeController.UpgradeEverything(ui);
			this._result.Errors = getResultErrors(result);
			this._result.Warnings = getResultWarnings(result);
			this._result.Infos = getResultInfos(result);
			this._result.WantBuild = getResultWantBuild(result);
			this._result.WantRebuild = getResultWantRebuild(result);
			// Each result-derived value is guarded against a null upgrade result, like the helper
			// methods above.
			this._result.TemporaryFolderPath = result != null ? result.TemporaryFolderPath : null;
			this._result.TemporaryProjectOnErrorFolderPath = result != null ? result.TemporaryProjectOnErrorFolderPath : null;
			// The log files are attached whatever the upgrade outcome.
			this._result.AdditionalFilesToSendDuringProjectReporting = MainHost.GetLogFiles();
			getResultIgnoredValidationExceptions(this._result, result);
			// This call returns the cached project rather than loading a new one, so the project
			// closed is the one that was upgraded.
			getInfoWebProject().Close(false, true);
		}

		/// <summary>
		/// The new exceptions from ur come first and any already on mur follow. For example, ur [A]
		/// and mur [B] give [A, B]. Afterwards mur.IgnoredValidationExceptions is always a non-null
		/// array, empty if neither side had any.
		/// </summary>
		private static void getResultIgnoredValidationExceptions(MainUpgradeResult mur, UpgradeResult ur)
		{
			var list = new List<Exception>();
			if (ur != null && ur.IgnoredValidationExceptions != null)
			{
				list.AddRange(ur.IgnoredValidationExceptions);
			}
			if (mur.IgnoredValidationExceptions == null)
			{
				mur.IgnoredValidationExceptions = list.ToArray();
			}
			else
			{
				list.AddRange(mur.IgnoredValidationExceptions);
				mur.IgnoredValidationExceptions = list.ToArray();
			}
		}

		private NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.WebProject getInfoWebProject()
		{
			if (this._webProject == null)
			{
				this._webProject = getInfoHost().ManufactureNewWebProject(false);
				// Every open check this project raises is reported as successful.
				this._webProject.Events.CheckOpen.Add(delegate(object sender, WebProjectCheckOpenEventArgs e)
				{
					e.Success = true;
				});
				// The configured path may name either a file or a folder, so it is wrapped as a
				// file-or-directory info.
				this._webProject.Load(new ZlpFileOrDirectoryInfo(this._info.WebProjectFileOrFolderPath));
			}
			return this._webProject;
		}

		private static NorvoFen.LegacyRuntimeBusinessLogic.AppHost.IRuntimeBusinessLogicHost getInfoHost()
		{
			var result = MinimumLegacyHost.Current;
			return result;
		}

		/// <summary>
		/// Keeps only the Error entries in their original order. For example, entries (Error,"a"),
		/// (Warning,"b"), (Error,"c") give ["a","c"]. The result is empty when ur or its entry list
		/// is null.
		/// </summary>
		private static string[] getResultErrors(UpgradeResult ur)
		{
			var list = new List<string>();
			if (ur != null && ur.ErrorsAndWarnings != null)
			{
				// Item1 holds the entry type and Item2 holds the message text.
				list.AddRange(ur.ErrorsAndWarnings.Where(eaw => eaw.Item1 == UpgradeResult.EntryType.Error).Select(eaw => eaw.Item2));
			}
			var result = list.ToArray();
			return result;
		}

		/// <summary>
		/// Same filtering as getResultErrors, keeping only Warning entries.
		/// </summary>
		private static string[] getResultWarnings(UpgradeResult ur)
		{
			var list = new List<string>();
			if (ur != null && ur.ErrorsAndWarnings != null)
			{
				list.AddRange(ur.ErrorsAndWarnings.Where(eaw => eaw.Item1 == UpgradeResult.EntryType.Warning).Select(eaw => eaw.Item2));
			}
			var result = list.ToArray();
			return result;
		}

		/// <summary>
		/// Same filtering as getResultErrors, keeping only Info entries.
		/// </summary>
		private static string[] getResultInfos(UpgradeResult ur)
		{
			var list = new List<string>();
			if (ur != null && ur.ErrorsAndWarnings != null)
			{
				list.AddRange(ur.ErrorsAndWarnings.Where(eaw => eaw.Item1 == UpgradeResult.EntryType.Info).Select(eaw => eaw.Item2));
			}
			var result = list.ToArray();
			return result;
		}

		/// <summary>
		/// Only a suggested rebuild counts as a rebuild, and only a suggested build counts
		/// as a build, so the two flags are never both true.
		/// </summary>
		private static bool getResultWantRebuild(UpgradeResult ur)
		{
			var result = ur != null && ur.RebuildSuggestion == UpgradeResult.RebuildType.Rebuild;
			return result;
		}

		private static bool getResultWantBuild(UpgradeResult ur)
		{
			var result = ur != null && ur.RebuildSuggestion == UpgradeResult.RebuildType.Build;
			return result;
		}
	}
}
