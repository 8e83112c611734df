/*
 * Carries everything one article group export needs: the project, the article IDs and attributes
 * to write, the name and scope that pick the target folder, an optional preview image, and the two
 * category names stored in the settings JSON.
 */
using System.IO;
using JetBrains.Annotations;
using Newtonsoft.Json;
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;
using NorvoFen.RuntimeBusinessLogic.Webbing.Attributes;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Grouping.ExportImport
{
    public sealed class ArticleGroupExportInformation
    {
        /// <summary>
        /// Marked JsonIgnore, like Cancelable, so Newtonsoft leaves it out when this object is
        /// serialized.
        /// </summary>
        [JsonIgnore]
        [NotNull]
        public WebProject Project { get; set; }

        [JsonIgnore]
        [NotNull]
        public Cancelable Cancelable { get; set; }

        public int PageID { get; set; }

        public WebAttribute[] Attributes { get; set; }

        public int[] ArticleIDs { get; set; }

        public string Name { get; set; }

        public FolderScope Scope { get; set; }

        public FileInfo PreviewImageFilePath { get; set; }

        public string RootCategoryInternalName { get; set; }

        public string ChildCategoryInternalName { get; set; }
    }
}
