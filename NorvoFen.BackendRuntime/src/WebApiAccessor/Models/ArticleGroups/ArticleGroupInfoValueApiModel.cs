/*
 * A single key/value pair of strings, used for the extras in every article-group model.
 */
namespace NorvoFen.BackendRuntime.WebApiAccessor.Models.ArticleGroups
{
    public sealed class ArticleGroupInfoValueApiModel
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
