/*
 * Holds the sort settings of a database element, the SortBy column name and the SortType, on top
 * of the common style data, and persists them to the DatabaseStyle table. Store without a name
 * delegates to Store(newName). That method fetches the row by the current name, applies the new
 * name, writes the base fields plus the sort settings through the protected Store(DataRow), then
 * adjusts names. Load reads the settings back and Delete removes the row by name. Clone and
 * CopyFrom carry the sort settings into another style or project, and writes and deletes are
 * skipped in a read-only project.
 */
using System;
using System.Data;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBase.Images;
using NorvoFen.RuntimeBase.Model;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles;
using MemoryStreamImageHolder = NorvoFen.RuntimeBusinessLogic.Webbing.Styles.MemoryStreamImageHolder;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Databases
{
    public class WebDatabaseStyle : WebStyleBase
    {
        /// <summary>
        /// Name of the field that items are sorted by; a blank value means the first field (see
        /// WebDatabaseItem.CompareTo).
        /// </summary>
        private string _sortBy;
        private DatabaseSortType _sortType;

        public WebDatabaseStyle(WebProject webProject) : base(webProject) {}

        public string SortBy
        {
            get { return _sortBy; }
            set { _sortBy = value; }
        }

        public DatabaseSortType SortType
        {
            get { return _sortType; }
            set { _sortType = value; }
        }

        #region Database

        public override void Store(StoreInformation storeInformation)
        {
            if (WebProject.IsReadOnly)
            {
                return;
            }

            // Stores under the current name, so no rename takes place.
            this.Store(this.Name, storeInformation);
        }

        protected override void Store(DataRow row, StoreInformation storeInformation)
        {
            base.Store(row, storeInformation);
            // A new GUID is written on every store, so UniqueStoreID changes each time the row is
            // saved.
            row["UniqueStoreID"] = DBHelper.WriteField(Guid.NewGuid());
            row["SortBy"] = DBHelper.WriteField(_sortBy);
            // The enum is written here and read back as an integer in Load.
            row["SortType"] = DBHelper.WriteField(_sortType);
        }

        public void Store(string newName, StoreInformation storeInformation)
        {
            if (WebProject.IsReadOnly)
            {
                return;
            }

            // Dependencies are checked both before and after the write, unless storeInformation is
            // given with MustCheckDependencies set to false.
            if (storeInformation == null || storeInformation.MustCheckDependencies)
            {
                WebProject.DependencyManager.CheckDependencies(this, storeInformation);
            }

            using (IAdoNetUpdater dbu = WebProject.DataQuerier.CreateUpdater())
            {
                // The row is looked up by the old name, with single quotes doubled inside the SQL
                // literal, before Name is changed.
                dbu.Open(new DataCacheInformation("DatabaseStyle"),
                         "SELECT * \r\n" +
                         "\t\t\t\t\t\tFROM [DatabaseStyle] \r\n" +
                         "\t\t\t\t\t\tWHERE [Name]='" + (this.Name ?? string.Empty).Replace("'", "''") + "'");

                // Renaming after the query means the fetched row receives the new name; storing
                // style A as B, for example, writes B into the row found for A.
                this.Name = newName;

                DataRow row = dbu.CheckGetOrAddNewRow();
                this.Store(row, storeInformation);
                dbu.Update();
            }

            this.CheckEnsureNamesAdjusted();

            if (storeInformation == null || storeInformation.MustCheckDependencies)
            {
                WebProject.DependencyManager.CheckDependencies(this, storeInformation);
            }
        }

        public override void Load(DataRow row)
        {
            base.Load(row);

            DBHelper.ReadField(out _sortBy, row["SortBy"]);

            int helper;
            DBHelper.ReadField(out helper, row["SortType"]);
            // The stored integer is cast straight to the enum with no range check.
            _sortType = (DatabaseSortType) helper;
        }

        public override void Delete(StoreInformation storeInformation)
        {
            if (WebProject.IsReadOnly)
            {
                return;
            }

            // The base delete runs first, then the table row is deleted by name, which is passed
            // as the @Name parameter.
            base.Delete(storeInformation);
            var dataQuerier = WebProject.DataQuerier;

            string deleteQuery = "DELETE FROM [DatabaseStyle] \r\n" +
                                 "\t\t\t\t\tWHERE [Name]=@Name";
            var deleteParams = WebProject.DataQuerier.CreateParameterCollection(
                dataQuerier.CreateParameter("@Name", Name));
            dataQuerier.ExecuteNonQuery(deleteQuery,
                                        deleteParams,
                                        new DataCacheInformation("DatabaseStyle"));
        }

        #endregion

        #region ICloneableExtended Members

        public override object Clone(StoreInformation storeInformation, WebProject destinationProject)
        {
            var newStyle = new WebDatabaseStyle(destinationProject);
            newStyle.CopyFrom(this, storeInformation);
            // CopyFrom runs before ChangeWebProject moves the new style to destinationProject.
            newStyle.ChangeWebProject(destinationProject);

            return newStyle;
        }

        #endregion

        protected override MemoryStreamImageHolder GetDefaultLargeImage()
        {
            return new MemoryStreamImageHolder(ResourcesHolder.Img_LargeStyleArticle);
        }

        public override void CopyFrom(WebObjectBase source, StoreInformation storeInformation)
        {
            base.CopyFrom(source, storeInformation);

            // A self-copy or a source that is not a database style copies only the base data.
            if (this != source)
            {
                var style = source as WebDatabaseStyle;
                if (style != null)
                {
                    _sortType = style._sortType;
                    _sortBy = style._sortBy;
                }
            }
        }
    }
}
