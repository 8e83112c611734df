/*
 * Implements attribute lookups against the Attribute table through the web project's data querier,
 * passing values as named parameters with cache information naming the Attribute table.
 * Project-level attributes are rows with neither PageID nor PageItemID, and page-level ones have a
 * PageID but no PageItemID. Each row found is loaded into a new WebAttribute, and Reset does
 * nothing because this provider keeps no state of its own.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using Zeta.EnterpriseLibrary.Data;
using Zeta.EnterpriseLibrary.Data.Base;
using Zeta.EnterpriseLibrary.Data.Caching;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
using NorvoFen.RuntimeBase.Code.Data;
using NorvoFen.RuntimeBase.Code.Model;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Attributes.Provider
{
	class AttributeOleDBQueryProvider : AttributeQueryProviderBase
	{
		#region Constructors (1) 

		public AttributeOleDBQueryProvider(WebProject webProject)
			: base(webProject)
		{ }

		#endregion Constructors 


		#region Methods (3) 


		// Internal Methods (3) 

		internal override WebAttribute GetAttributeByName(string name)
		{
			DataRow mainRow = this.WebProject.DataQuerier.ExecuteRow(
				@"SELECT *
					FROM [Attribute] 
					WHERE [Name]=@Name AND [PageItemID] IS NULL AND [PageID] IS NULL"
				, this.WebProject.DataQuerier.CreateParameterCollection(new[] { this.WebProject.DataQuerier.CreateParameter("@Name", name) })
				, new DataCacheInformation(new[] { "Attribute" }));
			// No matching row yields null rather than an empty attribute.
			if (mainRow == null)
				return null;
			WebAttribute inst = new WebAttribute(this.WebProject);
			inst.Load(mainRow);
			return inst;
		}

		internal override WebAttribute GetAttributeByName(string name, WebPage page)
		{
			// A null or empty page returns null without querying.
			if (DBObjectBase.IsNullOrEmpty(page))
				return null;
			DataRow mainRow = this.WebProject.DataQuerier.ExecuteRow(
				@"SELECT *
					FROM [Attribute] 
					WHERE [Name]=@Name AND [PageID]=@PageID AND [PageItemID] IS NULL"
				, this.WebProject.DataQuerier.CreateParameterCollection(new[] {
					this.WebProject.DataQuerier.CreateParameter("@Name", name),
					this.WebProject.DataQuerier.CreateParameter("@PageID", page.ID), })
				, new DataCacheInformation(new[] { "Attribute" }));
			if (mainRow == null)
				return null;
			WebAttribute inst = new WebAttribute(this.WebProject);
			inst.Load(mainRow);
			return inst;
		}

		internal override WebAttributeCollection GetNonInheritedAttributesByNames(System.Collections.Generic.ICollection<string> attributeNames, WebPage page)
		{
			WebAttributeCollection r = new WebAttributeCollection();
			// An empty name collection returns an empty collection without querying, which also
			// avoids an empty IN () list.
			if (attributeNames.Count > 0)
			{
				StringBuilder sb = new StringBuilder();
				List<DbParameter> parameters = new List<DbParameter>();
				int index = 0;
				foreach (string plainAttributeName in attributeNames)
				{
					if (sb.Length > 0)
						sb.Append(",");
					// One parameter is made per name, so three names give the list
					// @Name0,@Name1,@Name2 and no name is written into the SQL text.
					string parameterName = "@Name" + index;
					index++;
					sb.Append(parameterName);
					parameters.Add(this.WebProject.DataQuerier.CreateParameter(parameterName, plainAttributeName));
				}
				// @PageID is added after all name parameters, matching its place after the IN list
				// in the query.
				parameters.Add(this.WebProject.DataQuerier.CreateParameter("@PageID", page.ID));
				DataTable mainTable = this.WebProject.DataQuerier.ExecuteTable(
					string.Format(@"SELECT *
						FROM [Attribute] 
						WHERE [Name] IN ({0}) AND [PageID]=@PageID AND [PageItemID] IS NULL", sb)
					, this.WebProject.DataQuerier.CreateParameterCollection(parameters.ToArray())
					, new DataCacheInformation(new[] { "Attribute" }));
				// A null table is treated like a table with no rows.
				if (mainTable != null)
				{
					foreach(DataRow mainRow in mainTable.Rows)
					{
						WebAttribute attribute = new WebAttribute(this.WebProject);
						attribute.Load(mainRow);
						r.Add(attribute);
					}
				}
			}
			return r;
		}

		internal override void Reset()
		{ }

		#endregion Methods 


	}
}
