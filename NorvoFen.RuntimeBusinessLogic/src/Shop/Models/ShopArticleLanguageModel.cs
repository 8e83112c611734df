/*
 * SQLite row holding an article's per-language data: name, descriptions with their rendered forms,
 * detail template, and two decimal prices.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;
using System.Diagnostics;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models
{
	[Table("ArticleLanguages")]
	[DebuggerDisplay("ID = {Id}, language = {LanguageCode}, name = {Name}")]
	public sealed class ShopArticleLanguageModel
	{
		[PrimaryKey, AutoIncrement]
		public int? Id { get; set; }

		[ForeignKey(typeof(ShopArticleModel))]
		public int ArticleId { get; set; }
		[ManyToOne]
		public ShopArticleModel Article { get; set; }

		/// <summary>
		/// NOCASE collation lets SQLite match language codes regardless of case.
		/// </summary>
		[Collation("NOCASE")]
		public string LanguageCode { get; set; }

		public decimal Price { get; set; }

		/// <summary>
		/// Price and NonReducedPrice are kept separately per language, and nothing in the model
		/// relates one to the other.
		/// </summary>
		public decimal NonReducedPrice { get; set; }

		public string ArticleDetailTemplate { get; set; }

		public string Name { get; set; }

		public string Description { get; set; }

		public string ShortDescription { get; set; }

		public string DescriptionRendered { get; set; }

		public string ShortDescriptionRendered { get; set; }
	}
}
