/*
 * Collects HTML snippets from three folders in a fixed order: the global folder, then the user
 * folder, then the web project's local folder. Each *.html file is read into an HtmlFragment.
 * Titles are compared case-insensitively and an already seen title is skipped, so the earliest
 * folder holding a given file name wins. Files whose text is empty or whitespace are dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ralvenor.VoyagerLibrary.Common;
using ZetaLongPaths;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.FolderStorages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.HtmlFragments
{
	public sealed class HtmlFragmentsController
	{
		/// <summary>
		/// The environment is cast to IGlobalFolderEnvironment on every call, so it must implement
		/// that interface or GetFragments throws InvalidCastException.
		/// </summary>
		private readonly object _environment;
		private readonly WebProject _webProject;

		public HtmlFragmentsController(object environment, WebProject webProject)
		{
			_environment = environment;
			_webProject = webProject;
		}

		public HtmlFragment[] GetFragments()
		{
			// The array order is the precedence order for duplicate titles. A null or missing
			// folder is skipped by doProcessFolder rather than failing.
			ZlpDirectoryInfo[] folders = new[]
			                             	{
			                             		((IGlobalFolderEnvironment) _environment).FolderStorageManager.GlobalHtmlFragmentsFolder,
			                             		((IGlobalFolderEnvironment) _environment).FolderStorageManager.UserHtmlFragmentsFolder,
			                             		_webProject.SettingsGeneral.LocalHtmlFragmentsFolder
			                             	};
			List<HtmlFragment> result = new List<HtmlFragment>();
			foreach (ZlpDirectoryInfo folder in folders)
				doProcessFolder(folder, result);
			return result.ToArray();
		}

		private static void doProcessFolder(ZlpDirectoryInfo folder, ICollection<HtmlFragment> result)
		{
			if (folder != null && folder.Exists)
			{
				foreach(ZlpFileInfo file in folder.GetFiles("*.html"))
				{
					string fileNameWithOutExtension = ZlpPathHelper.GetFileNameWithoutExtension(file.Name);
					// The linear scan over the collected list is case-insensitive, so Footer.html
					// in the global folder hides footer.html in the local folder.
					if (!result.Any(r => string.Equals(r.Title, fileNameWithOutExtension, StringComparison.InvariantCultureIgnoreCase)))
					{
						string content = doReadFile(file);
						// The title check runs before the content check, so a blank file adds
						// nothing and does not block a same-named, non-blank file in a later
						// folder.
						if (!string.IsNullOrWhiteSpace(content))
							result.Add(new HtmlFragment { Title = fileNameWithOutExtension, Html = content });
					}
				}
			}
		}
		
		
		private static string doReadFile(ZlpFileInfo file)
		{
			return UnicodeString.ReadTextFile(file, (Encoding)null);
		}
	}
}
