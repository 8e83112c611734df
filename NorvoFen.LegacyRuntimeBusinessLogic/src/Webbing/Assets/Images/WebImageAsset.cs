using System;
using System.Data;
using System.Windows.Forms;
using System.Xml;
using NorvoFen.LegacyRuntimeBase.Images;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Dependencies;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Logging;
using Ralvenor.VoyagerLibrary.Tools;
using System.Linq;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;
using ICloneableExtended = Ralvenor.EnterpriseLibrary.Common.ICloneableExtended;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Images
{
    /// <summary>
    ///   Holds information ot the asset, that is stored in the local db.
    /// </summary>
    public sealed class WebImageAsset :
        WebImageAssetBase, ICloneableExtended
    {
        private bool _isNotDeletable;
        private string _transformationsXml;
        private WebImageImportFormat _importFormat = new WebImageImportFormat();

        public WebImageAsset(WebProject webProject)
            : base(webProject)
        {
        }

        internal WebImageImportFormat ImportFormat
        {
            get
            {
                CheckReadRawValuesXml();
                return _importFormat;
            }
            set
            {
                CheckReadRawValuesXml();
                _importFormat = value;
            }
        }

        /// <summary>
        /// Each accessor first makes sure the raw XML values have been read, so a lazily loaded
        /// value is never overwritten by a stale one.
        /// </summary>
        public bool IsNotDeletable
        {
            get
            {
                CheckReadRawValuesXml();
                return _isNotDeletable;
            }
            set
            {
                CheckReadRawValuesXml();
                _isNotDeletable = value;
            }
        }

        public string TransformationsXml
        {
            get
            {
                CheckReadRawValuesXml();
                return _transformationsXml;
            }
            set
            {
                CheckReadRawValuesXml();
                _transformationsXml = value;
            }
        }

        /// <summary>
        /// Returns a string formatted like a file system path (with backslashes) 
        /// that leads to the folder where the asset is stored in the asset directory of the application.
        /// </summary>
        public override string VisualPath
        {
            get { return CategoryName; }
        }

        /// <summary>
        ///   Deletes an asset from the database
        /// </summary>
        public override void Delete(NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring.StoreInformation storeInformation)
        {
            if (!WebProject.IsReadOnly)
            {
            // A not-deletable image throws instead of returning silently, so callers can show the
            // reason.
            if (IsNotDeletable)
                {
                    throw new ApplicationException(Resources.Str_WebImageAsset_TheImageIsMarkedAsNotDeletable);
                }
            if ((storeInformation == null) || (storeInformation.MustCheckDependencies))
            {
                WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.BeforeDelete, storeInformation);
            }
            // The database entry is removed before the files; if the dependency check throws,
            // neither is touched.
            base.Delete(storeInformation);
            DeleteAllFiles();
            }
        }

        /// <summary>
        ///   Copies all settings and the physical image file to a new one. The new image
        ///   is not saved inside the database.
        /// </summary>
        /// <returns>Reference to the cloned image in the main memory.</returns>
        public WebImageAsset Clone(
            CloneOptions cloneOptions, NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring.StoreInformation storeInformation)
        {
            WebImageAsset cloneImage;

            // NoPhysicalFile copies only the database values and resets the unique identity, so
            // the clone is not mistaken for the source; otherwise the import controller copies the
            // file as well.
            if (cloneOptions == CloneOptions.NoPhysicalFile)
            {
                // copy only database values

                cloneImage = new WebImageAsset(WebProject);
                cloneImage.CopyFrom(this, storeInformation);
                cloneImage.ResetUnique();
                return cloneImage;
            }

            cloneImage = new WebImageAsset(WebProject);
            WebImageAssetImportController.Copy(cloneImage, this, -1, false);
            return cloneImage;
        }

        /// <summary>
        ///   Stores the record into the dataset. The record is created
        ///   in the dataset if it does not exist.
        /// </summary>
        /// <param name = "row">Record of the image asset, where all values are stored inside</param>
        protected override void Store(DataRow row, NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring.StoreInformation storeInformation)
        {
            if ((storeInformation == null) || (storeInformation.MustCheckDependencies))
            {
                // Dependencies are checked both before and after the base store, each under its
                // own mode, keyed by the image's object URI.
                WebProject.DependencyManager.CheckDependencies("oid://image/" + ObjectID, DependencyCheckMode.BeforeStore, storeInformation);
            }
            base.Store(row, storeInformation);
            if ((storeInformation == null) || (storeInformation.MustCheckDependencies))
            {
                WebProject.DependencyManager.CheckDependencies("oid://image/" + ObjectID, DependencyCheckMode.AfterStore, storeInformation);
            }
        }

        /// <summary>
        /// Loads additional properties.
        /// </summary>
        /// <param name="root">Xml node to read the values from.</param>
        public override void LoadValues(XmlNode root)
        {
            base.LoadValues(root);
            XmlNode n = root.SelectSingleNode("imageImportFormat");
            if (n != null)
            {
                _importFormat.LoadValues(n);
            }

            n = root.SelectSingleNode("extendedImageProperties");
            if (n != null)
            {
                if (n.Attributes != null)
                {
                    // Missing attributes default to deletable and to no transformations.
                    XmlHelper.ReadAttribute(out _isNotDeletable, n.Attributes["isNotDeletable"], (false));
                    XmlHelper.ReadAttribute(out _transformationsXml, n.Attributes["transformationsXml"], null);
                }
            }
        }

        public override void StoreValues(XmlElement root)
        {
            base.StoreValues(root);

            XmlDocument doc = root.OwnerDocument;
            if (doc == null)
            {
                // Child elements can only be created through an owner document, so a detached root
                // is rejected.
                throw new NullReferenceException();
            }

            XmlElement n = doc.CreateElement("imageImportFormat");
            root.AppendChild(n);
            _importFormat.StoreValues(n);

            n = doc.CreateElement("extendedImageProperties");
            root.AppendChild(n);
            n.SetAttribute("isNotDeletable", Convert.ToString(_isNotDeletable));
            n.SetAttribute("transformationsXml", _transformationsXml);
        }

        #region ICloneableExtended

        public override void CopyFrom(WebObjectBase source, NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring.StoreInformation storeInformation)
        {
            base.CopyFrom(source, storeInformation);
            if (!ReferenceEquals(source, this))
            {
                WebImageAsset wa = source as WebImageAsset;
                if (wa != null)
                {
                    // The import format is copied into a new instance, not shared with the source.
                    XmlElement e = new XmlDocument().CreateElement("imageImportFormat");
                    wa._importFormat.StoreValues(e);
                    _importFormat = new WebImageImportFormat();
                    _importFormat.LoadValues(e);
                    _isNotDeletable = wa._isNotDeletable;
                    _transformationsXml = wa._transformationsXml;
                }
            }
        }

        /// <summary>
        /// Sets the dynamic description.
        /// </summary>
        /// <param name="language2">The language2.</param>
        /// <param name="text">The text.</param>
        public void SetDynamicDescription(string language2, string text)
        {
            // An empty language falls back to "de", and German text is also written into the plain
            // Description, which is what GetDynamicDescription returns when no language entry
            // exists.
            if (string.IsNullOrEmpty(language2))
            {
                language2 = "de";
            }

            DynamicSettings["Description-" + language2] = text;
            if (string.IsNullOrEmpty(language2) || string.Equals(language2, "de", StringComparison.InvariantCultureIgnoreCase))
            {
                Description = text;
            }
        }

        /// <summary>
        /// Gets the dynamic description.
        /// </summary>
        /// <param name="pf">The pf.</param>
        /// <returns></returns>
        public override string GetDynamicDescription(WebProjectFolder pf)
        {
            return (GetDynamicDescription(pf.Language2));
        }

        /// <summary>
        /// Gets the dynamic description.
        /// </summary>
        /// <param name="language2">The language2.</param>
        /// <returns></returns>
        public string GetDynamicDescription(string language2)
        {
            if (string.IsNullOrEmpty(language2))
            {
                language2 = "de";
            }

            string res = DynamicSettings["Description-" + language2];
            // After the "de" default above, language2 is never empty, so this branch never runs;
            // German already falls to the entry read just before.
            if (string.IsNullOrEmpty(res) && string.IsNullOrEmpty(language2))
            {
                res = GetDynamicDescription("de");
            }

            if (!string.IsNullOrEmpty(res))
            {
                return res;
            }

            // Falls back to the plain Description when the language has no non-empty entry.
            return Description;
        }

        #endregion
    }
}
