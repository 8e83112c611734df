/*
 * Decides whether loading a project is refused and, if so, throws ProjectLoadForbiddenException
 * carrying JSON kept in the project's dynamic settings. StoreProjectLoadDisabled writes the
 * disabled flag and the JSON and then flushes them. CheckThrowForbidden reads both values back
 * through the same settings keys.
 */
using System;
using System.Configuration;
using System.Threading.Tasks;
using NorvoFen.CommonInterfaces;
using NorvoFen.LicensingV12;
using NorvoFen.LicensingV125;
using Ralvenor.VoyagerLibrary.Common;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Loading;

public sealed class ProjectLoadForbiddenController
{
	private WebProject _project;

	/// <summary>
	/// A true global app setting always forbids loading. Otherwise the stored flag counts only
	/// under a freeware license or when the per-install force setting is true; in every other case
	/// the result is false.
	/// </summary>
	private bool isprojectLoadForbidden
	{
		get
		{
			if (!ConvertHelper.ToBoolean(ConfigurationManager.AppSettings["globalForceFreewareForProjectLoadForbiddenCheck"]))
			{
				if (!LicenseManager.Instance.IsFreeware && !ConvertHelper.ToBoolean(ConfigurationManager.AppSettings["forceFreewareForProjectLoadForbiddenCheck"]))
				{
					return false;
				}
				return ConvertHelper.ToBoolean(_project.SettingsDynamic["projectLoadDisabled.disabled"]);
			}
			return true;
		}
	}

	public ProjectLoadForbiddenController(WebProject project)
	{
		_project = project;
	}

	public void StoreProjectLoadDisabled(bool projectLoadDisabled, string additionalJson)
	{
		_project.SettingsDynamic["projectLoadDisabled.additionalJson"] = additionalJson;
		_project.SettingsDynamic["projectLoadDisabled.disabled"] = projectLoadDisabled;
		// Flushes after setting both keys, so the flag and its JSON are persisted together.
		_project.SettingsDynamic.Flush();
	}

	public async Task CheckThrowForbidden(Func<Task> actionBeforeThrow = null)
	{
		if (!isprojectLoadForbidden)
		{
			return;
		}
		LogAndTraceHelper.LogInfo("Projekt-Laden ist deaktiviert, werfe jetzt Fehler.");
		// Read before the callback runs. The value is null if the stored entry is missing or is
		// not a string.
		string json = _project.SettingsDynamic["projectLoadDisabled.additionalJson"] as string;
		if (actionBeforeThrow != null)
		{
			// Awaited before the throw. If the callback itself throws, that exception propagates
			// and ProjectLoadForbiddenException is never raised.
			await actionBeforeThrow();
		}
		throw new ProjectLoadForbiddenException("Laden des Projekts ist deaktiviert.\r\n\r\nBitte erwerben Sie eine kommerzielle Lizenz.", json);
	}
}
