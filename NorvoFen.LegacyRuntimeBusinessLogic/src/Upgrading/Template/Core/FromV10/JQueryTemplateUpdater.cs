/*
 * Makes a page template reference the newest jQuery file found in the host's stationary folder.
 * getJQueryFileName scans Scripting\ServerSideScripting\jQuery for jquery-*.min.js and keeps the
 * highest version, using getJQueryVersion to read each version. doUpdateJQueryReference finds
 * script tags for jquery-x.y.z(.min).js, removes all but the first and upgrades the first when it
 * is older; if there is no such tag, it inserts one after <head>. Empty content, or no usable file
 * on disk, leaves the content unchanged.
 */
using System;
using System.Text.RegularExpressions;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Template.Core.FromV10
{
  internal sealed class JQueryTemplateUpdater
  {
    private readonly IRuntimeBusinessLogicHost _host;

    public JQueryTemplateUpdater(IRuntimeBusinessLogicHost host)
    {
      _host = host;
    }

    public string UpdateJQueryReference(string content)
    {
      if (!string.IsNullOrEmpty(content))
      {
        return doUpdateJQueryReference(content);
      }

      return content;
    }

    private string doUpdateJQueryReference(string content)
    {
      var currentJQueryFileName = getJQueryFileName();
      if (currentJQueryFileName != null)
      {
        var currentJQueryVersionString = getJQueryVersion(currentJQueryFileName);
        var currentJQueryVersion = new Version(currentJQueryVersionString);
        var jqueryFileLinkPatterns = new[] { @"<script[^>]*?src=""[^""]*?/jquery-([0-9\.]+)(?:\.min){0,1}\.js.*?>.*?</script>" };
        var foundJqueryReference = false;
        foreach (var pattern in jqueryFileLinkPatterns)
        {
          var matches = Regex.Matches(content, pattern, RegexOptions.IgnoreCase);
          if (matches.Count > 0)
          {
            // Matches are walked from last to first so that removing one by Index and Length does
            // not shift the positions of earlier matches still to be handled.
            for (var i = matches.Count - 1; i >= 0; i--)
            {
              var match = matches[i];
              var matchGroups = match.GetEffectiveMatchGroups();
              var versionInScript = matchGroups[1].Value;
              var versionInScriptVersion = new Version(versionInScript);

              // The first tag is kept: with 1.8.3 on disk and tags for 1.3.2 then 1.4.1, the 1.4.1
              // tag is removed and the 1.3.2 tag becomes a tag for jquery-1.8.3.min.js; an equal
              // or newer version stays as it is.
              if (i == 0)
              {
                if (currentJQueryVersion > versionInScriptVersion)
                {
                  // Replace first jQuery reference with newest one
                  content = content.Replace(match.Value, string.Format(@"<script type=""text/javascript"" src=""#page(path_to_root)media/Scripting/ServerSideScripting/jQuery/{0}""></script>", currentJQueryFileName));
                }
                foundJqueryReference = true;
              }
              else
              {
                // Remove only this old match, at its own position, so the first one stays
                content = content.Remove(match.Index, match.Length);
              }
            }
          }
        }

        // The regex captures the opening head tag and writes it back through $1 with the script
        // appended; Singleline lets the tag span lines.
        if (!foundJqueryReference)
        {
          // Put new reference after <head> tag 
          content = Regex.Replace(content,
                                    @"(<head\b.*?>)",
                                    string.Format(@"$1<script type=""text/javascript"" src=""#page(path_to_root)media/Scripting/ServerSideScripting/jQuery/{0}""></script>", currentJQueryFileName),
                                    RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }
      }

      return content;
    }

    /// <summary>
    /// Extracts version out of jQuery file name
    /// </summary>
    /// <param name="currentJQueryFileName">File name e.g. jquery-1.4.1.min.js</param>
    /// <returns>Found version e.g. 1.4.1</returns>
    private static string getJQueryVersion(string currentJQueryFileName)
    {
      // The lazy capture stops at the first ".min.js", so jquery-1.4.1.min.js yields "1.4.1"; only
      // the first match counts, and null comes back when the name does not fit.
      var matches = Regex.Matches(currentJQueryFileName, @"jquery-(.*?)\.min\.js", RegexOptions.IgnoreCase);
      if (matches.Count > 0)
      {
        foreach (Match match in matches)
        {
          var matchGroups = match.GetEffectiveMatchGroups();
          var version = matchGroups[1].Value;

          return version;
        }
      }

      return null;
    }

    private string getJQueryFileName()
    {
      // e.g. <StationaryRoot>\Scripting\ServerSideScripting\jQuery\jquery-1.4.2.min.js
      var jqueryFolderPath = ZlpPathHelper.Combine(_host.StationaryFolder.FullName, @"Scripting\ServerSideScripting\jQuery");
      if (ZlpIOHelper.DirectoryExists(jqueryFolderPath))
      {
        // Starting at 1.0 means only a file whose version is above 1.0 can be picked; on equal
        // versions the file found first wins.
        var currentHighestVersion = new Version(1, 0);
        string currentJQueryFileName = null;
        var jqueryFilePaths = ZlpIOHelper.GetFiles(jqueryFolderPath, "jquery-*.min.js");
        foreach (var jqueryFilePath in jqueryFilePaths)
        {
          var jqueryFileName = jqueryFilePath.Name;
          var version = getJQueryVersion(jqueryFileName);
          if (version != null && new Version(version) > currentHighestVersion)
          {
            currentHighestVersion = new Version(version);
            currentJQueryFileName = jqueryFileName;
          }
        }

        return currentJQueryFileName;
      }

      return null;
    }
  }
}
