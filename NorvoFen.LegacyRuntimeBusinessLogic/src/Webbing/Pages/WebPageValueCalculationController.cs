/*
 * Computes the derived values a web page needs: parent folder path, file name, relative URL,
 * object ID and display name. Each value is read from a WebPageValueCalculationInformation. Every
 * public Calculate method first runs Sanitize, which writes a generated ObjectID and FileName back
 * onto the page being edited, so these calls change the page as well as reading it. File names,
 * object IDs and folder paths are generated by the WebProject's PageManager. The relative URL
 * joins the virtual folder path and the undecorated output file name for the primary template
 * project.
 */
using System;
using System.Collections.Generic;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBase.Model;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

// ReSharper disable once CheckNamespace
namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages
{
    /// <summary>
    /// WebPageValueCalculationController
    /// </summary>
    public class WebPageValueCalculationController
    {
        /// <summary>
        /// Every calculation goes through this project, using its PageManager and its primary
        /// template project setting.
        /// </summary>
        private readonly WebProject _webProject;

        /// <summary>
        /// WebPageValueCalculationController
        /// </summary>
        /// <param name="webProject"></param>
        public WebPageValueCalculationController(WebProject webProject)
        {
            _webProject = webProject;
        }


        /// <summary>
        /// CalculateParentFolderHierarchy
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public string CalculateParentFolderHierarchy(WebPageValueCalculationInformation info)
        {
            // Sanitize runs even though the walk below reads neither ObjectID nor FileName, so
            // this call can still change the page's stored values.
            this.Sanitize(info);

            var hierarchy = new List<string>();

            WebPage parentPage = info.ElementToEdit.ParentPage;
            // Walks up the ParentPage chain and stops at the first null or empty ancestor or at
            // one whose IsPage is false. The edited page's own name is never added. Example: a
            // page under "Team", whose parent is "About", collects "team" and then "about",
            // assuming both names are already valid object IDs.
            while (!EmptyHelper.IsNullOrEmpty(parentPage) &&
                   parentPage.IsPage)
            {
                string folderName = ProducerStringHelper.MakeValidObjectID(parentPage.Name, "-").ToLowerInvariant();
                // An ancestor whose name reduces to an empty ID adds no segment, so the path never
                // gets an empty "//" segment.
                if (!string.IsNullOrEmpty(folderName))
                {
                    hierarchy.Add(folderName);
                }

                parentPage = parentPage.ParentPage;
            }

            // Segments were collected from the nearest parent outward, so reversing them puts the
            // outermost folder first: "team","about" becomes "about/team".
            hierarchy.Reverse();
            string path = string.Join("/", hierarchy.ToArray());
            // An empty result stays empty with no leading slash, so a page with no page ancestors
            // returns "". Otherwise the path becomes "/about/team".
            if (!string.IsNullOrEmpty(path) && !path.StartsWith("/"))
            {
                path = "/" + path;
            }

            return path;
        }




        /// <summary>
        /// CalculateFileName
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public string CalculateFileName(WebPageValueCalculationInformation info)
        {
            this.Sanitize(info);

            // Generates a name from the page's name, ID, folder and root folder. The result is
            // only returned; unlike calculateFileName, it is not written to the page's FileName.
            string fileName = _webProject.PageManager.GeneratePageFileName(
                info.ElementToEdit.Name,
                info.ElementToEdit.ID,
                info.ElementToEdit.FolderName,
                info.ElementToEdit.RootFolderName);

            return fileName;
        }

        /// <summary>
        /// CalculateRelativeUrl
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public string CalculateRelativeUrl(WebPageValueCalculationInformation info)
        {
            this.Sanitize(info);

            // Builds the file name first because calculateFileName fills in an empty FileName,
            // which GetUndecoratedPageOutputFileName then reads.
            string fileName = this.calculateFileName(info);
            string virtualFolderPath = this.calculateVirtualFolderPath(info);

            // CombineVirtual joins the two parts as a virtual, slash-separated path, not a file
            // system path.
            string relativeUrl = ZlpPathHelper.CombineVirtual(virtualFolderPath, fileName);

            return relativeUrl;
        }

        /// <summary>
        /// CalculateObjectID
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public string CalculateObjectID(WebPageValueCalculationInformation info)
        {
            this.Sanitize(info);

            return info.ElementToEdit.ObjectID;
        }

        /// <summary>
        /// CalculateNameOrTitle
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public string CalculateNameOrTitle(WebPageValueCalculationInformation info)
        {
            this.Sanitize(info);

            // A null or empty Title falls back to Name, so Name is returned even when it is itself
            // empty.
            if (!string.IsNullOrEmpty(info.ElementToEdit.Title))
            {
                return info.ElementToEdit.Title;
            }
            return info.ElementToEdit.Name;
        }


        /// <summary>
        /// Sanitize
        /// </summary>
        /// <param name="info"></param>
        internal void Sanitize(WebPageValueCalculationInformation info)
        {
            // The ObjectID is trimmed before the emptiness test, so an ID made only of whitespace
            // counts as missing and gets regenerated.
            info.ElementToEdit.ObjectID = ProducerStringHelper.Trim(info.ElementToEdit.ObjectID);

            // generate stuff
            if (string.IsNullOrEmpty(info.ElementToEdit.ObjectID))
            {
                info.ElementToEdit.ObjectID = _webProject.PageManager.GeneratePageObjectID(
                    info.ElementToEdit.Name,
                    info.ElementToEdit.ID);
            }

            // A missing FileName is only generated in the Object calculation context; in other
            // contexts it stays empty here.
            if (string.IsNullOrEmpty(info.ElementToEdit.FileName))
            {
                if (info.CalculationContext == WebPageCalculationContext.Object)
                {
                    info.ElementToEdit.FileName = _webProject.PageManager.GeneratePageFileName(info.ElementToEdit);
                }
            }

            // Runs in every context and after the step above, so a page whose path clashes with
            // another page gets a regenerated FileName even if it already had one.
            if (_webProject.PageManager.HasOtherPagesWithSamePath(info.ElementToEdit))
            {
                info.ElementToEdit.FileName = _webProject.PageManager.GeneratePageFileName(info.ElementToEdit);
            }
        }

        private string calculateFileName(WebPageValueCalculationInformation info)
        {
            TemplateProject primaryTemplateProject = _webProject.SettingsTemplateLink.PrimaryTemplateProject;

            // Unlike Sanitize, this fills an empty FileName regardless of the calculation context,
            // so the relative URL always has a file name to use.
            if (string.IsNullOrEmpty(info.ElementToEdit.FileName))
            {
                info.ElementToEdit.FileName = _webProject.PageManager.GeneratePageFileName(info.ElementToEdit);
            }

            // Produces the output file name for the primary template project from the page, whose
            // FileName is already set.
            string fileName = _webProject.PageManager.GetUndecoratedPageOutputFileName(
                info.ElementToEdit,
                primaryTemplateProject);

            return fileName;
        }

        private string calculateVirtualFolderPath(WebPageValueCalculationInformation info)
        {
            string path = _webProject.PageManager.GetVirtualPageFolderPath(
                info.ElementToEdit.ProjectFolder,
                info.ElementToEdit.RootFolderName,
                info.ElementToEdit.FolderName);

            return path;
        }


        /// <summary>
        /// Internal counterpart that skips Sanitize and returns the folder path from the page's
        /// current ProjectFolder, RootFolderName and FolderName as they stand.
        /// </summary>
        internal string CalculateVirtualFolderPath(WebPageValueCalculationInformation info)
        {
            string path = _webProject.PageManager.GetVirtualPageFolderPath(
                info.ElementToEdit.ProjectFolder,
                info.ElementToEdit.RootFolderName,
                info.ElementToEdit.FolderName);

            return path;
        }
    }
}
