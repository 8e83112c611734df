/*
 * Maps an article variant to the ArticleVariants table. It links to its article, to option values
 * through a join table, and to per-language price rows. The relationship lists are marked for
 * cascade read and delete, so they are filled only when the variant is read together with its
 * children.
 */
#region Using Directives

using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using SQLite;
using SQLiteNetExtensions.Attributes;
using NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Dom;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Helper;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.ManyToMany;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models
{
	[Table(@"ArticleVariants")]
	[DebuggerDisplay(@"ID = {Id}, number = {Number}, order position = {OrderPosition}")]
	[SuppressMessage(@"ReSharper", @"ClassNeverInstantiated.Global")]
	public sealed class ShopArticleVariantModel
	{
		#region Fields
		[PrimaryKey]
		[AutoIncrement]
		public int? Id { get; set; }

		public string Number { get; set; } = null!;

		public string? Vendor { get; set; }

		public string? Ean { get; set; }

		public decimal Weight { get; set; }

		public string? ImageOid { get; set; }

		public int OrderPosition { get; set; }

		/// <summary>
		/// The stored link to the parent article. The Article property below is only its loaded
		/// object.
		/// </summary>
		[ForeignKey(typeof(ShopArticleModel))]
		public int ArticleId { get; set; }

		[ManyToOne]
		public ShopArticleModel? Article { get; set; }

		/// <summary>
		/// Many-to-many through the ShopArticleOptionValuesArticleVariantsModel join table.
		/// Although declared non-nullable, it stays null after a plain read that skips children.
		/// </summary>
		[ManyToMany(typeof(ShopArticleOptionValuesArticleVariantsModel),
			CascadeOperations = CascadeOperation.CascadeDelete | CascadeOperation.CascadeRead)]
		public List<ShopArticleOptionValueModel> OptionValues { get; set; } = null!;

		/// <summary>
		/// Matched to rows whose ArticleVariantId equals this Id. Cascade delete removes them when
		/// the variant is deleted with children.
		/// </summary>
		[OneToMany(CascadeOperations = CascadeOperation.CascadeDelete | CascadeOperation.CascadeRead)]
		public List<ShopArticleVariantLanguageModel> Languages { get; set; } = null!;
		#endregion
	}
}
