/*
 * Deletes recycler entries whose folder has not been written to for longer than a configurable
 * number of days. It lists every entry, explicit ones included, through the recycler controller
 * and removes each expired folder inside a file-access protector. A failure on one entry is logged
 * and does not stop the others.
 */
using System;

using MoreLinq;

using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Tools.Storage;

using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.Recycler.Models;

using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Recycler.Controllers;

public sealed class RecyclerAutoCleanupController
{
	private WebProject project;

	private const int defaultKeepDays = 30;

	/// <summary>
	/// Re-read from persisted settings on each access, so it is evaluated once per entry; 30 is
	/// passed as the fallback.
	/// </summary>
	private int keepEntriesForDays =>
		PersistanceHelper.RestoreValue("recycler.keepEntriesForDays").ToInt32(defaultKeepDays);

	public RecyclerAutoCleanupController(WebProject project)
	{
		this.project = project;
	}

	public void CleanupOldEntries()
	{
		var controller = new RecyclerController(project);
		var items = controller.GetDeletedItems(showExplicit: true);

		items.ForEach(
			entry =>
			{
				// Age is measured from the folder's last write time, not from the model's
				// CreatedAt. With 30 days, a folder last written 31 days ago gives a date one day
				// in the past, so it is deleted.
				if (entry.LoadedFromFolder.LastWriteTime.AddDays(keepEntriesForDays) < DateTime.Now)
				{
					try
					{
						ZspSimpleFileAccessProtector.Protect(() =>
						{
							entry.LoadedFromFolder.SafeDelete();
						});
					}
					catch (Exception ex)
					{
						ex.LogWarn($"Ignoring exception during deletion of old recycler entry „{entry.LoadedFromFolder}“.");
						// Leaves only this entry's lambda; ForEach continues with the next entry.
						return;
					}
				}
			});
	}
}
