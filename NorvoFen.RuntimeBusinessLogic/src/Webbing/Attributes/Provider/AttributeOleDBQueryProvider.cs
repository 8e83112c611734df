/*
 * Answers each attribute lookup with its own query against the Attribute table through the
 * project's DataQuerier. Each query is tagged with DataCacheInformation("Attribute"). Names and
 * the single page ID are passed as parameters, while lists of page IDs are written into the SQL as
 * integers. The provider keeps no data of its own, so Reset has nothing to clear.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBase.Model;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Attributes.Provider
{
	internal class AttributeOleDBQueryProvider : AttributeQueryProviderBase
	{
		public AttributeOleDBQueryProvider(WebProject webProject) : base(webProject)
		{
		}

		internal override WebAttribute GetAttributeByName(string name)
		{
			// A global attribute is one whose PageID and PageItemID are both null; if no row
			// matches, null is returned.
			const string sql = @"SELECT *
					FROM [Attribute] 
					WHERE [Name]=@Name AND [PageItemID] IS NULL AND [PageID] IS NULL";

			DataRow row =
			   WebProject.DataQuerier.ExecuteRow(sql,
			   WebProject.DataQuerier.CreateParameterCollection(new DbParameter[] 
					{ WebProject.DataQuerier.CreateParameter("@Name", name) }),
					new DataCacheInformation("Attribute"));

			if (row == null) return null;

			WebAttribute attribute = new WebAttribute(WebProject);
			attribute.Load(row);
			return attribute;
		}

		internal override WebAttribute GetAttributeByName(string name, WebPage page)
		{
			// A null or empty page returns null without running a query.
			if (EmptyHelper.IsNullOrEmpty(page))
				return null;

			// Only attributes set on the page itself are matched, not those on its page items.
			// ExecuteRow yields a single row.
			const string sql = @"SELECT *
					FROM [Attribute] 
					WHERE [Name]=@Name AND [PageID]=@PageID AND [PageItemID] IS NULL";

			DataRow row =
			   WebProject.DataQuerier.ExecuteRow(sql,
			   WebProject.DataQuerier.CreateParameterCollection(new DbParameter[] 
					{ 
						WebProject.DataQuerier.CreateParameter("@Name", name),
						WebProject.DataQuerier.CreateParameter("@PageID", page.ID)}),
						new DataCacheInformation("Attribute"));

			if (row == null) return null;

			WebAttribute attribute = new WebAttribute(WebProject);
			attribute.Load(row);
			return attribute;
		}

		internal override WebAttributeCollection GetNonInheritedAttributesByNames(ICollection<string> attributeNames, WebPage page)
		{
			WebAttributeCollection newAttributes = new WebAttributeCollection();

			// With no names, no query runs and the result is an empty collection.
			if (attributeNames.Count > 0)
			{
				StringBuilder sb = new StringBuilder();
				List<DbParameter> parameters = new List<DbParameter>();

				foreach (string attrName in attributeNames)
				{
					if (sb.Length > 0) sb.Append(",");
					// Each name gets a numbered parameter. Example: names a and b give "IN
					// (@Name0,@Name1)" with two matching parameters, and @PageID is added after
					// them.
					string parameterName = "@Name" + parameters.Count;
					sb.Append(parameterName);
					parameters.Add(WebProject.DataQuerier.CreateParameter(parameterName, attrName));
				}

				parameters.Add(WebProject.DataQuerier.CreateParameter("@PageID", page.ID));

				string sql = string.Format(@"SELECT *
						FROM [Attribute] 
						WHERE [Name] IN ({0}) AND [PageID]=@PageID AND [PageItemID] IS NULL", sb);

				DataTable table =
					WebProject.DataQuerier.ExecuteTable(sql,
					WebProject.DataQuerier.CreateParameterCollection(parameters.ToArray()),
					new DataCacheInformation("Attribute"));

				// A null table gives an empty collection.
				if (table != null)
					foreach (DataRow row in table.Rows)
					{
						WebAttribute attribute = new WebAttribute(WebProject);
						attribute.Load(row);
						newAttributes.Add(attribute);
					}
			}

			return newAttributes;
		}

		/// <summary>
		/// Nothing to clear, because no data is held between calls.
		/// </summary>
		internal override void Reset()
		{
			// nothing to do here
		}

		public override WebAttributeCollection GetAllAttributesWithName(string name)
		{
			// Matches every row with this name, whatever its page or page item.
			const string sql = @"SELECT *
					FROM [Attribute] 
					WHERE [Name] = @Name";

			WebAttributeCollection newAttributes = new WebAttributeCollection();

			DataTable table =
			   WebProject.DataQuerier.ExecuteTable(sql,
			   WebProject.DataQuerier.CreateParameterCollection(new DbParameter[] 
					{ WebProject.DataQuerier.CreateParameter("@Name", name) }),
					new DataCacheInformation("Attribute"));

			if (table != null)
				foreach (DataRow row in table.Rows)
				{
					WebAttribute attribute = new WebAttribute(WebProject);
					attribute.Load(row);
					newAttributes.Add(attribute);
				}

			return newAttributes;
		}

		public override WebAttributeCollection GetAllAttributesWithName(IEnumerable<int> pageIDs, string name)
		{
			WebAttributeCollection newAttributes = new WebAttributeCollection();

			StringBuilder sb = new StringBuilder();
			// The page IDs are ints written directly into the IN list, while the name stays a
			// parameter. Example: IDs 3 and 9 give "IN (3,9)"; with no IDs the method returns an
			// empty collection without running a query.
			new List<int>(pageIDs).ForEach(delegate(int id)
			{
				if (sb.Length > 0) 
					sb.Append(',');
				sb.Append(id);
			});

			if (sb.Length == 0)
				return newAttributes;

			string sql = string.Format(
			    @"SELECT *
					FROM [Attribute] 
					WHERE [Name] = @Name AND [PageID] IN ({0})", sb);

			DataTable table =
			   WebProject.DataQuerier.ExecuteTable(sql,
			   WebProject.DataQuerier.CreateParameterCollection(new DbParameter[] 
					{ WebProject.DataQuerier.CreateParameter("@Name", name) }),
					new DataCacheInformation("Attribute"));

			if (table != null)
				foreach (DataRow row in table.Rows)
				{
					WebAttribute attribute = new WebAttribute(WebProject);
					attribute.Load(row);
					newAttributes.Add(attribute);
				}

			return newAttributes;
		}
	}
}
