using System;
using System.Data;
using System.Data.Common;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.LegacyRuntimeBase.Images;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Databases
{
    /// <summary>
    /// Implements the functionality of the style for a web database item.
    /// </summary>
    public class WebDatabaseStyle : WebStyleBase
    {
        string _sortBy;
        DatabaseSortType _sortType;

        /// <summary>
        /// Creates a new instance of WebDatabaseStyle.
        /// </summary>
        /// <param name="webProject">The project object where to create this item.</param>
        public WebDatabaseStyle(WebProject webProject)
            : base(webProject)
        {
        }

        /// <summary>
        /// Gets or sets the sort by name.
        /// </summary>
        /// <value>The sort by name.</value>
        public string SortBy
        {
            get { return _sortBy; }
            set { _sortBy = value; }
        }

        /// <summary>
        /// Gets or sets the sort type of the database.
        /// </summary>
        /// <value>The sort type.</value>
        public DatabaseSortType SortType
        {
            get { return _sortType; }
            set { _sortType = value; }
        }

        #region '*** WebObjectBase ***'

        /// <summary>
        /// Stores the web object to the data storage of the application.
        /// </summary>
        /// <param name="storeInformation">See NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base.WebObjectBase.Store(StoreInformation) for more information.</param>
        public override void Store(StoreInformation storeInformation)
        {
            if (WebProject.IsReadOnly)
                return;

            Store(Name, storeInformation);
        }

        /// <summary>
        /// Stores the values of this web database style object to the newly created data row.
        /// </summary>
        /// <param name="row">The new DataRow where the data is to be stored.</param>
        /// <param name="storeInformation">See NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base.WebObjectBase.Store(StoreInformation) for more information.</param>
        protected override void Store(DataRow row, StoreInformation storeInformation)
        {
            base.Store(row, storeInformation);

            // Every store writes a new UniqueStoreID, so the value changes each time the style is
            // saved.
            row["UniqueStoreID"] = DBHelper.WriteField(Guid.NewGuid());
            row["SortBy"] = DBHelper.WriteField(_sortBy);
            // The sort type is written as the enum and read back in Load as an int and cast, so
            // the enum's numeric values must stay stable.
            row["SortType"] = DBHelper.WriteField(_sortType);
        }

        /// <summary>
        /// Stores the web object to the data storage of the application.
        /// </summary>
        /// <param name="newName">The new name of the style.</param>
        /// <param name="storeInformation">See NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base.WebObjectBase.Store(StoreInformation) for more information.</param>
        public void Store(string newName, StoreInformation storeInformation)
        {
            if (WebProject.IsReadOnly)
                return;

            // Dependencies are checked before and after the write; a null storeInformation turns
            // on both checks.
            if ((storeInformation == null) || (storeInformation.MustCheckDependencies))
            {
                WebProject.DependencyManager.CheckDependencies(this, storeInformation);
            }

            using (IAdoNetUpdater updater = WebProject.DataQuerier.CreateUpdater())
            {
                // The row is looked up by the old name before Name is set to newName, so a rename
                // updates the existing row instead of adding a second one.
                updater.Open(new DataCacheInformation("DatabaseStyle"), String.Format(
                             @"SELECT * 
						FROM [DatabaseStyle] 
						WHERE [Name]='{0}'", (Name ?? string.Empty).Replace("'", "''")));

                Name = newName;
                // If no row with the old name exists, a new one is added, so storing a style that
                // was never stored creates it.
                DataRow row = updater.CheckGetOrAddNewRow();

                Store(row, storeInformation);

                updater.Update(Ralvenor.VoyagerLibrary.Data.Common.IdentityControl.UpdateIdentity);
            }

            // Runs after the row update, once the new name is in the data store.
            CheckEnsureNamesAdjusted();

            if ((storeInformation == null) || (storeInformation.MustCheckDependencies))
            {
                WebProject.DependencyManager.CheckDependencies(this, storeInformation);
            }
        }

        /// <summary>
        /// Loads the values of the web object from a DataRow.
        /// </summary>
        /// <param name="row">The DataRow containing the values of the web object to be loaded.</param>
        public override void Load(DataRow row)
        {
            base.Load(row);

            DBHelper.ReadField(out _sortBy, row["SortBy"]);
            int tempSortType;
            DBHelper.ReadField(out tempSortType, row["SortType"]);
            // A stored number with no matching DatabaseSortType member is kept as it is and sorts
            // as ascending.
            _sortType = (DatabaseSortType) tempSortType;
        }

        /// <summary>
        /// Deletes the item from the database.
        /// </summary>
        /// <param name="storeInformation">See NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base.WebObjectBase.Store(StoreInformation) for more information.</param>
        public override void Delete(StoreInformation storeInformation)
        {
            if (WebProject.IsReadOnly)
                return;

            base.Delete(storeInformation);

            string query =
                @"DELETE FROM [DatabaseStyle] 
					WHERE [Name]=@Name"
                    ;
            var pc =
                WebProject.DataQuerier.CreateParameterCollection(
                    WebProject.DataQuerier.CreateParameter("@Name", Name));
            WebProject.DataQuerier.ExecuteNonQuery(query, pc, new DataCacheInformation("DatabaseStyle"));
        }

        /// <summary>
        /// Clones (copies) this object to the other project.
        /// </summary>
        /// <param name="storeInformation">Additional store information. If null then nothing is used.</param>
        /// <param name="destinationProject">The destination project where the object is cloned.</param>
        public override object Clone(StoreInformation storeInformation, WebProject destinationProject)
        {
            WebDatabaseStyle clone = new WebDatabaseStyle(destinationProject);
            // Values are copied while the clone still belongs to the destination project, then the
            // project is changed again before return.
            clone.CopyFrom(this, storeInformation);
            clone.ChangeWebProject(destinationProject);
            return clone;
        }

        #endregion

        /// <summary>
        /// Gets the default large image object for this WebDatabaseStyle class.
        /// </summary>
        /// <returns>The large image object.</returns>
        protected override MemoryStreamImageHolder GetDefaultLargeImage()
        {
            return new MemoryStreamImageHolder(ResourcesHolder.Img_LargeStyleArticle);
        }

        /// <summary>
        /// Clones (copies) this object to the other.
        /// </summary>
        /// <param name="source">Source from copy settings.</param>
        /// <param name="storeInformation">Additional store information. If null then nothing is used.</param>
        public override void CopyFrom(WebObjectBase source, StoreInformation storeInformation)
        {
            base.CopyFrom(source, storeInformation);

            // Copying from itself keeps only what the base copy did.
            if (source == this)
                return;

            WebDatabaseStyle sourceDefinition = source as WebDatabaseStyle;
            if (sourceDefinition != null)
            {
                _sortBy = sourceDefinition._sortBy;
                _sortType = sourceDefinition._sortType;
            }
        }
    }
}
