/*
 * SQLite row for a named attribute set; with cascade All, its attribute definitions and articles
 * are handled as child rows.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;
using System.Collections.Generic;
using System.Diagnostics;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models
{
	[Table("ArticleAttributeSets")]
	[DebuggerDisplay("ID = {Id}, name = {Name}")]
	public sealed class ShopArticleAttributeSetModel
	{
		[PrimaryKey, AutoIncrement]
		public int? Id { get; set; }

		public string Name { get; set; }

		[OneToMany(CascadeOperations = CascadeOperation.All)]
		public List<ShopArticleAttributeModel> ArticleAttributes { get; set; }

		[OneToMany(CascadeOperations = CascadeOperation.All)]
		public List<ShopArticleModel> Articles { get; set; }
	}
}
