/*
 * SQLite table row with the text of one option value in one language, linked by
 * ArticleOptionValueId to its ShopArticleOptionValueModel.
 */
using System.Diagnostics;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;

[DebuggerDisplay("ID = {Id}, language = {LanguageCode}, value = {Value}")]
[Table("ArticleOptionValueLanguages")]
public sealed class ShopArticleOptionValueLanguageModel
{
    #region P
    [PrimaryKey]
    [AutoIncrement]
    public int? Id { get; set; }

    [ForeignKey(typeof(ShopArticleOptionValueModel))]
    public int ArticleOptionValueId { get; set; }

    [ManyToOne]
    public ShopArticleOptionValueModel ArticleOptionValue { get; set; }

    /// <summary>
    /// NOCASE collation makes language-code comparisons ignore letter case.
    /// </summary>
    [Collation("NOCASE")]
    public string LanguageCode { get; set; }

    public string Value { get; set; }
    #endregion
}
