/*
 * Adapts one file-asset DataRow for render file jobs, building a WebFileAsset from the row on
 * first use and caching values derived from it. UserReadableName and both absolute paths are
 * computed once and kept; AbsolutePath2 also depends on TemplateLink, so setting the link clears
 * that cached path. CloneLight gives a new wrapper over the same row, project and version that
 * starts with the same cached values.
 */
using System.Data;
using System.IO;
using NorvoFen.RuntimeBusinessLogic.Code.Rendering.FileOperations;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets.Directors;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets {
	public class RawFileAsset : IRenderFileJobSource {
		readonly DataRow _row;
		readonly WebProject _webProject;
		WebSettingsTemplateLink _templateLink;
		/// <summary>
		/// Each cache field stays null until its property is first read; null means "not computed".
		/// </summary>
		WebFileAsset _cacheFor_FileAsset;
		string _cacheFor_UserReadableName;
		string _cacheFor_AbsolutePath1;
		string _cacheFor_AbsolutePath2;
		readonly VersioningVersion _versioningVersion;

		public RawFileAsset(WebProject webProject, DataRow row, VersioningVersion versioningVersion) {
			_webProject = webProject;
			_row = row;
			_versioningVersion = versioningVersion;
		}

		/// <summary>
		/// Copies references, so a clone and its source share the same WebFileAsset instance and
		/// row.
		/// </summary>
		public RawFileAsset CloneLight() {
			return new RawFileAsset(_webProject, _row, _versioningVersion) {
				_cacheFor_AbsolutePath1 = _cacheFor_AbsolutePath1, 
				_cacheFor_AbsolutePath2 = _cacheFor_AbsolutePath2, 
				_cacheFor_FileAsset = _cacheFor_FileAsset, 
				_cacheFor_UserReadableName = _cacheFor_UserReadableName,
				_templateLink = _templateLink
			};
		}

		#region IRenderFileJobSource Member

		public DataRow Row {
			get { return _row; }
		}

		public WebFileAsset FileAsset {
			get {
				if (_cacheFor_FileAsset == null) {
					var webFileAsset = new WebFileAsset(_webProject);
					webFileAsset.Load(_row);
					_cacheFor_FileAsset = webFileAsset;
				}
				return _cacheFor_FileAsset;
			}
		}

		public WebSettingsTemplateLink TemplateLink {
			get { return _templateLink; }
			set {
				_templateLink = value;
				// The output path is derived from the link, so it must be recomputed on the next
				// read.
				_cacheFor_AbsolutePath2 = null;
			}
		}

		public WebProject WebProject {
			get { return _webProject; }
		}

		public int OriginalID {
			get {
				// Unboxing cast: the ID column must hold an int, otherwise InvalidCastException is
				// thrown.
				return (int) _row["ID"];
			}
		}

		public string UserReadableName {
			get {
				if (_cacheFor_UserReadableName == null) {
					_cacheFor_UserReadableName = FileAsset.GetUserReadableName();
				}
				return _cacheFor_UserReadableName;
			}
		}

		public string AbsolutePath1 {
			get {
				if (_cacheFor_AbsolutePath1 == null) {
					FileInfo fileInfo = FileAsset.SourceFilePath;
					// When there is no source file the cache stays null, so every later read asks
					// FileAsset again.
					if (fileInfo == null)
						_cacheFor_AbsolutePath1 = null;
					else
						_cacheFor_AbsolutePath1 = fileInfo.FullName;
				}
				return _cacheFor_AbsolutePath1;
			}
		}

		public string AbsolutePath2 {
			get {
				if (_cacheFor_AbsolutePath2 == null) {
					var webFileAssetDirector = new WebFileAssetDirector(FileAsset);
					// The result depends on the file asset, the current template link and the
					// versioning version.
					FileInfo fileInfo = webFileAssetDirector.GetFileAssetOutputFilePath(_templateLink, this.VersioningVersion);
					_cacheFor_AbsolutePath2 = fileInfo.FullName;
				}
				return _cacheFor_AbsolutePath2;
			}
		}

		public bool ConvertToPdf {
			// Unboxing cast: a DBNull value in this column throws InvalidCastException.
			get { return (bool) _row["ConvertToPdf"]; }
		}

		public VersioningVersion VersioningVersion {
			get { return _versioningVersion; }
		}

		#endregion
	}
}
