/*
 * Expands IntelligentInclude directives in place for every .css, .html and .txt file under a
 * project folder. Expand hands the folder to processEverything, which gathers the files
 * recursively and passes each one to processStylesCssFile. That method runs
 * IntelligentInclude.Process with a placeholder resolver tied to the host's global layouts folder.
 * A missing file is logged and skipped, and any other include failure stops the run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using ZetaLongPaths;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Logging;
using IntelligentInclude;

namespace NorvoFen.RuntimeBusinessLogic.Upgrading.Web.Core.FromV12
{
	#region IntelligentIncludeExpander
	public class IntelligentIncludeExpander
	{
		#region Public methods
		#region Expand
		public void Expand(IRuntimeBusinessLogicHost host, string projectBaseFolderPath)
		{
			processEverything(host, projectBaseFolderPath);
		}
		#endregion
		#endregion

		#region Private methods
		#region processEverything
		private static void processEverything(IRuntimeBusinessLogicHost host, string baseFolderPath)
		{
			List<ZlpFileInfo> stylesCssfilePaths = new List<ZlpFileInfo>();
			// The list holds the CSS files first, then the HTML files, then the text files, and
			// they are processed in that order.
			stylesCssfilePaths.AddRange(ZlpIOHelper.GetFiles(baseFolderPath, "*.css", SearchOption.AllDirectories));

			// All files with hardcoded resources
			stylesCssfilePaths.AddRange(ZlpIOHelper.GetFiles(baseFolderPath, "*.html", SearchOption.AllDirectories));

			// All files with hardcoded resources
			stylesCssfilePaths.AddRange(ZlpIOHelper.GetFiles(baseFolderPath, "*.txt", SearchOption.AllDirectories));

			foreach (ZlpFileInfo stylesCssfilePath in stylesCssfilePaths)
			{
				processStylesCssFile(host, stylesCssfilePath);
			}
		}
		#endregion

		#region processStylesCssFile
		private static void processStylesCssFile(IRuntimeBusinessLogicHost host, ZlpFileInfo stylesFilePath)
		{
			// A file that no longer exists when its turn comes is skipped without notice.
			if (stylesFilePath.Exists)
			{
				try
				{
					string filePath = stylesFilePath.FullName;
					bool renderOnlyIfOld = false;
					IntelligentIncludeParameter iip = new IntelligentIncludeParameter()
					{
						DontThrowOnReasons = new IntelligentIncludeException.ExceptionReason[] { IntelligentIncludeException.ExceptionReason.FileNotFound },
						Log = delegate(string logString) { },
						ResolvePlaceholder = delegate(string placeholder)
						{
							// Only "zpincludes+2" is resolved, compared without regard to case. It
							// maps to ZPIncludes\1\2\, one level above the global layouts folder.
							// Every other placeholder resolves to an empty string.
							if (placeholder.Equals("zpincludes+2", StringComparison.InvariantCultureIgnoreCase))
							{
								return ZlpPathHelper.Combine(host.FolderStorageManager.GlobalLayoutsFolder.FullName, @"..\ZPIncludes\1\2\");
							}
							return String.Empty;
						}
					};
					IntelligentInclude.IntelligentInclude.Process(filePath, renderOnlyIfOld, iip);
				}
				catch (IntelligentIncludeException iie)
				{
					// FileNotFound is logged as info and the file is skipped. Any other reason is
					// rethrown with its stack intact, which ends the loop in processEverything and
					// leaves the remaining files unprocessed.
					if (iie.Reason == IntelligentIncludeException.ExceptionReason.FileNotFound)
					{
						LogCentral.Current.LogInfo(string.Format("Ignoring exception while expanding IntelligentIncludes for file path '{0}'.", stylesFilePath.FullName), iie);
						return;
					}
					throw;
				}
			}
		}
		#endregion
		#endregion
	}
	#endregion
}
