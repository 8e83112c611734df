/*
 * Maps a shipment cost set to the ShipmentCostSets table. A set belongs to one legal entity and
 * owns its cost rules and language rows, which are read and deleted in cascade. It covers a list
 * of country codes that is serialized into one text column.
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
	[Table(@"ShipmentCostSets")]
	[DebuggerDisplay(@"ID = {Id}, name = {Name}")]
	[SuppressMessage(@"ReSharper", @"ClassNeverInstantiated.Global")]
	public sealed class ShopShipmentCostSetModel
	{
		#region Fields
		[PrimaryKey]
		[AutoIncrement]
		public int? Id { get; set; }

		[ForeignKey(typeof(ShopLegalEntityModel))]
		public int LegalEntityId { get; set; }

		[ManyToOne]
		public ShopLegalEntityModel? LegalEntity { get; set; }

		/// <summary>
		/// Stored next to CountryCodes. This model does not link the two.
		/// </summary>
		public bool IsCatchAllCountries { get; set; }

		public bool IsActive { get; set; }

		public string Name { get; set; } = null!;

		public int OrderPosition { get; set; }

		public int VatFactorToUse { get; set; }

		[OneToMany(CascadeOperations = CascadeOperation.CascadeDelete | CascadeOperation.CascadeRead)]
		public List<ShopShipmentCostModel> ShipmentCosts { get; set; } = null!;

		[OneToMany(CascadeOperations = CascadeOperation.CascadeDelete | CascadeOperation.CascadeRead)]
		public List<ShopShipmentCostSetLanguageModel> Languages { get; set; } = null!;

		/// <summary>
		/// Not a column itself. The extension library serializes it into CountryCodesBlobbed on
		/// write with children and restores it on read with children, so a plain read leaves it
		/// null.
		/// </summary>
		[TextBlob(nameof(CountryCodesBlobbed))]
		public List<string> CountryCodes { get; set; } = null!;

		/// <summary>
		/// The column that actually stores the country list. A plain update writes this column as
		/// it is and ignores changes made only to CountryCodes.
		/// </summary>
		public string CountryCodesBlobbed { get;  set; } = null!;
		#endregion
	}
}
