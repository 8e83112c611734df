/*
 * Maps a per-language discount amount to the DiscountLanguages table, linked to its discount by
 * DiscountId.
 */
#region Using Directives

using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using SQLite;
using SQLiteNetExtensions.Attributes;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models
{
	[Table(@"DiscountLanguages")]
	[DebuggerDisplay(@"ID = {Id}, language = {LanguageCode}, amount = {Amount}")]
	[SuppressMessage(@"ReSharper", @"ClassNeverInstantiated.Global")]
	public sealed class ShopDiscountLanguageModel
	{
		#region Fields
		[PrimaryKey]
		[AutoIncrement]
		public int? Id { get; set; }

		[ForeignKey(typeof(ShopDiscountModel))]
		public int DiscountId { get; set; }

		[ManyToOne]
		public ShopDiscountModel? Discount { get; set; }

		/// <summary>
		/// NOCASE collation makes SQLite match language codes regardless of case.
		/// </summary>
		[Collation(@"NOCASE")]
		public string LanguageCode { get; set; } = null!;

		/// <summary>
		/// Starts at zero for new rows.
		/// </summary>
		public decimal Amount { get; set; } = 0;
		#endregion
	}
}
