/*
 * SQLite table row holding the display name of one article option in one language, linked to its
 * ShopArticleOptionModel.
 */
using System.Diagnostics;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;

[DebuggerDisplay("ID = {Id}, language = {LanguageCode}, name = {Name}")]
[Table("ArticleOptionLanguages")]
public sealed class ShopArticleOptionLanguageModel
{
    #region P
    [PrimaryKey]
    [AutoIncrement]
    public int? Id { get; set; }

    [ForeignKey(typeof(ShopArticleOptionModel))]
    public int ArticleOptionId { get; set; }

    [ManyToOne]
    public ShopArticleOptionModel ArticleOption { get; set; }

    /// <summary>
    /// Case-insensitive collation for language-code matching in queries.
    /// </summary>
    [Collation("NOCASE")]
    public string LanguageCode { get; set; }

    public string Name { get; set; }
    #endregion
}
