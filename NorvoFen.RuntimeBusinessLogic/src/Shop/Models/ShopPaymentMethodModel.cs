/*
 * Maps a payment method to the PaymentMethods table. It stores its type, provider and
 * bank-transfer details, a fee amount with its mode, ordering and the legal entity it belongs to.
 * Its language rows are read and deleted in cascade with it.
 */
#region Using Directives

using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using SQLite;
using SQLiteNetExtensions.Attributes;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Helper;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models
{
	[Table(@"PaymentMethods")]
	[DebuggerDisplay(@"ID = {Id}, name = {Name}")]
	[SuppressMessage(@"ReSharper", @"ClassNeverInstantiated.Global")]
	public sealed class ShopPaymentMethodModel
	{
		#region Fields
		[PrimaryKey]
		[AutoIncrement]
		public int? Id { get; set; }

		public string Name { get; set; } = null!;

		/// <summary>
		/// ShopPaymentMethod comes from the Helper namespace. Which of the provider-specific
		/// columns below apply depends on it.
		/// </summary>
		public ShopPaymentMethod Type { get; set; }

		public string? PayPalApiUserName { get; set; }

		public string? PayPalApiPassword { get; set; }

		public string? PayPalSignature { get; set; }

		public string? StripePublicApiKey { get; set; }

		public string? StripeApiKey { get; set; }

		public string? InvoiceIban { get; set; }

		public string? InvoiceBic { get; set; }

		public string? InvoiceBankName { get; set; }

		public int InvoiceDueDays { get; set; }

		public bool IsActive { get; set; }

		public int OrderPosition { get; set; }

		/// <summary>
		/// A plain integer column. This model does not check its range.
		/// </summary>
		public int VatFactorToUse { get; set; }

		public string? AdditionalDetails { get; set; }

		public string? PaymentInstructions { get; set; }

		/// <summary>
		/// Read according to AmountMode, the same pairing used by discounts and shipment costs.
		/// </summary>
		public decimal Amount { get; set; }

		public ShopAmountMode AmountMode { get; set; }

		/// <summary>
		/// Places this method in its legal entity's PaymentMethods list.
		/// </summary>
		[ForeignKey(typeof(ShopLegalEntityModel))]
		public int LegalEntityId { get; set; }

		[ManyToOne]
		public ShopLegalEntityModel? LegalEntity { get; set; }

		/// <summary>
		/// Declared non-nullable but null until read with children.
		/// </summary>
		[OneToMany(CascadeOperations = CascadeOperation.CascadeDelete | CascadeOperation.CascadeRead)]
		public List<ShopPaymentMethodLanguageModel> Languages { get; set; } = null!;
		#endregion
	}
}
