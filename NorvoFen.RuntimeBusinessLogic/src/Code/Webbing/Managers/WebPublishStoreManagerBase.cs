/*
 * Loads, deletes and stores rows of the Publishing table for a web project, with a subclass
 * supplying the concrete item type. Every query filters through DoBuildSqlWhereClause, which turns
 * fields of a reference item into ANDed conditions, but only for the fields whose flag is set.
 * Loading runs that filter as a SELECT ordered by Path then Template and turns each row into a
 * fresh item. Storing first deletes the rows matching the filter, then lets the item write itself.
 * Each query is tagged with a cache entry named after the Publishing table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Ralvenor.EnterpriseLibrary.Data;
using NorvoFen.RuntimeBase.Code.Core;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Managers
{
    public abstract class WebPublishStoreManagerBase : WebManagerBase
    {
        public WebPublishStoreManagerBase(WebProject webProject)
            : base(webProject)
        {
        }

        /// <summary>
        /// Called once per loaded row, so each row is loaded into its own new object of the
        /// subclass's item type.
        /// </summary>
        protected abstract WebPublishStoreItemBase ManufactureEmptyItem();

        public WebPublishStoreItemBase LoadSingleItem(WebPublishStoreItemBase refItem, PublishStoreLoadFlags flags)
        {
            // Asks for TOP 1, so the result is the first matching row by Path then Template, or
            // null when nothing matches.
            WebPublishStoreItemBase[] items = DoLoadMultipleItems(true, refItem, flags);
            if (items == null || items.Length <= 0) return null;

            return items[0];
        }

        public WebPublishStoreItemBase[] LoadMultipleItems(WebPublishStoreItemBase refItem, PublishStoreLoadFlags flags)
        {
            return DoLoadMultipleItems(false, refItem, flags);
        }

        public void DeleteMultipleItems(WebPublishStoreItemBase refItem, PublishStoreLoadFlags flags)
        {
            // The same flags pick the rows to delete as they pick the rows to load, so a delete
            // removes exactly what LoadMultipleItems would return.
            string sqlWhere = DoBuildSqlWhereClause(refItem, flags);

            string sql = string.Format(
                @"DELETE FROM [Publishing] WHERE {0}", sqlWhere);

            this.WebProject.DataQuerier.ExecuteNonQuery(sql,
                new Ralvenor.EnterpriseLibrary.Data.Caching.DataCacheInformation("Publishing"));
        }

        public void StoreSingleItem(WebPublishStoreItemBase refItem, PublishStoreLoadFlags flags)
        {
            // Rows matching the filter are removed before the write, so a filter that matches the
            // item's own row makes the store replace that row rather than add a second one.
            DeleteMultipleItems(refItem, flags);
            refItem.Store();
        }

        /// <summary>
        /// Each row becomes the item that ManufactureEmptyItem makes. A null table
        /// gives null and no rows give an empty array.
        /// </summary>
        private WebPublishStoreItemBase[] DoLoadMultipleItems(bool onlyOne, WebPublishStoreItemBase refItem, PublishStoreLoadFlags flags)
        {
            string sqlWhere = DoBuildSqlWhereClause(refItem, flags);

            string sql = string.Format(
                        @"SELECT {0} *
                    FROM [Publishing] 
                    WHERE {1} 
                    ORDER BY [Path], [Template]",
                        onlyOne ? "TOP 1" : string.Empty, sqlWhere);

            DataTable table = this.WebProject.DataQuerier.ExecuteTable(sql,
                new Ralvenor.EnterpriseLibrary.Data.Caching.DataCacheInformation("Publishing"));
            if (table == null) return null;

            List<WebPublishStoreItemBase> items = new List<WebPublishStoreItemBase>();

            foreach (DataRow row in table.Rows)
            {
                WebPublishStoreItemBase newItem = ManufactureEmptyItem();
                newItem.Load(row);

                items.Add(newItem);
            }

            return items.ToArray();
        }

        private static string DoBuildSqlWhereClause(WebPublishStoreItemBase refItem, PublishStoreLoadFlags flags)
        {
            // Formatted through the querier up front, so refItem.Date is read on every call even
            // when DateValid is not set.
            string dateAndTime = refItem.WebProject.DataQuerier.FormatDateAndTime(refItem.Date);

            string where = string.Empty;

            // Each set flag appends one condition, and CheckAddSqlAnd puts AND before every
            // condition but the first; for example IDValid with ID 5 plus TypeValid with Type 2
            // gives "[ID]=5 AND [Type]=2".
            if ((flags & PublishStoreLoadFlags.IDValid) != 0)
            {
                where += CheckAddSqlAnd(where) + string.Format("[ID]={0}", refItem.ID);
            }

            if ((flags & PublishStoreLoadFlags.TemplateNameValid) != 0)
            {
                where += CheckAddSqlAnd(where) + string.Format("[Template]='{0}'", DBHelper.EscapeSql(refItem.TemplateName));
            }

            if ((flags & PublishStoreLoadFlags.TypeValid) != 0)
            {
                where += CheckAddSqlAnd(where) + string.Format("[Type]={0}", refItem.Type);
            }

            if ((flags & PublishStoreLoadFlags.DateValid) != 0)
            {
                where += CheckAddSqlAnd(where) + string.Format("[Date]={0}", dateAndTime);
            }

            if ((flags & PublishStoreLoadFlags.NeedDeleteValid) != 0)
            {
                where += CheckAddSqlAnd(where) + (refItem.NeedDelete ? "[Delete]=$(true)" : "([Delete]=$(false) OR [Delete] IS NULL)");
            }

            if ((flags & PublishStoreLoadFlags.IsLocalValid) != 0)
            {
                where += CheckAddSqlAnd(where) + (refItem.IsLocal ? "[Local]=$(true)" : "([Local]=$(false) OR [Local] IS NULL)");
            }

            if ((flags & PublishStoreLoadFlags.ObjectNameValid) != 0)
            {
                // ObjectNameLike only has an effect together with ObjectNameValid; it swaps
                // equality for LIKE so the object name acts as a pattern.
                if ((flags & PublishStoreLoadFlags.ObjectNameLike) != 0)
                    where += CheckAddSqlAnd(where) + string.Format("[Object] LIKE '{0}'", DBHelper.EscapeSql(refItem.ObjectName));
                else
                    where += CheckAddSqlAnd(where) + string.Format("[Object]='{0}'", DBHelper.EscapeSql(refItem.ObjectName));
            }

            if ((flags & PublishStoreLoadFlags.PathNameValid) != 0)
            {
                where += CheckAddSqlAnd(where) + string.Format("[Path]='{0}'", DBHelper.EscapeSql(refItem.PathName));
            }

            return where;
        }

        private static object CheckAddSqlAnd(string sqlWhere)
        {
            // Gives an empty string for the first condition and " AND " for each later one.
            if (string.IsNullOrEmpty(sqlWhere)) return string.Empty;
            return " AND ";
        }
    }
}
