/*
 * SQLite row for one language's name of an article option, linked through ArticleOptionId.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;
using System.Diagnostics;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models
{
	[Table("ArticleOptionLanguages")]
	[DebuggerDisplay("ID = {Id}, language = {LanguageCode}, name = {Name}")]
	public sealed class ShopArticleOptionLanguageModel
	{
		[PrimaryKey, AutoIncrement]
		public int? Id { get; set; }

		[ForeignKey(typeof(ShopArticleOptionModel))]
		public int ArticleOptionId { get; set; }
		[ManyToOne]
		public ShopArticleOptionModel ArticleOption { get; set; }

		/// <summary>
		/// NOCASE collation makes SQLite compare language codes case-insensitively.
		/// </summary>
		[Collation("NOCASE")]
		public string LanguageCode { get; set; }

		public string Name { get; set; }
	}
}
