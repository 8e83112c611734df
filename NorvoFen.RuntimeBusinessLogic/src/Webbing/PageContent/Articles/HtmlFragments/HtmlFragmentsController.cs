/*
 * Gathers HTML fragments from three folders, in this order: global, user, then the project's local
 * fragment folder. GetFragments passes each folder to doProcessFolder, which reads every *.html
 * file and adds it under its file name without the extension. A title that is already in the list
 * is skipped, ignoring case. So a fragment in an earlier folder wins over one with the same name
 * in a later folder.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

using NorvoFen.RuntimeBase.Collections;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.FolderStorages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.HtmlFragments
{
   public sealed class HtmlFragmentsController
   {
      private object _environment;
      private WebProject _project;

      // Constructor

      public HtmlFragmentsController(object environment, WebProject project)
      {
         _environment = environment;
         _project = project;
      }

      // Misc

      public HtmlFragment[] GetFragments()
      {
         // Each use casts the environment to IGlobalFolderEnvironment, and the cast throws if the
         // object is of another type. The local folder may be null; doProcessFolder then skips it.
         var dira = new[]
                       {
                          new DirectoryInfo(((IGlobalFolderEnvironment)_environment).FolderStorageManager.GlobalHtmlFragmentsFolder.FullName),
                          new DirectoryInfo(((IGlobalFolderEnvironment)_environment).FolderStorageManager.UserHtmlFragmentsFolder.FullName),
                          _project.SettingsGeneral.LocalHtmlFragmentsFolder
                       };

         var result = new List<HtmlFragment>();

         foreach (var dir in dira)
         {
            doProcessFolder(dir, result);
         }

         return result.ToArray();
      }

      private static void doProcessFolder(DirectoryInfo folder, ICollection<HtmlFragment> result)
      {
         if (folder != null && folder.Exists)
         {
            var infos = folder.SafeGetFiles("*.html");

            foreach (var info in infos)
            {
               string name = ZspPathHelper.GetFileNameWithoutExtension(info.Name);

               // Example: Header.html in the global folder and header.html in the user folder give
               // one fragment, taken from the global folder.
               bool isNewTitle = result.None(r => string.Equals(r.Title, name, System.StringComparison.InvariantCultureIgnoreCase));
               if (isNewTitle)
               {
                  string content = doReadFile(info);

                  // A file with empty or whitespace content is dropped, so its name is still free
                  // for a file in a later folder.
                  if (!string.IsNullOrWhiteSpace(content))
                  {
                     result.Add(new HtmlFragment
                     {
                        Title = name,
                        Html = content
                     });
                  }
               }
            }
         }
      }

      private static string doReadFile(FileInfo file)
      {
         return UnicodeString.ReadTextFile(file, null);
      }
   }
}
