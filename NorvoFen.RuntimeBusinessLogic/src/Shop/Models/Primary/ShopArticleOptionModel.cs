/*
 * SQLite table row for one option of an article, with a sort position and two cascading child
 * lists: per-language names and the option's values.
 */
using System.Collections.Generic;
using System.Diagnostics;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;

[DebuggerDisplay("ID = {Id}, order position = {OrderPosition}")]
[Table("ArticleOptions")]
public sealed class ShopArticleOptionModel
{
	#region P

	#region attributes
	[PrimaryKey]
	[AutoIncrement]
	public int? Id { get; set; }

    [ForeignKey(typeof(ShopArticleModel))]
    public int ArticleId { get; set; }

    [ManyToOne]
    public ShopArticleModel Article { get; set; }

    /// <summary>
    /// Sort key among an article's options.
    /// </summary>
    public int OrderPosition { get; set; }
    #endregion

    #region collections
    /// <summary>
    /// Both lists are read, written and deleted with the option when SQLiteNetExtensions'
    /// WithChildren calls are used.
    /// </summary>
    [OneToMany(CascadeOperations = CascadeOperation.All)]
    public List<ShopArticleOptionLanguageModel> Languages { get; set; }

    [OneToMany(CascadeOperations = CascadeOperation.All)]
    public List<ShopArticleOptionValueModel> Values { get; set; }
    #endregion

    #endregion
}
