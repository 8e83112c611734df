/*
 * SQLite row joining one article to one attribute definition through two foreign keys, with the
 * per-language value texts as cascaded children.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;
using System.Collections.Generic;
using System.Diagnostics;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models
{
	[Table("ArticleAttributeValues")]
	[DebuggerDisplay("ID = {Id}")]
	public sealed class ShopArticleAttributeValueModel
	{
		[PrimaryKey, AutoIncrement]
		public int? Id { get; set; }

		[ForeignKey(typeof(ShopArticleAttributeModel))]
		public int ArticleAttributeId { get; set; }
		[ManyToOne]
		public ShopArticleAttributeModel ArticleAttribute { get; set; }

		[ForeignKey(typeof(ShopArticleModel))]
		public int ArticleId { get; set; }
		[ManyToOne]
		public ShopArticleModel Article { get; set; }

		/// <summary>
		/// Cascade All means WithChildren operations also insert, load or delete these language
		/// rows.
		/// </summary>
		[OneToMany(CascadeOperations = CascadeOperation.All)]
		public List<ShopArticleAttributeValueLanguageModel> Languages { get; set; }
	}
}
