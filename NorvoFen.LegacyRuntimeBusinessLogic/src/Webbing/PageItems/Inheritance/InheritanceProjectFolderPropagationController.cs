/*
 * Reacts to a saved project folder by comparing the state recorded before the save with the saved
 * folder. It dispatches to a propagation case when the page item inheritance root page has
 * changed.
 */
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.LegacyRuntimeBase.ThreadPooling;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Inheritance.DataAccess;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Inheritance.Helper;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Inheritance
{
   internal sealed class InheritanceProjectFolderPropagationController
   {
      private readonly ThreadPoolManager _threadPoolManager;
      private readonly WebProject _webProject;

      ////--------------
      ////--------------
      /// <summary>
      /// Konstruktor
      /// </summary>
      public InheritanceProjectFolderPropagationController(ThreadPoolManager threadPoolManager, WebProject webProject)
      {
         _threadPoolManager = threadPoolManager;
         _webProject = webProject;
      }

      /// <summary>
      /// Nothing happens if beforeProjectFolderInfo is null or the root page ID is unchanged.
      /// </summary>
      public void PropagateStore(BeforeProjectFolderInfo beforeProjectFolderInfo, WebProjectFolder projectFolder)
      {
         // The before info must be checked for null first, because its root page ID is read only
         // after that check.
         if (beforeProjectFolderInfo != null && beforeProjectFolderInfo.PageItemInheritanceRootPageID != projectFolder.PageItemInheritanceRootPageID)
         {
            propagateStoreCase1(projectFolder);
            return;
         }
      }


      ////--------------
      ////--------------
      private void propagateStoreCase1(WebProjectFolder projectFolder)
      {
      }
   }
}
