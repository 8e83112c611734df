/*
 * SQLite row holding one language's text of an option value, linked through ArticleOptionValueId.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;
using System.Diagnostics;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models
{
	[Table("ArticleOptionValueLanguages")]
	[DebuggerDisplay("ID = {Id}, language = {LanguageCode}, value = {Value}")]
	public sealed class ShopArticleOptionValueLanguageModel
	{
		[PrimaryKey, AutoIncrement]
		public int? Id { get; set; }

		[ForeignKey(typeof(ShopArticleOptionValueModel))]
		public int ArticleOptionValueId { get; set; }
		[ManyToOne]
		public ShopArticleOptionValueModel ArticleOptionValue { get; set; }

		/// <summary>
		/// NOCASE collation lets SQLite match "de" and "DE".
		/// </summary>
		[Collation("NOCASE")]
		public string LanguageCode { get; set; }

		public string Value { get; set; }
	}
}
