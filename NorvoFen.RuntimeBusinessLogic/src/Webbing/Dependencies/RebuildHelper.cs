/*
 * Forces a full rebuild of a web project: it marks every page dirty, queues a job to copy all
 * peripheral files, and then flags the next build as a rebuild-all build.
 */
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Rendering;
using NorvoFen.RuntimeBusinessLogic.Rendering.Engine;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Dependencies
{
	public static class RebuildHelper
	{
		public static void SetWebProjectRebuildAll(WebProject webProject, StoreInformation storeInformation)
		{
			webProject.DependencyManager.SetAllPagesDirty("Benutzer hat explizit ein 'Rebuild all' übers Hauptmenü getriggert.", PageSetDirtyMode.All);

			// The using block disposes the file-operation manager as soon as the copy job has been
			// queued.
			using (RenderFileOperationManager fopman = new RenderFileOperationManager(webProject, storeInformation))
			{
				fopman.AddTodoJobCopyAllPeripheralFiles();
			}

			new RebuildCompanion(webProject).MarkNextBuildHasRebuildAllFlag();
		}
	}
}
