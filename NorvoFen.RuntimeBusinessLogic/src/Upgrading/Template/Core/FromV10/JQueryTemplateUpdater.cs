using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using ZetaLongPaths;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.AppHost;

namespace NorvoFen.RuntimeBusinessLogic.Upgrading.Template.Core.FromV10
{
	internal sealed class JQueryTemplateUpdater
	{
		private readonly IRuntimeBusinessLogicHost _host;

		public JQueryTemplateUpdater(IRuntimeBusinessLogicHost host)
		{
			_host = host;
		}

		/// <summary>
		/// Null or empty content is returned unchanged.
		/// </summary>
		public string UpdateJQueryReference(string content)
		{
			if (!String.IsNullOrEmpty(content))
			{
				return doUpdateJQueryReference(content);
			}
			else
			{
				return content;
			}
		}

		private string doUpdateJQueryReference(string content)
		{
			// Suche die höchste jQuery-Version im Verzeichnis "Scripting/ServerSideScripting/jQuery".
			string currentJQueryFileName = getJQueryFileName();
			if (currentJQueryFileName != null)
			{
				// Die gefundene höchste Version ist "currentJQueryFileName". Prüfe, ob die jQuery-Referenzen
				// auf die höchste Version zeigen.
				string currentJQueryVersionString = getJQueryVersion(currentJQueryFileName);
				// The version comes from the file name, e.g. "jquery-1.4.2.min.js" gives 1.4.2.
				Version currentJQueryVersion = new Version(currentJQueryVersionString);
				//
				// <script type="text/javascript" src="Jquery/jquery-1.2.6.pack.js"></script>
				// <script type="text/javascript" src="JQuery/jquery-1.4.2.js"></script>
				//
				string[] regexps = new string[] { @"<script[^>]*?src=""[^""]*?/jquery-([0-9\.]+)(?:\.min){0,1}\.js.*?>.*?</script>" };
				bool foundReferenceOnJQuery = false;
				foreach (string regexp in regexps)
				{
					MatchCollection matches = Regex.Matches(content, regexp, RegexOptions.IgnoreCase);
					if (matches.Count > 0)
					{
						// Mehrfachreferenzen auf jQuery berichtigen, d. h.für jede der "n"-ten Referenzen auf jQuery, wobei "n > 0"
						// die Referenz entfernen. Dabei wird implizit die höchste jQuery-Version verwendet, die zwischen allen
						// Referenzen erkannt wurde.
						for (int k = matches.Count - 1; k >= 0; k--)
						{
							Match match = matches[k];
							List<Group> groups = ProducerStringHelper.GetEffectiveMatchGroups(match);
							string jQueryVersionString = groups[1].Value;
							Version jqueryVersion = new Version(jQueryVersionString);
							if(k == 0) // Die erste Referenz auf jQuery.
							{
								if(currentJQueryVersion > jqueryVersion)
								{
									content = content.Replace(match.Value, String.Format(@"<script type=""text/javascript"" src=""#page(path_to_root)media/Scripting/ServerSideScripting/jQuery/{0}""></script>", currentJQueryFileName));
								}
								foundReferenceOnJQuery = true;
							}
							else 
							{
								// Only this occurrence is removed, at its own position, so identical
								// copies elsewhere are left in place.
								content = content.Remove(match.Index, match.Length);
							}
						}
					}
				}
				//
				// Wurde überhaupt keine jQuery-Referenz im Content gefunden, dann trage direkt hinter <head> die "jquery-1.0x.min.js"
				// ein.
				//
				if (!foundReferenceOnJQuery)
				{
					string pattern = String.Format(@"$1<script type=""text/javascript"" src=""#page(path_to_root)media/Scripting/ServerSideScripting/jQuery/{0}""></script>", currentJQueryFileName);
					// "$1" puts the matched head tag back, so the script tag lands directly after
					// it. Every match of the head pattern gets a script tag.
					content = Regex.Replace(content, @"(<head\b.*?>)", pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
				}
			}
			return content;
		}

		private static string getJQueryVersion(string currentJQueryFileName)
		{
			// Only names ending in ".min.js" give a version. The first match is returned; with no
			// match the result is null.
			MatchCollection matches = Regex.Matches(currentJQueryFileName, @"jquery-(.*?)\.min\.js", RegexOptions.IgnoreCase);
			if (matches.Count > 0)
			{
				foreach (Match match in matches)
				{
					List<Group> groups = ProducerStringHelper.GetEffectiveMatchGroups(match);
					string versionString = groups[1].Value;
					return versionString;
				}
			}
			return null;
		}

		/// <summary>
		/// Sucht in Verzeichnis \&lt;Projekt-CDP\&gt;\media\Scripting\ServerSideScripting\jQuery und liefert den Dateinamen
		/// der derzeit verwendeten jQuery-Bibliothek, die höchste Versionsnummer hat.
		/// </summary>
		private string getJQueryFileName()
		{
			string jQueryFolderPath = ZlpPathHelper.Combine(_host.StationaryFolder.FullName, @"Scripting\ServerSideScripting\jQuery");
			if (ZlpIOHelper.DirectoryExists(jQueryFolderPath))
			{
				// Starting at 1.0 means a file is chosen only if its version is above 1.0. A
				// folder holding only 1.0 or lower returns null.
				Version latestJQueryVersion = new Version(1, 0);
				string latestJQueryFileName = null;
				ZlpFileInfo[] fileInfos = ZlpIOHelper.GetFiles(jQueryFolderPath, "jquery-*.min.js");
				foreach (ZlpFileInfo fileInfo in fileInfos)
				{
					string fileName = fileInfo.Name;
					//
					// Den höchsten jQuery-Versionsnummer herausfinden.
					//
					string currentJQueryVersion = getJQueryVersion(fileName);
					if (currentJQueryVersion != null)
					{
						if (new Version(currentJQueryVersion) > latestJQueryVersion)
						{
							latestJQueryVersion = new Version(currentJQueryVersion);
							latestJQueryFileName = fileName;
						}
					}
				}
				return latestJQueryFileName;
			}
			return null;
		}
	}
}
