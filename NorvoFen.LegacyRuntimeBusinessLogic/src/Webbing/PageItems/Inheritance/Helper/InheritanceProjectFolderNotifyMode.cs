/*
 * Notification points for project folders, limited to storing an existing folder, either before or
 * after.
 */
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;

using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Inheritance.Helper
{
	public enum InheritanceProjectFolderNotifyMode
	{
		BeforeStoreExisting,
		AfterStoreExisting
	}
}
