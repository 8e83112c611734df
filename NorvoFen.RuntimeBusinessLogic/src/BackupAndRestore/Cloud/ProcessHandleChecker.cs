using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Collections;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Cloud
{
  internal sealed class ProcessHandleChecker
  {
    /// <summary>
    /// Try to find out if the software or something else has a handle to a certain list of folder paths with a list
    /// of process names.
    /// </summary>
    /// <param name="folderPaths">List of folder paths to check.</param>
    /// <param name="processNames">List of process names (without the file extension .exe) to check.</param>
    /// <returns>
    /// <para>Null if we are not sure.</para>
    /// <para>True if yes.</para>
    /// <para>False if not or if the arguments are null or empty.</para>
    /// </returns>
    public bool? HasProcessHandlesOnFolder(IEnumerable<DirectoryInfo> folderPaths, string[] processNames)
    {
      // The list is materialized once so the emptiness and existence checks below do not enumerate
      // the sequence twice.
      var folderPathsList = folderPaths?.ToList();
      if (folderPathsList == null || folderPathsList.None())
      {
        return false;
      }

      // Folders that no longer exist cannot be held open, so a list of only missing folders
      // answers false.
      if (folderPathsList.All(f => !f.SafeExists()))
      {
        return false;
      }

      if (processNames == null || processNames.None())
      {
        return false;
      }

      // Only a matching process name is checked, not which files it has open, so a match can only
      // say a handle is likely.
      if (Process.GetProcesses().Any(p =>
          {
            try
            {
              // Reading the name or HasExited can throw for processes that exit meanwhile or are
              // not accessible; such processes count as not matching.
              return processNames.Any(q => p.ProcessName.EqualsNoCase(q)) && !p.HasExited;
            }
            catch (Exception exc)
            {
              exc.LogWarn($"Ignoring exception '{exc.Message}' while checking for process has locks on folder paths.");
              return false;
            }
          }))
      {
        return true;
      }

      // No matching process is running, yet other processes may still hold handles, so the answer
      // is unknown rather than false.
      return null;
    }
  }
}
