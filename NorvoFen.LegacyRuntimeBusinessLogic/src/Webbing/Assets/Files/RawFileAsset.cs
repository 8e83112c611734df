/*
 * Wraps one asset DataRow as a render file job source and builds, then caches, a WebFileAsset from
 * it, along with its readable name, its source path and its output path. Both paths come from that
 * WebFileAsset. The output path also needs the template link and the store information, so
 * TemplateLink must be set before AbsolutePath2 is read.
 */
using System.Data;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.FileOperations;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.TemplateWebbingConnection;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Files {
	public class RawFileAsset: IRenderFileJobSource {
		private readonly DataRow _row;
		private readonly WebProject _webProject;
		private string _cacheForAbsolutePath1;
		private string _cacheForAbsolutePath2;
		private WebFileAsset _cacheForFileAsset;
		private string _cacheForUserReadableName;

		private StoreInformation _storeInformation;
		private WebSettingsTemplateLink _templateLink;

		/// <summary>
		/// Keeps the result of storeInformation.Clone() rather than the caller's instance, so a
		/// null argument throws here.
		/// </summary>
		public RawFileAsset(WebProject webProject, DataRow row, StoreInformation storeInformation) {
			_webProject = webProject;
			_row = row;
			_storeInformation = storeInformation.Clone();
		}

		private WebFileAsset FileAsset {
			get {
				if (_cacheForFileAsset == null) {
					WebFileAsset fa = new WebFileAsset(_webProject);
					fa.Load(_row);
					_cacheForFileAsset = fa;
				}
				return _cacheForFileAsset;
			}
		}

		/// <summary>
		/// This property is write-only. Clearing the output path cache makes the next AbsolutePath2
		/// read recompute the path against the new link.
		/// </summary>
		public WebSettingsTemplateLink TemplateLink {
			set {
				_templateLink = value;
				_cacheForAbsolutePath2 = null;
			}
		}

		public WebProject WebProject {
			get { return _webProject; }
		}

		public int OriginalID {
			get { return (int)_row["ID"]; }
		}

		public string UserReadableName {
			get { return _cacheForUserReadableName ?? (_cacheForUserReadableName = FileAsset.GetUserReadableName()); }
		}

		/// <summary>
		/// When the asset has no source file this cache stays null, so the lookup runs again on
		/// every read.
		/// </summary>
		public string AbsolutePath1 {
			get {
				if (_cacheForAbsolutePath1 == null) {
					ZlpFileInfo path = FileAsset.SourceFilePath;
					_cacheForAbsolutePath1 = path == null ? null : path.FullName;
				}
				return _cacheForAbsolutePath1;
			}
		}

		/// <summary>
		/// Throws if no template link was set, because the controller calls methods on the link in
		/// every branch.
		/// </summary>
		public string AbsolutePath2 {
			get {
				if (_cacheForAbsolutePath2 == null) {
					WebFileAssetController wfac = new WebFileAssetController(FileAsset);
					ZlpFileInfo path = wfac.GetFileAssetOutputFilePath(_templateLink, StoreInformation);
					_cacheForAbsolutePath2 = path.FullName;
				}
				return _cacheForAbsolutePath2;
			}
		}

		public StoreInformation StoreInformation {
			get { return _storeInformation; }
			set { _storeInformation = value; }
		}

		/// <summary>
		/// The copy shares the row, the project and the cached WebFileAsset instance, and its
		/// constructor clones the store information again.
		/// </summary>
		public RawFileAsset CloneLight() {
			return new RawFileAsset(_webProject, _row, _storeInformation) {
				_cacheForAbsolutePath1 = _cacheForAbsolutePath1,
				_cacheForAbsolutePath2 = _cacheForAbsolutePath2,
				_cacheForFileAsset = _cacheForFileAsset,
				_cacheForUserReadableName = _cacheForUserReadableName,
				_templateLink = _templateLink
			};
		}
	}
}
