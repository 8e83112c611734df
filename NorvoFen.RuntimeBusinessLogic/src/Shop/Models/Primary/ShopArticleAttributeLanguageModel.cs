/*
 * SQLite table row holding the name and select-list values of one article attribute in one
 * language, linked many-to-one to its ShopArticleAttributeModel through ArticleAttributeId.
 */
using System.Diagnostics;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;

[DebuggerDisplay("ID = {Id}, language = {LanguageCode}, name = {Name}")]
[Table("ArticleAttributeLanguages")]
public sealed class ShopArticleAttributeLanguageModel
{
    #region P
    [PrimaryKey]
    [AutoIncrement]
    public int? Id { get; set; }

    [ForeignKey(typeof(ShopArticleAttributeModel))]
    public int ArticleAttributeId { get; set; }

    [ManyToOne]
    public ShopArticleAttributeModel ArticleAttribute { get; set; }

    /// <summary>
    /// NOCASE collation makes SQLite compare this column case-insensitively, so "DE" and "de" match
    /// in queries.
    /// </summary>
    [Collation("NOCASE")]
    public string LanguageCode { get; set; }

    public string Name { get; set; }

    public string SelectListValues { get; set; }
    #endregion
}
