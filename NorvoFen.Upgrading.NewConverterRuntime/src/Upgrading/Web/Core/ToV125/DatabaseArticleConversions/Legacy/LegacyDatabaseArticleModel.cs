/*
 * Holds one legacy database article: its PageItem ID, the rows parsed from its FieldValues XML,
 * and the DataRow it was read from.
 */
using System.Data;

namespace NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Web.Core.ToV125.DatabaseArticleConversions.Legacy
{
    /// <summary>
    /// LegacyDatabaseArticleModel
    /// </summary>
    internal sealed class LegacyDatabaseArticleModel
    {
        public int ID { get; set; }
        public LegacyDatabaseArticleRowModel[] Rows { get; set; }

        public DataRow RawRow { get; set; }
    }
}
