/*
 * Wraps one image asset data row of a web project as a render file job source, deriving the image
 * asset, its readable name and both file paths lazily and caching each. AbsolutePath1 is the
 * source file. AbsolutePath2 is the output file computed by WebImageAssetDirector from the
 * template link and versioning version. Only the template link can change after construction, and
 * setting it drops the cached output path.
 */
using System.Data;
using NorvoFen.RuntimeBusinessLogic.Code.Rendering.FileOperations;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets.Directors;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets
{
	public class RawImageAsset : IRenderFileJobSource
	{
		#region Fields (7) 

		private readonly DataRow _row;
		private readonly WebProject _webProject;
		private WebSettingsTemplateLink _templateLink;

		private WebImageAsset _cacheFor_ImageAsset;
		private string _cacheFor_UserReadableName;
		private string _cacheFor_AbsolutePath1;
		private string _cacheFor_AbsolutePath2;

		private readonly VersioningVersion _versioningVersion;

		#endregion Fields 


		#region Constructors (2) 

		public RawImageAsset(WebProject webProject, DataRow row, VersioningVersion versioningVersion)
		{
			this._webProject = webProject;
			this._row = row;
			this._versioningVersion = versioningVersion;
		}

		public RawImageAsset CloneLight()
		{
			// The clone shares the row, project and version and copies every cached value, so it
			// needs no reloading. A later template link change on either instance affects only
			// that instance's output path.
			return new RawImageAsset(this._webProject, this._row, this._versioningVersion)
			{
				_cacheFor_AbsolutePath1 = this._cacheFor_AbsolutePath1,
				_cacheFor_AbsolutePath2 = this._cacheFor_AbsolutePath2,
				_cacheFor_ImageAsset = this._cacheFor_ImageAsset,
				_cacheFor_UserReadableName = this._cacheFor_UserReadableName,
				_templateLink = this._templateLink
			};
		}

		#endregion Constructors 

		#region Properties (8) 

		public DataRow Row
		{
			get { return _row; }
		}

		public WebImageAsset ImageAsset
		{
			get
			{
				if (this._cacheFor_ImageAsset == null)
				{
					// Loaded from the row on first use, then shared by the readable name and both
					// paths.
					WebImageAsset wia = new WebImageAsset(this._webProject);
					wia.Load(this._row);
					this._cacheFor_ImageAsset = wia;
				}
				return this._cacheFor_ImageAsset;
			}
		}

		public WebSettingsTemplateLink TemplateLink
		{
			get
			{
				return this._templateLink;
			}
			set
			{
				this._templateLink = value;
				this._cacheFor_AbsolutePath2 = null;
			}
		}

		public WebProject WebProject
		{
			get { return _webProject; }
		}

		public int OriginalID
		{
			get
			{
				// Reads the row's ID column with a direct int cast, which throws if the column
				// holds DBNull or another type.
				return (int)_row["ID"];
			}
		}

		public string UserReadableName
		{
			get
			{
				if (this._cacheFor_UserReadableName == null)
				{
					this._cacheFor_UserReadableName = this.ImageAsset.GetUserReadableName();
				}
				return this._cacheFor_UserReadableName;
			}
		}

		public string AbsolutePath1
		{
			get
			{
				if (this._cacheFor_AbsolutePath1 == null)
				{
					this._cacheFor_AbsolutePath1 = this.ImageAsset.SourceFilePath.FullName;
				}
				return this._cacheFor_AbsolutePath1;
			}
		}

		public string AbsolutePath2
		{
			get
			{
				if (this._cacheFor_AbsolutePath2 == null)
				{
					// Uses the template link that is set at the first read; assigning TemplateLink
					// afterwards forces a recompute.
					var director = new WebImageAssetDirector(this.ImageAsset);
					var file = director.GetImageAssetOutputFilePath(
						this._templateLink,
						this.VersioningVersion);
					this._cacheFor_AbsolutePath2 = file.FullName;
				}
				return this._cacheFor_AbsolutePath2;
			}
		}

		public bool ConvertToPdf
		{
			get
			{
				// Image assets are never marked for PDF conversion.
				return false;
			}
		}

		public VersioningVersion VersioningVersion
		{
			get
			{
				return _versioningVersion;
			}
		}

		#endregion Properties 
	}
}
