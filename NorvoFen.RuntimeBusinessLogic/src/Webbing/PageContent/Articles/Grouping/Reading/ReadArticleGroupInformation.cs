/*
 * Holds two optional arrays of read article groups: one named as unique and one named as holding
 * all.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Grouping.Reading;

public sealed class ReadArticleGroupInformation
{
    public ReadArticleGroupInformation() { }
    public ReadArticleGroup[]? UniqueArticleGroups { get; set; }
    public ReadArticleGroup[]? AllArticleGroups { get; set; }
}
