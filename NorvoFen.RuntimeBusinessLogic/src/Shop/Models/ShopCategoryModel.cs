/*
 * Maps a shop category to the Categories table. It stores ordering, an active flag, a slug, an
 * image reference and per-language rows, which are read and deleted in cascade.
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
	[Table(@"Categories")]
	[DebuggerDisplay(@"ID = {Id}, image OID = {ImageOid}")]
	[SuppressMessage(@"ReSharper", @"ClassNeverInstantiated.Global")]
	public sealed class ShopCategoryModel
	{
		#region Fields
		[PrimaryKey]
		[AutoIncrement]
		public int? Id { get; set; }

		/// <summary>
		/// Foreign key back to this same table, so categories can form a tree. Null means no parent
		/// is stored.
		/// </summary>
		[ForeignKey(typeof(ShopCategoryModel))]
		public int? ParentId { get; set; }

		public int OrderPosition { get; set; }

		public bool IsActive { get; set; }

		public string Slug { get; set; } = null!;

		public string? ImageOid { get; set; }

		/// <summary>
		/// Per-language rows keyed by CategoryId. The list stays null unless the category is read
		/// with its children.
		/// </summary>
		[OneToMany(CascadeOperations = CascadeOperation.CascadeDelete | CascadeOperation.CascadeRead)]
		public List<ShopCategoryLanguageModel> Languages { get; set; } = null!;
		#endregion
	}
}
