/*
 * SQLite table row defining one attribute of an attribute set. It carries a type, a sort position
 * and per-kind settings, and owns its per-language names through Languages.
 */
using System.Collections.Generic;
using System.Diagnostics;
using SQLite;
using SQLiteNetExtensions.Attributes;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Helper;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;

[DebuggerDisplay("ID = {Id}, type = {Type}")]
[Table("ArticleAttributes")]
public sealed class ShopArticleAttributeModel
{
    #region P
    [PrimaryKey]
    [AutoIncrement]
    public int? Id { get; set; }

    [ForeignKey(typeof(ShopArticleAttributeSetModel))]
    public int ArticleAttributeSetId { get; set; }

    [ManyToOne]
    public ShopArticleAttributeSetModel ArticleAttributeSet { get; set; }
    
    /// <summary>
    /// Stored as its own column; the settings below are plain columns on every row, whatever Type
    /// holds.
    /// </summary>
    public ShopArticleAttribute Type { get; set; }

	/// <summary>
	/// With SQLiteNetExtensions' WithChildren calls, CascadeOperation.All reads, inserts and
	/// deletes the language rows together with this attribute.
	/// </summary>
	[OneToMany(CascadeOperations = CascadeOperation.All)]
	public List<ShopArticleAttributeLanguageModel> Languages { get; set; }

    public int OrderPosition { get; set; }

    public int TextMultiLineRowCount { get; set; }

    public bool SelectAllowOwnValues { get; set; }

    public bool SelectShowEmpty { get; set; }

    public bool NumericAllowFloat { get; set; }

    /// <summary>
    /// Stored as decimal columns; the model does not relate NumericMinValue to NumericMaxValue.
    /// </summary>
    public decimal NumericMinValue { get; set; }

    public decimal NumericMaxValue { get; set; }
    #endregion
}
