using System.Data;
using Newtonsoft.Json;
using NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.Data;
using Ralvenor.VoyagerLibrary.Data;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Files
{
    /// <summary>
    /// A file asset in raw form.
    /// Other than a full file asset, this asset here is not backed by actual DB Rows, which enables lighter-weight createions.
    /// Used especially in state list used for rendering files.
    /// </summary>
    public class RawFileAsset : IRenderFileJobSource
    {
        private WebProject project;
        private DataRow row;
        private string _cacheForAbsolutePath1;
        private string _cacheForAbsolutePath2;
        private WebFileAsset _cacheForFileAsset;
        private string _cacheForUserReadableName;
        private StoreInformation _storeInformation;

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        public RawFileAsset(WebProject project, DataRow row, StoreInformation storeInformation)
        {
            this.project = project;
            this.row = row;
            // The store information is cloned so later changes to the caller's object do not
            // affect this asset.
            this._storeInformation = storeInformation?.Clone();
        }

        /// <summary>
        /// The full asset is built from the row only on first access and then reused. Later changes
        /// to the row are not picked up.
        /// </summary>
        private WebFileAsset FileAsset
        {
            get
            {
                if (_cacheForFileAsset == null)
                {
                    WebFileAsset fa = new WebFileAsset(project);
                    fa.Load(row);
                    _cacheForFileAsset = fa;
                }

                return _cacheForFileAsset;
            }
        }

        /// <summary>
        /// Gets whether the enabled it to calculate an alternative virtual output folder (for export rendering).
        /// </summary>
        public bool HasAlternativeVirtualRelativeOutputFolder => !string.IsNullOrEmpty(this.AlternativeVirtualRelativeOutputFolder);

        /// <summary>
        /// Read straight from the row, so this works without loading the full asset. It uses the
        /// same "Value2" column WebFileAsset.Load reads.
        /// </summary>
        private string AlternativeVirtualRelativeOutputFolder => DBHelper.ReadFieldString(this.row["Value2"]);

        [JsonIgnore]
        public WebProject WebProject => this.project;

        /// <summary>
        /// Throws if the row's ID field is DBNull or not an int.
        /// </summary>
        public int OriginalID => (int)row["ID"];

        public string UserReadableName
        {
            get
            {
                return _cacheForUserReadableName ?? (this._cacheForUserReadableName = FileAsset.GetUserReadableName());
            }
        }

        public string AbsolutePath1
        {
            get
            {
                // A null result (no source path) is not cached, so it is recomputed on each
                // access.
                if (_cacheForAbsolutePath1 == null)
                {
                    _cacheForAbsolutePath1 = FileAsset.SourceFilePath?.FullName;
                }

                return _cacheForAbsolutePath1;
            }
        }

        public string AbsolutePath2
        {
            get
            {
                if (_cacheForAbsolutePath2 == null)
                {
                    WebFileAssetController fa = new WebFileAssetController(FileAsset);
                    // Uses the store information current at first access. Setting StoreInformation
                    // later does not update the cached path.
                    var info = fa.GetFileAssetOutputFilePath(this.StoreInformation);
                    _cacheForAbsolutePath2 = info.FullName;
                }

                return _cacheForAbsolutePath2;
            }
        }

        public StoreInformation StoreInformation
        {
            get { return _storeInformation; }
            set { _storeInformation = value; }
        }

        /// <summary>
        /// Erstellt einen leichten Klon dieses Objekts, der dieselbe Datenzeile und die bereits zwischengespeicherten Werte übernimmt.
        /// </summary>
        public RawFileAsset CloneLight()
        {
            // Shares the same DataRow and cached full asset with the original. The store
            // information is cloned again by the constructor.
            RawFileAsset clone = new RawFileAsset(project, this.row, this._storeInformation);

            clone._cacheForAbsolutePath1 = _cacheForAbsolutePath1;
            clone._cacheForAbsolutePath2 = _cacheForAbsolutePath2;
            clone._cacheForFileAsset = _cacheForFileAsset;
            clone._cacheForUserReadableName = _cacheForUserReadableName;

            return clone;
        }
    }
}
