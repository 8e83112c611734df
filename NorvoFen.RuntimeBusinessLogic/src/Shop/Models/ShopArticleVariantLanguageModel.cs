/*
 * Maps one language-specific price row of an article variant to the ArticleVariantLanguages table
 * for SQLite-net.
 */
#region Using Directives

using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using SQLite;
using SQLiteNetExtensions.Attributes;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models
{
	[Table(@"ArticleVariantLanguages")]
	[DebuggerDisplay(@"ID = {Id}, language = {LanguageCode}, price = {Price}")]
	[SuppressMessage(@"ReSharper", @"ClassNeverInstantiated.Global")]
	public sealed class ShopArticleVariantLanguageModel
	{
		#region Fields
		/// <summary>
		/// Null until the row is inserted, when SQLite assigns the auto-increment value.
		/// </summary>
		[PrimaryKey]
		[AutoIncrement]
		public int? Id { get; set; }

		[ForeignKey(typeof(ShopArticleVariantModel))]
		public int ArticleVariantId { get; set; }

		/// <summary>
		/// Filled only when loaded through the extension library's relationship calls. A plain read
		/// leaves it null.
		/// </summary>
		[ManyToOne]
		public ShopArticleVariantModel? ArticleVariant { get; set; }

		/// <summary>
		/// NOCASE collation makes SQLite compare codes case-insensitively, so "DE" and "de" match.
		/// </summary>
		[Collation(@"NOCASE")]
		public string LanguageCode { get; set; } = null!;

		public decimal Price { get; set; }

		public decimal NonReducedPrice { get; set; }
		#endregion
	}
}
