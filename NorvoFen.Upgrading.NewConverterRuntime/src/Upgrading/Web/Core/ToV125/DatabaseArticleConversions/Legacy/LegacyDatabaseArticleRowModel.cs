/*
 * Holds one row element of a legacy database article: its id and orderPosition attributes and its
 * cells. AsTable orders rows by a Sortierung cell, not by OrderPosition.
 */
namespace NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Web.Core.ToV125.DatabaseArticleConversions.Legacy
{
    /// <summary>
    /// LegacyDatabaseArticleRowModel
    /// </summary>
    internal sealed class LegacyDatabaseArticleRowModel
    {
        public int ID { get; set; }
        public int OrderPosition { get; set; }
        public LegacyDatabaseArticleCellModel[] Cells { get; set; }
    }
}
