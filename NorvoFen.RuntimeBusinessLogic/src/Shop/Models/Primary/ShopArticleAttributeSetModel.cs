/*
 * SQLite table row for a named attribute set: the root that owns both the attribute definitions
 * and the articles pointing to it.
 */
using System.Collections.Generic;
using System.Diagnostics;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;

[DebuggerDisplay("ID = {Id}, name = {Name}")]
[Table("ArticleAttributeSets")]
public sealed class ShopArticleAttributeSetModel
{
	#region P

	#region attributes
	[PrimaryKey]
	[AutoIncrement]
	public int? Id { get; set; }

	public string Name { get; set; }
	#endregion

	#region collections
	/// <summary>
	/// Both lists are filled, stored and deleted with the set through SQLiteNetExtensions'
	/// WithChildren calls; articles join via ShopArticleModel.AttributeSetId.
	/// </summary>
	[OneToMany(CascadeOperations = CascadeOperation.All)]
    public List<ShopArticleAttributeModel> ArticleAttributes { get; set; }
    [OneToMany(CascadeOperations = CascadeOperation.All)]
    public List<ShopArticleModel> Articles { get; set; }
	#endregion

	#endregion
}
