/*
 * SQLite root row for an article. It holds number, vendor, EAN, weight, VAT factor, slug and
 * flags. Per-language data, images, variants, attribute values and options hang off it as cascaded
 * children, and it belongs to one attribute set.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;
using System.Collections.Generic;
using System.Diagnostics;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models
{
	[Table("Articles")]
	[DebuggerDisplay("ID = {Id}, number = {Number}")]
	public sealed class ShopArticleModel
	{
		[PrimaryKey, AutoIncrement]
		public int? Id { get; set; }

		public string Number { get; set; }

		public string Vendor { get; set; }

		public string Ean { get; set; }

		public decimal Weight { get; set; }

		public int VatFactorToUse { get; set; }

		public string Slug { get; set; }

		public bool IsActive { get; set; }

		/// <summary>
		/// Being nullable, this flag and the next one have a third state, null, separate from
		/// false.
		/// </summary>
		public bool? UseStockManagement { get; set; }

		public bool? AllowOrdersWithZeroInStock { get; set; }

		public bool FreeShipping { get; set; }

		/// <summary>
		/// Cascade All makes every child list below follow the article in SQLiteNetExtensions'
		/// WithChildren operations.
		/// </summary>
		[OneToMany(CascadeOperations = CascadeOperation.All)]
		public List<ShopArticleLanguageModel> Languages { get; set; }

		[OneToMany(CascadeOperations = CascadeOperation.All)]
		public List<ShopArticleImageModel> Images { get; set; }

		[OneToMany(CascadeOperations = CascadeOperation.All)]
		public List<ShopArticleVariantModel> Variants { get; set; }

		[OneToMany(CascadeOperations = CascadeOperation.All)]
		public List<ShopArticleAttributeValueModel> Attributes { get; set; }

		[OneToMany(CascadeOperations = CascadeOperation.All)]
		public List<ShopArticleOptionModel> Options { get; set; }

		/// <summary>
		/// A non-nullable int, so an article never assigned an attribute set holds 0 here.
		/// </summary>
		[ForeignKey(typeof(ShopArticleAttributeSetModel))]
		public int AttributeSetId { get; set; }
		[ManyToOne]
		public ShopArticleAttributeSetModel AttributeSet { get; set; }
	}
}
