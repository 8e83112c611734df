using System.Collections.Generic;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Databases
{
	/// <summary>
	/// Implements a collection of web database item objects.
	/// </summary>
	public class WebDatabaseItemCollection : List<WebDatabaseItem>
	{
	}
}
