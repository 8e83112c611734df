/*
 * SQLite table row joining one article to one attribute definition. Its actual text lives in the
 * per-language rows of Languages.
 */
using System.Collections.Generic;
using System.Diagnostics;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;

[DebuggerDisplay("ID = {Id}")]
[Table("ArticleAttributeValues")]
public sealed class ShopArticleAttributeValueModel
{
	#region P

	#region attributes
	[PrimaryKey]
	[AutoIncrement]
	public int? Id { get; set; }

    /// <summary>
    /// Two foreign keys make this the join between attribute definition and article; each pair
    /// normally yields one row.
    /// </summary>
    [ForeignKey(typeof(ShopArticleAttributeModel))]
    public int ArticleAttributeId { get; set; }

    [ManyToOne]
    public ShopArticleAttributeModel ArticleAttribute { get; set; }

    [ForeignKey(typeof(ShopArticleModel))]
    public int ArticleId { get; set; }

    [ManyToOne]
    public ShopArticleModel Article { get; set; }
    #endregion

	#region collections
	/// <summary>
	/// Language rows cascade with this value under SQLiteNetExtensions' WithChildren operations.
	/// </summary>
	[OneToMany(CascadeOperations = CascadeOperation.All)]
    public List<ShopArticleAttributeValueLanguageModel> Languages { get; set; }
	#endregion

	#endregion
}
