/*
 * SQLite table row holding the text of one article's attribute value in one language, linked to
 * its ShopArticleAttributeValueModel.
 */
using System.Diagnostics;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;

[DebuggerDisplay("ID = {Id}, language = {LanguageCode}, value = {Value}")]
[Table("ArticleAttributeValueLanguages")]
public sealed class ShopArticleAttributeValueLanguageModel
{
    #region P
    [PrimaryKey]
    [AutoIncrement]
    public int? Id { get; set; }

    [ForeignKey(typeof(ShopArticleAttributeValueModel))]
    public int ArticleAttributeValueId { get; set; }

    [ManyToOne]
    public ShopArticleAttributeValueModel ArticleAttributeValue { get; set; }

    /// <summary>
    /// Case-insensitive collation, so language-code lookups match regardless of letter case.
    /// </summary>
    [Collation("NOCASE")]
    public string LanguageCode { get; set; }

    public string Value { get; set; }
    #endregion
}
