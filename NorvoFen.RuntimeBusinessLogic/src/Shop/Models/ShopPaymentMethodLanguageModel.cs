/*
 * Maps a language row of a payment method to PaymentMethodLanguages. In this class it holds only
 * its key and the link to its payment method.
 */
#region Using Directives

using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using SQLite;
using SQLiteNetExtensions.Attributes;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models
{
	[Table(@"PaymentMethodLanguages")]
	[DebuggerDisplay(@"ID = {Id}")]
	[SuppressMessage(@"ReSharper", @"ClassNeverInstantiated.Global")]
	public sealed class ShopPaymentMethodLanguageModel
	{
		#region Fields
		[PrimaryKey]
		[AutoIncrement]
		public int? Id { get; set; }

		/// <summary>
		/// Links the row to its payment method. The method's Languages list is built from this
		/// column.
		/// </summary>
		[ForeignKey(typeof(ShopPaymentMethodModel))]
		public int PaymentMethodId { get; set; }

		[ManyToOne]
		public ShopPaymentMethodModel? PaymentMethod { get; set; }
		#endregion
	}
}
