/*
 * Maps one language's value of a shop text to the TextLanguages table, linked to its text by
 * TextId.
 */
#region Using Directives

using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using SQLite;
using SQLiteNetExtensions.Attributes;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models
{
	[Table(@"TextLanguages")]
	[DebuggerDisplay(@"ID = {Id}, language = {LanguageCode}, value = {Value}")]
	[SuppressMessage(@"ReSharper", @"ClassNeverInstantiated.Global")]
	public sealed class ShopTextLanguageModel
	{
		#region Fields
		[PrimaryKey]
		[AutoIncrement]
		public int? Id { get; set; }

		[ForeignKey(typeof(ShopTextModel))]
		public int TextId { get; set; }

		[ManyToOne]
		public ShopTextModel? Text { get; set; }

		/// <summary>
		/// NOCASE collation makes SQLite match language codes regardless of case.
		/// </summary>
		[Collation(@"NOCASE")]
		public string LanguageCode { get; set; } = null!;

		/// <summary>
		/// Nullable, so a language row can exist with no value.
		/// </summary>
		public string? Value { get; set; }
		#endregion
	}
}
