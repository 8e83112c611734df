/*
 * Answers the same attribute lookups by sending a SQL query to the data querier on each call, and
 * keeps no state of its own. Every query carries the "Attribute" cache tag. Each returned row is
 * loaded into a new WebAttribute. Because nothing is held locally, Reset has nothing to clear.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using NorvoFen.LegacyRuntimeBase.Model;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Attributes.Provider
{
	/// <summary>
	/// <see cref="AttributeQueryProviderBase"/> using direct OleDB queries.
	/// </summary>
	internal class AttributeOleDBQueryProvider : AttributeQueryProviderBase
	{
		public AttributeOleDBQueryProvider(WebProject webProject)
			: base(webProject)
		{
		}

		

		internal override WebAttribute GetAttributeByName(string name)
		{
			// Only global rows match: both PageID and PageItemID must be NULL.
			var sql = @"SELECT *
					FROM [Attribute] 
					WHERE [Name]=@Name AND [PageItemID] IS NULL AND [PageID] IS NULL";
			var parameters = this.WebProject.DataQuerier.CreateParameterCollection(
				this.WebProject.DataQuerier.CreateParameter("@Name", name)
				);
			// A null row means no match, and the caller gets null.
			var row = this.WebProject.DataQuerier.ExecuteRow(sql, parameters, new DataCacheInformation("Attribute"));
			if (row == null)
			{
				return null;
			}
			var att = new WebAttribute(this.WebProject);
			att.Load(row);
			return att;
		}

		

		internal override WebAttribute GetAttributeByName(string name, WebPage page)
		{
			// An empty page returns null without querying.
			if (EmptyHelper.IsNullOrEmpty(page))
			{
				return null;
			}
			// Matches rows of this page, leaving out rows bound to a page item.
			var sql = @"SELECT *
					FROM [Attribute] 
					WHERE [Name]=@Name AND [PageID]=@PageID AND [PageItemID] IS NULL";
			var parameters = this.WebProject.DataQuerier.CreateParameterCollection(
				this.WebProject.DataQuerier.CreateParameter("@Name", name),
				this.WebProject.DataQuerier.CreateParameter("@PageID", page.ID)
				);
			var row = this.WebProject.DataQuerier.ExecuteRow(sql, parameters, new DataCacheInformation("Attribute"));
			if (row == null)
			{
				return null;
			}
			var att = new WebAttribute(this.WebProject);
			att.Load(row);
			return att;
		}

		internal override WebAttributeCollection GetNonInheritedAttributesByNames(ICollection<string> attributeNames, WebPage page)
		{
			var col = new WebAttributeCollection();
			// An empty name list returns an empty collection without querying.
			if (attributeNames.Count > 0)
			{
				var sb = new StringBuilder();
				var parameterList = new List<DbParameter>();
				foreach (var name in attributeNames)
				{
					if (sb.Length > 0)
					{
						sb.Append(",");
					}
					// Placeholders are numbered by the list size, so names x and y give "IN
					// (@Name0,@Name1)". Only the generated names reach the SQL text; the values
					// travel as parameters.
					var parameterName = "@Name" + parameterList.Count;
					sb.Append(parameterName);
					parameterList.Add(this.WebProject.DataQuerier.CreateParameter(parameterName, name));
				}
				var sql = string.Format(@"SELECT *
						FROM [Attribute] 
						WHERE [Name] IN ({0}) AND [PageID]=@PageID AND [PageItemID] IS NULL", 
						sb
					);
				// @PageID is added after all name parameters, and the collection is built from the
				// full list.
				parameterList.Add(this.WebProject.DataQuerier.CreateParameter("@PageID", page.ID));
				var parameters = this.WebProject.DataQuerier.CreateParameterCollection(parameterList.ToArray());
				
				var table = this.WebProject.DataQuerier.ExecuteTable(sql, parameters, new DataCacheInformation("Attribute"));
				// A null table yields an empty collection rather than an error.
				if (table != null)
				{
					foreach (DataRow row in table.Rows)
					{
						var att = new WebAttribute(this.WebProject);
						att.Load(row);
						col.Add(att);
					}
				}
			}
			return col;
		}

		/// <summary>
		/// There is no local cache, so there is nothing to reset.
		/// </summary>
		internal override void Reset()
		{
		}

		public override WebAttributeCollection GetAllAttributesWithName(string name)
		{
			var col = new WebAttributeCollection();
			// No page condition is applied, so global and page-level rows with this name are all
			// returned.
			var sql = @"SELECT *
					FROM [Attribute] 
					WHERE [Name] = @Name";
			var parameters = this.WebProject.DataQuerier.CreateParameterCollection(
				this.WebProject.DataQuerier.CreateParameter("@Name", name)
				);
			var table = this.WebProject.DataQuerier.ExecuteTable(sql, parameters, new DataCacheInformation("Attribute"));
			if (table != null)
			{
				foreach (DataRow row in table.Rows)
				{
					var att = new WebAttribute(this.WebProject);
					att.Load(row);
					col.Add(att);
				}
			}
			return col;
		}

		public override WebAttributeCollection GetAllAttributesWithName(IEnumerable<int> pageIDs, string name)
		{
			var col = new WebAttributeCollection();
			var sb = new StringBuilder();
			// The integer IDs are written into the SQL as literals joined by commas, e.g. "IN
			// (3,7)"; only the name is passed as a parameter.
			var list = new List<int>(pageIDs);
			list.ForEach(delegate(int id)
				{
					if (sb.Length > 0) sb.Append(',');
					sb.Append(id);
				});

			// With no page IDs, the method returns before any SQL with an empty IN list is built.
			if (sb.Length == 0) return col;
			var sql = string.Format(@"SELECT *
					FROM [Attribute] 
					WHERE [Name] = @Name AND [PageID] IN ({0})", sb);
			var parameters = this.WebProject.DataQuerier.CreateParameterCollection(
				this.WebProject.DataQuerier.CreateParameter("@Name", name)
				);
			var table = this.WebProject.DataQuerier.ExecuteTable(sql, parameters, new DataCacheInformation("Attribute"));
			if (table != null)
			{
				foreach (DataRow row in table.Rows)
				{
					var att = new WebAttribute(this.WebProject);
					att.Load(row);
					col.Add(att);
				}
			}
			return col;

		}
	}
}
