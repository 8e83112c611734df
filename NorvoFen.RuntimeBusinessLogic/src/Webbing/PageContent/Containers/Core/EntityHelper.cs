using System.Collections.Generic;
using System.Data;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core
{
	/// <summary>
	/// Passes a block's values on to the rows that belong to it, after the block's row is written.
	/// </summary>
	internal static class EntityHelper
	{
		private static readonly string[] contentTables = { "Paragraph", "ParagraphColumn" };

		/// <summary>
		/// Copies the editing mode and editing owner of the container fromContainerID to the container
		/// toID and to the paragraphs and paragraph columns it holds. With toID 0, they go to every
		/// container linked to fromContainerID and to the contents of both.
		/// </summary>
		public static void CopyContainerPermissionsToAssociatedObjects(WebProject project, int fromContainerID, int toID,
			StoreInformation storeInformation)
		{
			var q = project.DataQuerier;
			var source = q.ExecuteTable(@"SELECT [EditingMode], [EditingOwnerUnique] FROM [Container] WHERE [ID]=@ID",
				q.CreateParameterCollection(q.CreateParameter("@ID", fromContainerID)), new DataCacheInformation("Container"));
			if (source == null || source.Rows.Count == 0) return;
			var mode = source.Rows[0]["EditingMode"];
			var owner = source.Rows[0]["EditingOwnerUnique"];

			var containerIDs = new List<int>();
			if (toID > 0)
			{
				containerIDs.Add(toID);
			}
			else
			{
				var links = q.ExecuteTable(@"SELECT [ID] FROM [Container] WHERE [TargetContainerID]=@ID",
					q.CreateParameterCollection(q.CreateParameter("@ID", fromContainerID)), new DataCacheInformation("Container"));
				if (links != null)
					foreach (DataRow row in links.Rows) containerIDs.Add(ConvertHelper.ToInt32(row["ID"]));
			}

			foreach (var id in containerIDs)
				update(project, "Container", "ID", id, mode, owner);
			if (toID <= 0) containerIDs.Add(fromContainerID);
			foreach (var id in containerIDs)
				foreach (var table in contentTables)
					update(project, table, "ContainerID", id, mode, owner);
		}

		/// <summary>
		/// Writes the page's ID into the paragraphs and paragraph columns that the container holds.
		/// </summary>
		public static void CopyPageIDToContainerParagraphs(WebProject project, WebPage page, int containerID)
		{
			var q = project.DataQuerier;
			foreach (var table in contentTables)
				q.ExecuteNonQuery($@"UPDATE [{table}] SET [PageID]=@PageID WHERE [ContainerID]=@ID",
					q.CreateParameterCollection(q.CreateParameter("@PageID", page?.ID ?? 0), q.CreateParameter("@ID", containerID)),
					new DataCacheInformation(table));
		}

		private static void update(WebProject project, string table, string keyColumn, int id, object mode, object owner)
		{
			var q = project.DataQuerier;
			q.ExecuteNonQuery($@"UPDATE [{table}] SET [EditingMode]=@Mode, [EditingOwnerUnique]=@Owner WHERE [{keyColumn}]=@ID",
				q.CreateParameterCollection(q.CreateParameter("@Mode", mode), q.CreateParameter("@Owner", owner),
					q.CreateParameter("@ID", id)),
				new DataCacheInformation(table));
		}
	}
}
