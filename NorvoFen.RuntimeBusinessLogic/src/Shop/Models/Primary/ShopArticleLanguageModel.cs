/*
 * SQLite table row with everything about an article that varies by language: price, texts, SEO
 * fields and localized guarantee settings, linked to its ShopArticleModel.
 */
using System.Diagnostics;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;

[DebuggerDisplay("ID = {Id}, language = {LanguageCode}, name = {Name}")]
[Table("ArticleLanguages")]
public sealed class ShopArticleLanguageModel
{
	#region P

	#region attributes
	[PrimaryKey]
	[AutoIncrement]
	public int? Id { get; set; }

    [ForeignKey(typeof(ShopArticleModel))]
    public int ArticleId { get; set; }

    [ManyToOne]
    public ShopArticleModel Article { get; set; }

    /// <summary>
    /// NOCASE collation lets lookups by language code ignore letter case.
    /// </summary>
    [Collation("NOCASE")]
    public string LanguageCode { get; set; }

    // Garan
    public int LocalizedGaranMode { get; set; }
    /// <summary>
    /// These Localized* guarantee fields mirror the Garan* fields on ShopArticleModel but are
    /// stored per language row.
    /// </summary>
    public string LocalizedGaranLabelFileOid { get; set; }
    public string LocalizedGaranTermsFileOid { get; set; }
    public string LocalizedGaranTermsUrl { get; set; }
  
    public string LocalizedGaranLanguageCode { get; set; }

    public string LocalizedGaranAlternativeText { get; set; }
    // ~Garan

    public decimal Price { get; set; }

    /// <summary>
    /// Kept beside Price, so both amounts for each language are stored in the same row.
    /// </summary>
    public decimal NonReducedPrice { get; set; }

    public string ArticleDetailTemplate { get; set; }

    public string Name { get; set; }

    public string Description { get; set; }

    public string ShortDescription { get; set; }

    /// <summary>
    /// The Rendered columns store output produced from Description and ShortDescription, so readers
    /// need not render them again.
    /// </summary>
    public string DescriptionRendered { get; set; }

    public string ShortDescriptionRendered { get; set; }

    /// <summary>
    /// Per-language SEO fields, stored apart from the main Name and Description.
    /// </summary>
    public string SeoName { get; set; }

    public string SeoDescription { get; set; }
    #endregion

	#endregion
}
