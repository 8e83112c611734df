/*
 * Holds one column element parsed from a legacy database article row: its name attribute and its
 * inner text as Value.
 */
namespace NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Web.Core.ToV125.DatabaseArticleConversions.Legacy
{
    /// <summary>
    /// LegacyDatabaseArticleCellModel
    /// </summary>
    internal sealed class LegacyDatabaseArticleCellModel
    {
        public string ColumnName { get; set; }
        public object Value { get; set; }

    }
}
