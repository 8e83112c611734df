/*
 * Maps the shop-wide settings row to the Settings table as nullable text, integer and flag
 * columns. Unlike the other shop models, it is not sealed.
 */
#region Using Directives

using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using SQLite;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models
{
	[Table(@"Settings")]
	[DebuggerDisplay(@"ID = {Id}, name = {ShopName}, e-mail = {EMailAddress}]")]
	[SuppressMessage(@"ReSharper", @"ClassNeverInstantiated.Global")]
	public class ShopSettingsModel
	{
		#region Fields
		/// <summary>
		/// Auto-increment key. This class places no limit on how many rows exist.
		/// </summary>
		[PrimaryKey]
		[AutoIncrement]
		public int? Id { get; set; }

		public string? ShopName { get; set; }

		public string? EMailAddress { get; set; }

		public string? OwnerPostalAddressMultiLine { get; set; }

		public string? OwnerPostalAddressSingleLine { get; set; }

		public string? BackendPassword { get; set; }

		public string? ShopPdfInvoice { get; set; }

		/// <summary>
		/// A plain integer column. This model does not apply it anywhere.
		/// </summary>
		public int ShopInvoiceNumberOffset { get; set; }

		public string? ShopInvoiceLogoImage { get; set; }

		/// <summary>
		/// The two stock flags are independent columns. This model sets no rule between them.
		/// </summary>
		public bool UseStockManagement { get; set; }

		public bool AllowOrdersWithZeroInStock { get; set; }

		public bool ShowHelpMenu { get; set; }
		#endregion
	}
}
