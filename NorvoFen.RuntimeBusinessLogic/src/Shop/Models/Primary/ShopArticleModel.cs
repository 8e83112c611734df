/*
 * SQLite table row for one article: the aggregate root of the article graph. It holds
 * language-independent data such as number, stock flags, guarantee, Grundpreis inputs and stored
 * calculation results, and owns its language rows, images, variants, attribute values and options.
 * Those collections cascade with it under SQLiteNetExtensions' WithChildren operations, and
 * AttributeSetId ties it to the attribute set whose definitions its attribute values use.
 */
using System.Collections.Generic;
using System.Diagnostics;
using SQLite;
using SQLiteNetExtensions.Attributes;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Helper;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;

/// <summary>
/// Implements IShopGrundpreisCapable, so code working on that interface can handle articles.
/// </summary>
[DebuggerDisplay("ID = {Id}, number = {Number}")]
[Table("Articles")]
public sealed class ShopArticleModel : IShopGrundpreisCapable
{
    #region P

    #region attributes
    [PrimaryKey]
    [AutoIncrement]
    public int? Id { get; set; }

    #region Artikelnummer, Hersteller, EAN.
    public string Number { get; set; }

    public string Vendor { get; set; }

    public string Ean { get; set; }
	#endregion
	/// <summary>
	/// Defaults to true, so a newly constructed article counts as physical goods until set
	/// otherwise.
	/// </summary>
	public bool IsPhysicalGoods { get; set; } = true;

    public decimal Weight { get; set; }

    public int VatFactorToUse { get; set; }

    public string Slug { get; set; }

    public bool IsActive { get; set; }

	/// <summary>
	/// Nullable bools keep null apart from false, letting a row hold "not set" as a third state.
	/// </summary>
	public bool? UseStockManagement { get; set; }

	public bool? AllowOrdersWithZeroInStock { get; set; }

	#region Lieferung
	public bool FreeShipping { get; set; }
	#endregion

	#region Garantie

	/// <summary>
	/// Stored as a plain int; the language rows carry their own LocalizedGaranMode.
	/// </summary>
	public int LegalGuaranteeNoticeMode { get; set; }

	public string GaranLabelFileOid { get; set; }

	public string GaranTermsFileOid { get; set; }

	public string GaranTermsUrl { get; set; }

	/// <summary>
	/// New instances start with "de" as guarantee language code until changed.
	/// </summary>
	public string GaranLanguageCode { get; set; } = "de";
	#endregion

	#region Grundpreis

	/// <summary>
	/// The Grundpreis inputs are nullable; null means no value was given, unlike 0.
	/// </summary>
	public bool? UseGrundpreis { get; set; }

	public decimal? GrundpreisMasseinheitValue { get; set; }

	public string GrundpreisMasseinheitUnit { get; set; }

	public decimal? GrundpreisBasiseinheitValue { get; set; }

	public string GrundpreisBasiseinheitUnit { get; set; }
	#endregion

	#region Grundpreis-Vorberechnung

	/// <summary>
	/// Stored calculation results: two value/unit pairs saved as columns, so reading them needs no
	/// recalculation.
	/// </summary>
	public decimal LatestCalculationResultValue1 { get; set; }

	public string LatestCalculationResultUnit1 { get; set; }

	public decimal LatestCalculationResultValue2 { get; set; }

	public string LatestCalculationResultUnit2 { get; set; }
    #endregion

    /// <summary>
    /// Non-nullable int foreign key to the attribute set; the set's Articles list links back
    /// through it.
    /// </summary>
    [ForeignKey(typeof(ShopArticleAttributeSetModel))]
    public int AttributeSetId { get; set; }

    [ManyToOne]
    public ShopArticleAttributeSetModel AttributeSet { get; set; }
	#endregion

	#region collections
	/// <summary>
	/// Every collection below uses CascadeOperation.All, so loading, inserting or deleting an
	/// article with children also covers all five child lists.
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
	#endregion

	#endregion
}
