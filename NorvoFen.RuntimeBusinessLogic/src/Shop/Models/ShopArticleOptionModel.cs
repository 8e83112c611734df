/*
 * SQLite row for an option of an article. It holds an order position, with per-language names and
 * selectable values as cascaded child rows.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;
using System.Collections.Generic;
using System.Diagnostics;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models
{
	[Table("ArticleOptions")]
	[DebuggerDisplay("ID = {Id}, order position = {OrderPosition}")]
	public sealed class ShopArticleOptionModel
	{
		[PrimaryKey, AutoIncrement]
		public int? Id { get; set; }

		[ForeignKey(typeof(ShopArticleModel))]
		public int ArticleId { get; set; }
		[ManyToOne]
		public ShopArticleModel Article { get; set; }

		public int OrderPosition { get; set; }

		[OneToMany(CascadeOperations = CascadeOperation.All)]
		public List<ShopArticleOptionLanguageModel> Languages { get; set; }

		/// <summary>
		/// Cascade All means WithChildren operations also apply to these values and, in turn, to
		/// their own language rows.
		/// </summary>
		[OneToMany(CascadeOperations = CascadeOperation.All)]
		public List<ShopArticleOptionValueModel> Values { get; set; }
	}
}
