/*
 * SQLite row for one language's name and select-list values of an article attribute, linked to its
 * parent through ArticleAttributeId.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;
using System.Diagnostics;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models
{
	[Table("ArticleAttributeLanguages")]
	[DebuggerDisplay("ID = {Id}, language = {LanguageCode}, name = {Name}")]
	public sealed class ShopArticleAttributeLanguageModel
	{
		[PrimaryKey, AutoIncrement]
		public int? Id { get; set; }

		[ForeignKey(typeof(ShopArticleAttributeModel))]
		public int ArticleAttributeId { get; set; }
		[ManyToOne]
		public ShopArticleAttributeModel ArticleAttribute { get; set; }

		/// <summary>
		/// NOCASE collation makes SQLite compare language codes case-insensitively, so "de" equals
		/// "DE".
		/// </summary>
		[Collation("NOCASE")]
		public string LanguageCode { get; set; }

		public string Name { get; set; }

		public string SelectListValues { get; set; }
	}
}
