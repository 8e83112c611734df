/*
 * Four notification points for page items: before storing an existing item, after storing a new or
 * existing one, and after deletion.
 */
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;

using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Inheritance.Helper
{
	public enum InheritancePageItemNotifyMode
	{
		BeforeStoreExisting,
		AfterStoreNew,
		AfterStoreExisting,
		AfterDelete
	}
}
