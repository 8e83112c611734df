/*
 * Maps a language row of a shipment cost set to ShipmentCostSetLanguages, holding only its key and
 * its link to the set.
 */
#region Using Directives

using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using SQLite;
using SQLiteNetExtensions.Attributes;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models
{
	[Table(@"ShipmentCostSetLanguages")]
	[DebuggerDisplay(@"ID = {Id}")]
	[SuppressMessage(@"ReSharper", @"ClassNeverInstantiated.Global")]
	public sealed class ShopShipmentCostSetLanguageModel
	{
		#region Fields
		[PrimaryKey]
		[AutoIncrement]
		public int? Id { get; set; }

		/// <summary>
		/// Links the row to its set. The set's Languages list is built from this column.
		/// </summary>
		[ForeignKey(typeof(ShopShipmentCostSetModel))]
		public int ShipmentCostSetId { get; set; }

		[ManyToOne]
		public ShopShipmentCostSetModel? ShipmentCostSet { get; set; }
		#endregion
	}
}
