/*
 * Maps a discount code to the Discounts table. It stores its amount mode, active flag, optional
 * validity window, usage count and per-language amounts. Categories and articles attach through
 * two join tables. The three relationship lists are nullable and stay null unless the discount is
 * read with its children.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using SQLite;
using SQLiteNetExtensions.Attributes;
using NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Dom;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Helper;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.ManyToMany;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models
{
	[Table(@"Discounts")]
	[DebuggerDisplay(@"ID = {Id}, code = {Code}")]
	[SuppressMessage(@"ReSharper", @"ClassNeverInstantiated.Global")]
	public sealed class ShopDiscountModel
	{
		#region Fields
		[PrimaryKey]
		[AutoIncrement]
		public int? Id { get; set; }

		public DateTime CreatedAt { get; set; }

		public string Code { get; set; } = null!;

		/// <summary>
		/// Chooses how the per-language Amount values are read. ShopAmountMode is defined in the
		/// Helper namespace.
		/// </summary>
		public ShopAmountMode AmountMode { get; set; }

		public bool IsActive { get; set; }

		/// <summary>
		/// The two Limit flags and the two dates are separate columns. This class does not tie a
		/// flag to its date.
		/// </summary>
		public bool LimitValidFrom { get; set; }

		public bool LimitValidUntil { get; set; }

		public DateTime ValidFrom { get; set; }

		public DateTime ValidUntil { get; set; }

		/// <summary>
		/// Stored next to UsageCount. Nothing in this model compares the two.
		/// </summary>
		public bool LimitCount { get; set; }

		public int UsageCount { get; set; }

		/// <summary>
		/// Many-to-many through ShopDiscountsCategoriesModel, loaded only on a read with children.
		/// </summary>
		[ManyToMany(typeof(ShopDiscountsCategoriesModel),
			CascadeOperations = CascadeOperation.CascadeDelete | CascadeOperation.CascadeRead)]
		public List<ShopCategoryModel>? Categories { get; set; }

		/// <summary>
		/// Many-to-many through ShopDiscountsArticlesModel, loaded the same way as Categories.
		/// </summary>
		[ManyToMany(typeof(ShopDiscountsArticlesModel),
			CascadeOperations = CascadeOperation.CascadeDelete | CascadeOperation.CascadeRead)]
		public List<ShopArticleModel>? Articles { get; set; }

		[OneToMany(CascadeOperations = CascadeOperation.CascadeDelete | CascadeOperation.CascadeRead)]
		public List<ShopDiscountLanguageModel>? Languages { get; set; }
		#endregion
	}
}
