/*
 * Maps one language's name, description and template texts for a category to the CategoryLanguages
 * table.
 */
#region Using Directives

using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using SQLite;
using SQLiteNetExtensions.Attributes;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models
{
	[Table(@"CategoryLanguages")]
	[DebuggerDisplay(@"ID = {Id}, language = {LanguageCode}, name = {Name}")]
	[SuppressMessage(@"ReSharper", @"ClassNeverInstantiated.Global")]
	public sealed class ShopCategoryLanguageModel
	{
		#region Fields
		[PrimaryKey]
		[AutoIncrement]
		public int? Id { get; set; }

		/// <summary>
		/// Links the row to its category. The one-to-many Languages list on the category is built
		/// from this column.
		/// </summary>
		[ForeignKey(typeof(ShopCategoryModel))]
		public int CategoryId { get; set; }

		[ManyToOne]
		public ShopCategoryModel? Category { get; set; }

		/// <summary>
		/// NOCASE collation makes language-code comparisons in SQLite ignore case.
		/// </summary>
		[Collation(@"NOCASE")]
		public string LanguageCode { get; set; } = null!;

		public string Name { get; set; } = null!;

		public string? Description { get; set; }

		public string? ArticleListTemplate { get; set; }

		public string? ArticleDetailsTemplate { get; set; }
		#endregion
	}
}
