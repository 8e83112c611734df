using System;
using ZetaLongPaths;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Template.Core.Entities;

namespace NorvoFen.RuntimeBusinessLogic.Upgrading.Template.Core.FromV10
{
	internal sealed class TemplateMdb2XmlHelper
	{
		/// <summary>
		/// True only when the folder exists and contains "template.mdb". A missing folder gives
		/// false.
		/// </summary>
		public static bool IsMdbTemplate(ZlpDirectoryInfo templateFolderPath)
		{
			if (templateFolderPath.Exists)
			{
				string templateDbFilePath = ZlpPathHelper.Combine(templateFolderPath.FullName, "template.mdb");
				return ZlpIOHelper.FileExists(templateDbFilePath);
			}
			return false;
		}

		public static bool IsXmlTemplate(ZlpDirectoryInfo templateFolderPath)
		{
			// Die Prüfung auf die "*.zptpl" muss bleiben, da es in alten Projekten vorkommt, das Schema bzw. der Aufbau
			// von "template.xml" nicht mit der Version kompatibel ist, in der man das Projekt öffnet.
			if (templateFolderPath.Exists)
			{
				string templateXmlFilePath = ZlpPathHelper.Combine(templateFolderPath.FullName, "template.xml");
				// Either a "template.xml" file or any "*.zptpl" file counts. A folder that also
				// holds "template.mdb" is therefore reported as both formats.
				return ZlpIOHelper.FileExists(templateXmlFilePath) || templateFolderPath.GetFiles(@"*.zptpl").Length > 0;
			}
			return false;
		}
	}
}
