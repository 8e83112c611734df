/*
 * Stores named internal values as text in the InternalSettings table, one row per name.
 */
#region Using Directives

using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using SQLite;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models
{
	[Table(@"InternalSettings")]
	[DebuggerDisplay(@"Name = {Name}, value = {Value}")]
	[SuppressMessage(@"ReSharper", @"ClassNeverInstantiated.Global")]
	public sealed class ShopInternalSettingsModel
	{
		#region Fields
		/// <summary>
		/// The primary key is not auto-increment, so the caller must set a name. Inserting a name
		/// that already exists is rejected by the key.
		/// </summary>
		[PrimaryKey]
		public string? Name { get; set; }

		public string? Value { get; set; }
		#endregion
	}
}
