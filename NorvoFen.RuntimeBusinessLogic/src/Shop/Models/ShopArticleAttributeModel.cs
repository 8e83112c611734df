/*
 * SQLite row defining one attribute inside an attribute set. It holds a type, a position and
 * settings grouped by kind: multi-line text rows, select options and numeric range. Its
 * per-language names are held as cascaded child rows.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Helper;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models
{
	[Table("ArticleAttributes")]
	[DebuggerDisplay("ID = {Id}, type = {Type}")]
	public sealed class ShopArticleAttributeModel
	{
		[PrimaryKey, AutoIncrement]
		public int? Id { get; set; }

		[ForeignKey(typeof(ShopArticleAttributeSetModel))]
		public int ArticleAttributeSetId { get; set; }
		[ManyToOne]
		public ShopArticleAttributeSetModel ArticleAttributeSet { get; set; }

		public ShopArticleAttribute Type { get; set; }

		/// <summary>
		/// With cascade All, SQLiteNetExtensions' WithChildren operations also handle these
		/// language rows.
		/// </summary>
		[OneToMany(CascadeOperations = CascadeOperation.All)]
		public List<ShopArticleAttributeLanguageModel> Languages { get; set; }

		public int OrderPosition { get; set; }

		public int TextMultiLineRowCount { get; set; }

		public bool SelectAllowOwnValues { get; set; }
		public bool SelectShowEmpty { get; set; }

		public bool NumericAllowFloat { get; set; }
		/// <summary>
		/// Nothing in the model keeps NumericMinValue at or below NumericMaxValue.
		/// </summary>
		public decimal NumericMinValue { get; set; }
		public decimal NumericMaxValue { get; set; }
	}
}
