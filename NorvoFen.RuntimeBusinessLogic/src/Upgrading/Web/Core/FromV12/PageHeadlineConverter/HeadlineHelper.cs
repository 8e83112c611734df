/*
 * Detects and removes show_pagetitle conditionals in the HTML templates of a project's layout.
 * Both public methods look at the *.html files in the layout's templates folder and do nothing
 * when that folder is missing. RemovePageTitleFromDefault first checks with
 * HasShowPageTitleAttributeInDefault. It then rewrites a file only when doRemove changed its text.
 */
#region Using Directives

using System;
using System.Diagnostics;
using System.Text.RegularExpressions;
using ZetaLongPaths;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Upgrading.Web.Core.FromV12.PageHeadlineConverter
{
	using WebProject = NorvoFen.RuntimeBusinessLogic.Webbing.Projects.WebProject;
	internal static class HeadlineHelper
	{
		public static bool HasShowPageTitleAttributeInDefault(WebProject project)
		{
			string searchPath = ZlpPathHelper.Combine(project.SettingsLayout.LayoutFolderPath, "templates");
			if (ZlpIOHelper.DirectoryExists(searchPath))
			{
				ZlpFileInfo[] allDefaultHtmlFiles = ZlpIOHelper.GetFiles(searchPath, "*.html");
				foreach (ZlpFileInfo defaultHtmlFileInformation in allDefaultHtmlFiles)
				{
					string content = ZlpIOHelper.ReadAllText(defaultHtmlFileInformation.FullName);
					// The match ignores case and needs word boundaries, so SHOW_PAGETITLE counts
					// but show_pagetitles does not.
					if (content != null && Regex.IsMatch(content, @"\bshow_pagetitle\b", RegexOptions.IgnoreCase))
					{
						return true;
					}
				}
				return false;
			}
			return false;
		}

		public static void RemovePageTitleFromDefault(WebProject project)
		{
			if (HasShowPageTitleAttributeInDefault(project))
			{
				string searchPath = ZlpPathHelper.Combine(project.SettingsLayout.LayoutFolderPath, "templates");
				if (ZlpIOHelper.DirectoryExists(searchPath))
				{
					ZlpFileInfo[] allDefaultHtmlFilePaths = ZlpIOHelper.GetFiles(searchPath, "*.html");
					foreach (ZlpFileInfo defaultHtmlFileInformation in allDefaultHtmlFilePaths)
					{
						string content = ZlpIOHelper.ReadAllText(defaultHtmlFileInformation.FullName);
						if (String.IsNullOrEmpty(content) == false)
						{
							string newContent = doRemove(content);

							// We only re-write the file if we have actually made changes,
							// so that unchanged files keep their timestamp.
							if (newContent != content)
							{
								ZlpIOHelper.WriteAllText(defaultHtmlFileInformation.FullName, newContent, null);
							}
						}
					}
				}
			}
		}

		private static string doRemove(string content)
		{
			// Example: "<$ if show_pagetitle $>Title<$ end if $>" is removed whole. "<$if" with no
			// space after "<$" does not match, because the pattern needs whitespace there. Only
			// the first match is traced; the replacement below applies the same pattern to every
			// match.
			Match m1 = Regex.Match(content, @"<\$\s+if(?:(?!\$>).)+?show_pagetitle.+?<\$\s*end\s+if\s*\$>", RegexOptions.IgnoreCase);
			if (m1.Success)
			{
				Trace.TraceInformation(m1.Value);
			}

			// Lazy matching removes each if-block whose if tag holds show_pagetitle up to its
			// nearest end-if; without RegexOptions.Singleline "." skips newlines, so only blocks
			// on one line are removed.
			string ret = Regex.Replace(content, @"<\$\s+if(?:(?!\$>).)+?show_pagetitle.+?<\$\s*end\s+if\s*\$>", String.Empty, RegexOptions.IgnoreCase);

			return ret;
		}
	}
}
