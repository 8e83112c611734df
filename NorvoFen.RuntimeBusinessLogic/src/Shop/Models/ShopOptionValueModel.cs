/*
 * SQLite table of string key/value pairs; these attributes make no column unique, so duplicate
 * keys can be stored.
 */
using SQLite;
using System.Diagnostics;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models
{
	[Table("OptionValues")]
	[DebuggerDisplay("ID = {Id}, key = {Key}, value = {Value}")]
	public sealed class ShopOptionValueModel
	{
		[PrimaryKey, AutoIncrement]
		public int? Id { get; set; }

		public string Key { get; set; }

		public string Value { get; set; }
	}
}
