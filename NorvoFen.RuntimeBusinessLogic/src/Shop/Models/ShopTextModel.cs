/*
 * Maps a keyed shop text to the Texts table, with its per-language values read and deleted in
 * cascade.
 */
#region Using Directives

using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using SQLite;
using SQLiteNetExtensions.Attributes;
using NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Dom;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models
{
	[Table(@"Texts")]
	[DebuggerDisplay(@"ID = {Id}, key = {Key}")]
	[SuppressMessage(@"ReSharper", @"ClassNeverInstantiated.Global")]
	public sealed class ShopTextModel
	{
		#region Fields
		[PrimaryKey]
		[AutoIncrement]
		public int? Id { get; set; }

		/// <summary>
		/// NOCASE collation makes SQLite treat "Title" and "title" as the same key.
		/// </summary>
		[Collation(@"NOCASE")]
		public string Key { get; set; } = null!;

		/// <summary>
		/// Nullable and filled only when the text is read with its children.
		/// </summary>
		[OneToMany(CascadeOperations = CascadeOperation.CascadeDelete | CascadeOperation.CascadeRead)]
		public List<ShopTextLanguageModel>? Languages { get; set; }
		#endregion
	}
}
