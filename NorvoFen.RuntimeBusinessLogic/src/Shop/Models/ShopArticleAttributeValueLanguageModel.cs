/*
 * SQLite row for one language's text of an attribute value, linked through
 * ArticleAttributeValueId.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;
using System.Diagnostics;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models
{
	[Table("ArticleAttributeValueLanguages")]
	[DebuggerDisplay("ID = {Id}, language = {LanguageCode}, value = {Value}")]
	public sealed class ShopArticleAttributeValueLanguageModel
	{
		[PrimaryKey, AutoIncrement]
		public int? Id { get; set; }

		[ForeignKey(typeof(ShopArticleAttributeValueModel))]
		public int ArticleAttributeValueId { get; set; }
		[ManyToOne]
		public ShopArticleAttributeValueModel ArticleAttributeValue { get; set; }

		/// <summary>
		/// NOCASE collation makes language-code comparisons in SQLite case-insensitive.
		/// </summary>
		[Collation("NOCASE")]
		public string LanguageCode { get; set; }

		public string Value { get; set; }
	}
}
