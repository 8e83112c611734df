/*
 * Gathers reminders, pages and articles of a project into one flat list of planning items, in that
 * order. Before each of the three sources and once more before returning, it checks for
 * cancellation and whether project monitoring is paused, so a long collection can stop between
 * stages. Reminders become point-in-time items whose start and end are both the due date and whose
 * state is None. Pages and articles are included only when at least one of their begin or end
 * dates is valid, and get an Active or Inactive state from their current activity.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Ralvenor.VoyagerLibrary.Common.IO;

using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.TimePlanning.Reminders;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.TimePlanning.General;

public static class TimePlanningOverviewController
{
	public static TimePlanningGeneralItemModel[] GetAll(WebProject project, Cancelable cancelable = null)
	{
		List<TimePlanningGeneralItemModel> result = [];

		CancelHelper.CheckThrowCancel(cancelable);
		project.CheckThrowTbbProjectMonitoringPaused();

		result.AddRange(
			new TimePlanningReminderController(project)
			.GetAllReminders()
			.Select(r =>
				new TimePlanningGeneralItemModel
				{
					ID = r.Id,
					Type = TimePlanningGeneralItemType.Reminder,
					Title = r.Title,
					ValidFrom = r.Due,
					ValidTo = r.Due,
					State = TimePlanningGeneralStateType.None
				}
			));

		CancelHelper.CheckThrowCancel(cancelable);
		project.CheckThrowTbbProjectMonitoringPaused();

		result.AddRange(
			project.PageManager.GetAllPagesWithValidity()
			.Where(
				r =>
					DateTimeHelper.IsDateValid(r.ActiveBegin) ||
					DateTimeHelper.IsDateValid(r.ActiveEnd)
			)
			.Select(r =>
				new TimePlanningGeneralItemModel
				{
					ID = r.ID,
					Type = TimePlanningGeneralItemType.Page,
					Title = r.TitleOrName,
					ValidFrom = r.ActiveBegin,
					ValidTo = r.ActiveEnd,
					State = r.IsActive ? TimePlanningGeneralStateType.Active : TimePlanningGeneralStateType.Inactive,
				}
			));

		CancelHelper.CheckThrowCancel(cancelable);
		project.CheckThrowTbbProjectMonitoringPaused();

		result.AddRange(
			project.ArticleManager.GetAllArticlesWithValidity()
				.Where(
					r =>
						DateTimeHelper.IsDateValid(r.ActiveBegin) ||
						DateTimeHelper.IsDateValid(r.ActiveEnd)
				)
				.Select(r =>
					new TimePlanningGeneralItemModel
					{
						ID = r.ID,
						Type = TimePlanningGeneralItemType.Article,
						Title = string.IsNullOrWhiteSpace(r.Name) ? "–" : r.Name,
						ValidFrom = r.ActiveBegin,
						ValidTo = r.ActiveEnd,
						State = r.IsActive ? TimePlanningGeneralStateType.Active : TimePlanningGeneralStateType.Inactive,
					}
				));

		CancelHelper.CheckThrowCancel(cancelable);
		project.CheckThrowTbbProjectMonitoringPaused();

		return result.ToArray();
	}
}
