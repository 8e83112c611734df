using System;
using Zeta.EnterpriseLibrary.Common;
using Zeta.EnterpriseLibrary.Windows.Controls;
using Zeta.EnterpriseLibrary.Data;
using Zeta.EnterpriseLibrary.Data.Base;
using Zeta.EnterpriseLibrary.Data.Caching;
using Web = NorvoFen.RuntimeBusinessLogic.Code.Webbing;
using BCL = NorvoFen.RuntimeBusinessLogic.Code;
using Ass = NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets;
using ChangeLog = NorvoFen.RuntimeBusinessLogic.Code.Webbing.ChangeLog;
using Wf = NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Workflow;
using Versioning = NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning;
using Dependencies = NorvoFen.RuntimeBusinessLogic.Code.Webbing.Dependencies;
using UserManagement = NorvoFen.RuntimeBusinessLogic.Code.Webbing.UserManagement;
using Security = NorvoFen.RuntimeBusinessLogic.Code.Webbing.Security;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets
{
    /// <summary>
    /// A <see cref="WebTextAsset"/> represents a <i>text template</i>.
    /// </summary>
    [Serializable]
    [System.Runtime.InteropServices.ComVisibleAttribute(true)]
    public class WebTextAsset : WebAssetWithoutWorkflow, ICloneable
    {
        /// <summary>
        /// Text assets are created with unversioned version info.
        /// </summary>
        public WebTextAsset(Web.Projects.WebProject webProject) : base(AssetType.Text, webProject)
        {
            // Set the revision info:
            SetVersionInfo(
                new Versioning.WebVersionInformation(webProject, Versioning.AssociatedVersionType.UnversionedAsset));
        }

        /// <summary>
        /// Dependencies are checked before and after the save, with the actual store in between.
        /// </summary>
        public override void Store()
        {
            WebProject.DependencyManager.CheckDependencies(this, Dependencies.DependencyCheckMode.BeforeStore, VersioningVersion);

            base.Store();

            using (IAdoNetUpdater updater = WebProject.DataQuerier.CreateUpdater())
            {
                updater.Open(new DataCacheInformation("Asset"),
                             String.Format(@"SELECT * 
						FROM [Asset] 
						WHERE [ID]={0}", ID));

                System.Data.DataRow row = updater.CheckGetOrAddNewRow();
                Store(row);
                // The new or existing state has to be captured before Update assigns an ID,
                // because after that IsEmpty is always false and every save would be logged as
                // Modify.
                bool forceChangeLogEntryAdd = IsEmpty;
                updater.Update(ref _id, "Asset");

                // Create the truth table:
                WriteChangeLogEntry(forceChangeLogEntryAdd ? ChangeLog.WebChangeLogOperationType.Add : ChangeLog.WebChangeLogOperationType.Modify);
            }

            WebProject.DependencyManager.CheckDependencies(this, Dependencies.DependencyCheckMode.AfterStore, VersioningVersion);
        }

        /// <summary>
        /// The dependency check runs before the base delete, so that an exception from it leaves
        /// the asset in place.
        /// </summary>
        public override void Delete()
        {
            WebProject.DependencyManager.CheckDependencies(this, Dependencies.DependencyCheckMode.BeforeDelete, VersioningVersion);

            base.Delete();
        }

        #region -- Public Properties

        public string Content
        {
            get { return Value; }
            set { Value = value; }
        }

        /// <summary>
        /// Gets the content of this <see cref="WebTextAsset"/> as a single line excerpt - going over multiple lines, line breaks are ignored.
        /// </summary>
        public string ContentSingleLineExcerpt
        {
            get
            {
                if (String.IsNullOrEmpty(Value) || Value.Trim().Length <= 0)
                    return String.Empty;

                string excerpt = Value.Trim();

                // Replace all combined line breaks with single whitespaces...
                excerpt = excerpt.Replace("\r\n", " ");
                excerpt = excerpt.Replace("\r", " ");
                excerpt = excerpt.Replace("\n", " ");

                // Remove double white spaces...
                excerpt = excerpt.Replace("  ", " ");
                excerpt = excerpt.Replace("  ", " ");

                // Shorten...
                if (excerpt.Length > 200)
                    excerpt = excerpt.Substring(0, 200) + "...";

                return excerpt;
            }
        }

        /// <summary>
        /// Provides the visual presentation representation path of this asset instance.
        /// </summary>
        public override String VisualPath
        {
            get { return CategoryName; }
        }

        /// <summary>
        /// <para>Specifies if either automatic (i.e. web server) or manual (i.e. code based) workflow transitions are enabled for this item type.</para>
        /// </summary>
        /// <value><strong>true</strong> when either manual or automatic transitions are enabled or <strong>false</strong> otherwise.</value>
        public override bool IsWorkflowEnabled
        {
            get
            {
                return false; // no workflow for text templates in the producer
            }
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// Duplicates this instance.
        /// </summary>
        /// <returns>Returns the clone (copy) of this instance.</returns>
        public object Clone()
        {
            WebTextAsset clone = new WebTextAsset(WebProject);
            clone.CopyFrom(this);
            return clone;
        }

        #endregion
    }
}
