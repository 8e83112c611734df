/*
 * Decides whether a file or folder is an openable web project, finds such projects beneath a
 * folder, and derives a normalized project folder and a display name from a path. Existence checks
 * go through two per-instance dictionaries keyed by a lowercased, slash-trimmed path. Repeated
 * probes during one search therefore hit the disk once, and later changes on disk are not seen by
 * the same instance. The recursive search tests each existing folder and descends into subfolders
 * when it is not a project. At the top level it also follows .lnk shortcuts.
 */
using System;
using System.Collections.Generic;
using System.IO;

using NorvoFen.RuntimeBase.Logging;
using NorvoFen.RuntimeBase.Sys.ShellLink;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Settings;

using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects
{


public sealed class WebProjectHelper
{
  // this class tries to cache file existings for performance reasons.
  //   It assume all FileInfo objects are not changed while "scavenging".

  private readonly Dictionary<string, bool> _cacheForDirectoryExists = new();

  /// <summary>
  /// Kept separate from the directory cache because the two Exists overloads test different things
  /// for the same key.
  /// </summary>
  private readonly Dictionary<string, bool> _cacheForFileOrDirectoryExists = new();

  /// <summary>
  /// Checks in order: a content.sdf database under content or directly in the path, then whether
  /// the selected file is a legacy V10 configuration or .zpproject file. After that it tries the
  /// current, V11 and V10 configuration names, using the first name the directory yields. Path
  /// exceptions are treated as not valid.
  /// </summary>
  public bool IsValidWebPath(ZspFileOrDirectoryInfo path)
  {
    try
    {
      if(string.IsNullOrWhiteSpace(path?.FullName))
      {
        return false;
      }

      if(path!=null&&Exists(path))
      {
        if(Exists(path.Combine(@"content\"+"content.sdf"))||Exists(path.Combine("content.sdf")))
        {
          return true;
        }



        FileInfo? file = path.File;
        if(file!=null&&file.Exists)
        {
          if (path.File.Name.EndsWithNoCase(path.EffectiveDirectory.GetLegacyV10FixConfigurationFileName())||path.File.Name.EndsWithNoCase(".zpproject"))
          {
            return true;
          }
        }

        // Only the first non-empty configuration name is tested; if its file is missing the result
        // is false, even if a file in an older format exists.
        string? configurationFileName = path.EffectiveDirectory.GetFixConfigurationFileName();
        if(string.IsNullOrEmpty(configurationFileName))
        {
          configurationFileName = path.EffectiveDirectory.GetLegacyV11FixConfigurationFileName();
          if (string.IsNullOrEmpty(configurationFileName))
          {
            configurationFileName = path.EffectiveDirectory.GetLegacyV10FixConfigurationFileName();
            if (string.IsNullOrEmpty(configurationFileName))
            {
              return false;
	          }
	          else
	          {
	            ZspFileOrDirectoryInfo autoOpenableLegacyV10Conf = path.Combine(configurationFileName);
	            return Exists(autoOpenableLegacyV10Conf);
	          }
          }
          else
          {
            ZspFileOrDirectoryInfo autoOpenableLegacyV11Conf = path.Combine(configurationFileName);
            return Exists(autoOpenableLegacyV11Conf);
          }
        }
        ZspFileOrDirectoryInfo autoOpenableConf = path.Combine(configurationFileName);
        return Exists(autoOpenableConf);
      }

      // Reached only when the path does not exist; then only a legacy V10 configuration file in
      // the effective directory counts.
      string autoOpenableLegacyV10Configuration
        = path?.EffectiveDirectory.GetLegacyV10FixConfigurationFileName();
      return autoOpenableLegacyV10Configuration!=null&&path!=null&&autoOpenableLegacyV10Configuration!=null&&(path.EffectiveDirectory?.FullName!=null&&Exists(new ZspFileOrDirectoryInfo(ZspPathHelper.Combine(path.EffectiveDirectory.FullName, autoOpenableLegacyV10Configuration))));
    }
    catch (NotSupportedException)
    {
      // failed due to bad paths
      return false;
    }
    catch (PathTooLongException)
    {
      // failed due to path too long
      return false;
    }
    catch (ArgumentException)
    {
      // path too long wraped into unrelated options?!?!?
      return false;
    }
  }


  /// <summary>
  /// With maxDepth 2, folders at depth 0, 1 and 2 are expanded, so candidates up to three levels
  /// below the start are tested.
  /// </summary>
  public ZspFileOrDirectoryInfo[]? GetOpenableWebProjectsPaths(ZspFileOrDirectoryInfo path)
  {
    return GetOpenableWebProjectsPaths(path, maxDepth: 2);
  }

  /// <summary>
  /// Returns null rather than an empty array when nothing is found.
  /// </summary>
  private ZspFileOrDirectoryInfo[]? GetOpenableWebProjectsPaths(ZspFileOrDirectoryInfo path, int maxDepth)
  {
    List<ZspFileOrDirectoryInfo> result = new();
    doGetOpenableWebProjectsPaths(path, result, 0, maxDepth);
    if (result.Count>0)
    {
      return result.ToArray();
    }

    return null;
  }

  public static string NormalizeWebProjectPath(ZspFileOrDirectoryInfo path)
  {
    if(path==null || path.IsEmpty)
    {
      return string.Empty;
    }

    return doNormalizeWebProjectPath(path, path.EffectiveDirectory.GetFixConfigurationFileName());
  }

  public string IntelliGetWebProjectName(ZspFileOrDirectoryInfo path)
  {
    if(path==null || path.IsEmpty)
    {
      return string.Empty;
    }

    return doIntelliGetWebProjectName(path, path.EffectiveDirectory.GetFixConfigurationFileName());
  }

  private bool Exists(DirectoryInfo item)
  {
    if(item==null)
    {
      return false;
    }

    // Cached results last for the instance's lifetime, so a folder created after the first probe
    // still reads as missing.
    string? path = normalizePath(item.FullName);

    if(string.IsNullOrEmpty(path))
    {
      return false;
    }

    if(_cacheForDirectoryExists.TryGetValue(path, out bool result))
    {
      return result;
    }

    result  = item!.Exists;

		_cacheForDirectoryExists[path] = result;

    return result;
  }

  private bool Exists(ZspFileOrDirectoryInfo item)
  {
    if(item==null)
    {
      return false;
    }

    string? path = normalizePath(item.FullName);

    if(string.IsNullOrEmpty(path))
    {
      return false;
    }

    if(_cacheForFileOrDirectoryExists.TryGetValue(path, out bool result))
    {
      return result;
    }

    result  = item!.Exists;

		_cacheForFileOrDirectoryExists[path] = result;

    return result;
  }



  /// <summary>
  /// For example, C:\Sites\Shop\ becomes c:\sites\shop, so variants in case and trailing slash
  /// share one cache entry.
  /// </summary>
  private static string? normalizePath(string path)
  {
    if(!string.IsNullOrEmpty(path))
    {
      return path.ToLowerInvariant().TrimEnd('\\', '/') .Trim();
    }

    return path;
  }

  /// <summary>
  /// Strips a content subfolder or configuration file from the end of the path. For example,
  /// C:\Sites\Shop\content\ is first trimmed to C:\Sites\Shop\content, and the second branch then
  /// yields C:\Sites\Shop.
  /// </summary>
  private static string doNormalizeWebProjectPath(ZspFileOrDirectoryInfo path, string fileName)
  {
    string? realName = path?.FullName?.TrimEnd('\\');
    
    if (realName!=null && realName.ContainsNoCase(@"\content\"+fileName))
    {
      realName = realName.Substring(0, realName.Length-(@"\content\"+fileName).Length);
      return realName;
    }

    if (realName!=null && realName.EndsWithNoCase(@"\content") && realName.ContainsNoCase(@"\content"))
    {
      realName = realName.Substring(0, realName.Length-(@"\content").Length);
      return realName;
    }

    if(realName!=null && realName.EndsWithNoCase(path?.EffectiveDirectory.GetFixConfigurationFileName()))
    {
      realName = realName.Substring(0, realName.Length-(path?.EffectiveDirectory.GetFixConfigurationFileName().Length??0)).TrimEnd('\\');
      return realName;
    }

    return realName??string.Empty;
  }

  /// <summary>
  /// Content stripping applies only to valid project paths, and the name is then the folder before
  /// content; for example, C:\Sites\Shop\content gives Shop. Otherwise the last path segment is
  /// returned.
  /// </summary>
  private string doIntelliGetWebProjectName(ZspFileOrDirectoryInfo path, string fileName)
  {
    string? realName = path?.FullName?.TrimEnd('\\');

    if (IsValidWebPath(path))
    {
      if (realName!=null && realName.ContainsNoCase(@"\content\"+fileName))
      {
        realName = realName.Substring(0, realName.Length-(@"\content\"+fileName).Length);
        return ZspPathHelper.GetFileNameWithoutExtension(realName);
      }

      if (realName!=null && realName.EndsWithNoCase(@"\content") && realName.ContainsNoCase(@"\content"))
      {
        realName = realName.Substring(0, realName.Length-(@"\content").Length);
        return ZspPathHelper.GetFileNameWithoutExtension(realName);
      }

      return ZspPathHelper.GetFileNameFromFilePath(realName);
    }

    return ZspPathHelper.GetFileNameFromFilePath(realName);
  }

  /// <summary>
  /// A folder that is a valid project is added and not searched further, so projects nested inside
  /// it are not reported.
  /// </summary>
  private void doGetOpenableWebProjectsPaths(ZspFileOrDirectoryInfo? path, ICollection<ZspFileOrDirectoryInfo> result, int currentDepth, int maxDepth)
  {
    if(Exists(path?.Directory))
    {
      if ((IsValidWebPath(path)))
      {
        result.Add(path);
      }
      else
      {
        if (currentDepth<=maxDepth)
        {

          // Shortcut targets are followed only from the starting folder and enter the recursion at
          // depth 1.
          if(currentDepth==0)
          {
            FileInfo[]? files = path?.Directory.SafeGetFiles("*.lnk");
            if(files!=null)
            {
              foreach (FileInfo item in files)
              {
                string? tempPath  = new ShellShortcut(item.FullName).Path;
                if(!string.IsNullOrEmpty(tempPath)&&Exists(new ZspFileOrDirectoryInfo(tempPath)))
                {
                  doGetOpenableWebProjectsPaths(new ZspFileOrDirectoryInfo(tempPath), result, currentDepth+1, maxDepth);
                }
              }
            }


          }

          DirectoryInfo[]? dirs  = path?.Directory.SafeGetDirectories();
          if(dirs!=null)
          {
            foreach (DirectoryInfo item in dirs)
            {
              doGetOpenableWebProjectsPaths(new ZspFileOrDirectoryInfo(item.FullName), result, currentDepth+1, maxDepth);
            }
          }
        }
      }
    }
  }

  /// <summary>
  /// Two nulls count as the same and one null as different; when compareOpenCloseState is set, a
  /// differing IsLoaded makes them different. Base folders are compared ignoring case and trailing
  /// separators.
  /// </summary>
  public static bool IsSameProject(
    WebProject project1,
    WebProject project2,
    bool compareOpenCloseState = true
  )
  {
    if (project1 == null && project2 == null)
    {
      return true;
    }
    if(null==project1 || null == project2)
    {
      return false;
    }
    if(compareOpenCloseState && project1.IsLoaded != project2.IsLoaded)
    {
      return false;
    }
    return string.Equals(
      project1.BaseFolderPath?.FullName.TrimEnd(Path.DirectorySeparatorChar,Path.AltDirectorySeparatorChar)
      , 
      project2.BaseFolderPath?.FullName.TrimEnd(Path.DirectorySeparatorChar,Path.AltDirectorySeparatorChar)
      ,
      StringComparison.OrdinalIgnoreCase
    );
  }

  /// <summary>
  /// Returns the base folder path for logging, or (null) when the project or its path is missing.
  /// </summary>
  public static string MakeTrace(
    WebProject project
  )
  {
    return
      project?.BaseFolderPath?.FullName
        ??
      "(null)";
  }
}
}
