/*
 * Maps a legal entity to the LegalEntities table. It stores language, currency and number-format
 * settings, references to legal pages and mail attachments, and raw VAT data. Its payment methods
 * and shipment cost sets point back to it through LegalEntityId and are read and deleted in
 * cascade.
 */
#region Using Directives

using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using SQLite;
using SQLiteNetExtensions.Attributes;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models
{
	[Table(@"LegalEntities")]
	[DebuggerDisplay(@"ID = {Id}, name = {Name}, language code = {LanguageCode}, currency code = {CurrencyCode}")]
	[SuppressMessage(@"ReSharper", @"ClassNeverInstantiated.Global")]
	public sealed class ShopLegalEntityModel
	{
		#region Fields
		[PrimaryKey]
		[AutoIncrement]
		public int? Id { get; set; }

		public string Name { get; set; } = null!;

		/// <summary>
		/// NOCASE collation makes SQLite compare language codes case-insensitively.
		/// </summary>
		[Collation(@"NOCASE")]
		public string LanguageCode { get; set; } = null!;

		/// <summary>
		/// Compared the same case-insensitive way as the language code.
		/// </summary>
		[Collation(@"NOCASE")]
		public string CurrencyCode { get; set; } = null!;

		public string? DecimalSeparator { get; set; }

		public string? ThousandsSeparator { get; set; }

		/// <summary>
		/// These page and file references are optional strings. Null means none is set.
		/// </summary>
		public string? AgbPageOid { get; set; }

		public string? RevocationPageOid { get; set; }

		public string? ShipmentCostsPageOid { get; set; }

		public string? PrivacyPageOid { get; set; }

		public string? EMailAttachment01FileOid { get; set; }

		public string? EMailAttachment02FileOid { get; set; }

		/// <summary>
		/// Built from ShopPaymentMethodModel rows whose LegalEntityId equals this Id. It is null
		/// unless read with children.
		/// </summary>
		[OneToMany(CascadeOperations = CascadeOperation.CascadeDelete | CascadeOperation.CascadeRead)]
		public List<ShopPaymentMethodModel>? PaymentMethods { get; set; }

		/// <summary>
		/// Built from ShopShipmentCostSetModel rows linked by LegalEntityId, loaded and deleted the
		/// same way.
		/// </summary>
		[OneToMany(CascadeOperations = CascadeOperation.CascadeDelete | CascadeOperation.CascadeRead)]
		public List<ShopShipmentCostSetModel>? ShipmentCostSets { get; set; }

		/// <summary>
		/// Kept as one nullable text column. This model does not interpret it.
		/// </summary>
		public string? VatFactorsRaw { get; set; }
		#endregion
	}
}
