/*
 * SQLite table row attaching one image, referenced by ImageOid, to an article at a given sort
 * position.
 */
using System.Diagnostics;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;

[DebuggerDisplay("ID = {Id}, image OID = {ImageOid}, order position = {OrderPosition}")]
[Table("ArticleImages")]
public sealed class ShopArticleImageModel
{
	#region attributes

	[PrimaryKey]
    [AutoIncrement]
    public int? Id { get; set; }
    [ForeignKey(typeof(ShopArticleModel))]
    public int ArticleId { get; set; }
    [ManyToOne]
    public ShopArticleModel Article { get; set; }
    /// <summary>
    /// Holds a reference to the image, not the image data itself.
    /// </summary>
    public string ImageOid { get; set; }
    /// <summary>
    /// Sort key among an article's images; lower values come first.
    /// </summary>
    public int OrderPosition { get; set; }

	#endregion
}
