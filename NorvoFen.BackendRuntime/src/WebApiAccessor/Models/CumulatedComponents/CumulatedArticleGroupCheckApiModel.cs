/*
 * Describes the article groups a client already holds and how to check them, as the
 * ArticleGroupInfo section of the cumulated update-check request.
 */
namespace NorvoFen.BackendRuntime.WebApiAccessor.Models.CumulatedComponents;

public sealed class CumulatedArticleGroupCheckApiModel
{
    public bool Ignore { get; set; }

    public bool OnlyCheckForExistNoDownload { get; set; }
    public bool WantSingleElementOnly { get; set; }
    public bool DontAddNewElements { get; set; }
    public bool DownloadNewElementsMinimalOnly { get; set; }

    public CumulatedArticleGroupInfoApiModel[] ArticleGroupInfos { get; set; }
    public CumulatedInfoValueApiModel[] AdditionalInfos { get; set; }
}
