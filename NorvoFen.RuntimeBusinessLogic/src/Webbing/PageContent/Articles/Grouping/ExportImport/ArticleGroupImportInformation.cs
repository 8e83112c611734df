/*
 * Names the target of an article group import: the group, project, page and area name.
 * Newtonsoft.Json serializes only AreaName; the three object references are JsonIgnore and must be
 * set in code.
 */
using Newtonsoft.Json;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Grouping.ExportImport
{
    public sealed class ArticleGroupImportInformation
    {
        [JsonIgnore]
        public ArticleGroup ArticleGroup { get; set; }
        [JsonIgnore]
        public WebProject Project { get; set; }
        [JsonIgnore]
        public WebPage Page { get; set; }
        public string AreaName { get; set; }
    }
}
