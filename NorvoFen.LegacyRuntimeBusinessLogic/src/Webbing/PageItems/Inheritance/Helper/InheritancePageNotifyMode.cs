/*
 * Notification points for pages: before or after storing an existing page, or after storing a new
 * one; there is no delete case.
 */
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;

using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Inheritance.Helper
{
	public enum InheritancePageNotifyMode
	{
		BeforeStoreExisting,
		AfterStoreExisting,
		AfterStoreNew
	}
}
