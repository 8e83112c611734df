/*
 * Maps one shipment cost rule to the ShipmentCosts table. A rule has order-price and weight
 * ranges, a fee amount with its mode, a free-shipping flag and ordering, and belongs to one
 * shipment cost set.
 */
#region Using Directives

using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using SQLite;
using SQLiteNetExtensions.Attributes;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Helper;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models
{
	[Table(@"ShipmentCosts")]
	[DebuggerDisplay(@"ID = {Id}, name = {Name}, amount = {Amount}")]
	[SuppressMessage(@"ReSharper", @"ClassNeverInstantiated.Global")]
	public sealed class ShopShipmentCostModel
	{
		#region Fields
		[PrimaryKey]
		[AutoIncrement]
		public int? Id { get; set; }

		/// <summary>
		/// ShopShipmentCostKind comes from the Helper namespace.
		/// </summary>
		public ShopShipmentCostKind Kind { get; set; }

		public string Name { get; set; } = null!;

		/// <summary>
		/// The start and end values are stored as separate decimals. Nothing here checks that start
		/// is at most end.
		/// </summary>
		public decimal StartOrderPrice { get; set; }

		public decimal EndOrderPrice { get; set; }

		public decimal StartWeight { get; set; }

		public decimal EndWeight { get; set; }

		public bool IsActive { get; set; }

		public int OrderPosition { get; set; }

		/// <summary>
		/// Stored apart from Amount. Both can be set at once.
		/// </summary>
		public bool IsFreeShipping { get; set; }

		public decimal Amount { get; set; }

		public ShopAmountMode AmountMode { get; set; }

		/// <summary>
		/// Places this rule in its set's ShipmentCosts list.
		/// </summary>
		[ForeignKey(typeof(ShopShipmentCostSetModel))]
		public int ShipmentCostSetId { get; set; }

		[ManyToOne]
		public ShopShipmentCostSetModel? ShipmentCostSet { get; set; }
		#endregion
	}
}
