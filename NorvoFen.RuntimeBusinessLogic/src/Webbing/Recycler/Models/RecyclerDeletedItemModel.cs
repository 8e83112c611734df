/*
 * Holds what is stored about one deleted item, serialized to the item's JSON file: its identity,
 * name, type, creation time, and the parent page, area, column, container, paragraph, category and
 * position it was removed from.
 */
using System;
using System.IO;

using Newtonsoft.Json;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Recycler.Models;

public sealed class RecyclerDeletedItemModel
{
	/// <summary>
	/// Excluded from JSON; the read/write helper sets it to the entry's folder, which deletion
	/// uses.
	/// </summary>
	[JsonIgnore]
	public DirectoryInfo LoadedFromFolder { get; set; }

	public bool IsExplicit { get; set; }

	public long ID { get; set; }

	public string UserReadableName { get; set; }

	public int ChildElementCount { get; set; }

	public DateTime CreatedAt { get; set; }

	public DeletedItemType Type { get; set; }

	public string Context { get; set; }

	public string Hierarchy { get; set; }

	public int ParentPageID { get; set; }

	public int OrderPosition { get; set; }

	public string ParentAreaName { get; set; }

	public int ParentColumnID { get; set; }

	public int ParentContainerID { get; set; }

	public int ParentParagraphID { get; set; }

	public int ParentCategoryID { get; set; }
}
