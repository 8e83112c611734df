/*
 * A plain list of content files with no members of its own.
 */
using System.Collections.Generic;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.ContentImportExport
{
	public class ContentFileCollection : List<ContentFile>
	{
	}
}
