/*
 * Picks one element kind rather than combinable flags; None is zero, so an unset value means none,
 * and there is no Widget member.
 */
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;

using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.StylesCaching
{
	public enum PageItemSelectElementType
	{
		None,
		Article,
		Database,
		Form,
	}
}
