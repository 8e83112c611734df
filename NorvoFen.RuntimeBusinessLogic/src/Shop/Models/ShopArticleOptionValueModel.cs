/*
 * SQLite row for one selectable value of an article option. It holds an order position, with
 * per-language texts as cascaded children.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;
using System.Collections.Generic;
using System.Diagnostics;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models
{
	[Table("ArticleOptionValues")]
	[DebuggerDisplay("ID = {Id}, order position = {OrderPosition}")]
	public sealed class ShopArticleOptionValueModel
	{
		[PrimaryKey, AutoIncrement]
		public int? Id { get; set; }

		public int OrderPosition { get; set; }

		[ForeignKey(typeof(ShopArticleOptionModel))]
		public int ArticleOptionId { get; set; }
		[ManyToOne]
		public ShopArticleOptionModel ArticleOption { get; set; }

		/// <summary>
		/// Cascade All makes WithChildren operations include these language rows.
		/// </summary>
		[OneToMany(CascadeOperations = CascadeOperation.All)]
		public List<ShopArticleOptionValueLanguageModel> Languages { get; set; }
	}
}
