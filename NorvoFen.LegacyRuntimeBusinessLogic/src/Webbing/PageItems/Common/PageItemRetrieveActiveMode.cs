/*
 * Chooses whether page item lookups return active items, inactive items, or both;
 * ActiveAndInactive is zero, so it is the default value.
 */
using Ralvenor.VoyagerLibrary.Common;

using Ralvenor.VoyagerLibrary.Data;


namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common
{
	public enum PageItemRetrieveActiveMode
	{
		ActiveAndInactive,
		OnlyActive,
		OnlyInactive
	}
}
