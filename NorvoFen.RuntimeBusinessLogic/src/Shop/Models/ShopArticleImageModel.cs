/*
 * SQLite row linking one image, by ImageOid, to an article.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;
using System.Diagnostics;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models
{
	[Table("ArticleImages")]
	[DebuggerDisplay("ID = {Id}, image OID = {ImageOid}, order position = {OrderPosition}")]
	public sealed class ShopArticleImageModel
	{
		[PrimaryKey, AutoIncrement]
		public int? Id { get; set; }

		[ForeignKey(typeof(ShopArticleModel))]
		public int ArticleId { get; set; }

		[ManyToOne]
		public ShopArticleModel Article { get; set; }

		public string ImageOid { get; set; }

		/// <summary>
		/// The model sets no rule that order positions of one article's images are unique or
		/// contiguous.
		/// </summary>
		public int OrderPosition { get; set; }
	}
}
