/*
 * Wraps one database row of an image asset as a render-job source and exposes its ID, a display
 * name and two file paths. The row becomes a WebImageAsset only on first use, and that object is
 * reused afterwards. The name and both paths are also computed once and cached. The second path
 * also depends on the template link and the store information, so the link setter clears only that
 * cache.
 */
using System.Data;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.FileOperations;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.TemplateWebbingConnection;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using ZetaLongPaths;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Images
{
	public class RawImageAsset : IRenderFileJobSource
	{
		private readonly DataRow _row;
		private string _cacheForAbsolutePath1;
		private string _cacheForAbsolutePath2;
		private WebImageAsset _cacheForImageAsset;
		private string _cacheForUserReadableName;
		private WebSettingsTemplateLink _templateLink;

		public RawImageAsset(WebProject webProject, DataRow row, StoreInformation storeInformation)
		{
			WebProject = webProject;
			_row = row;
			// Keeps its own clone of the store information, which AbsolutePath2 uses to work out
			// the output path.
			StoreInformation = storeInformation.Clone();
		}

		internal WebImageAsset ImageAsset
		{
			get
			{
				if (_cacheForImageAsset == null)
				{
					var imageAsset = new WebImageAsset(WebProject);
					imageAsset.Load(_row);

					_cacheForImageAsset = imageAsset;
				}

				return _cacheForImageAsset;
			}
		}

		public WebSettingsTemplateLink TemplateLink
		{
			set
			{
				_templateLink = value;
				// Drops the cached output path so the next read of AbsolutePath2 recomputes it
				// with the new link; AbsolutePath1 does not use the link and keeps its cache.
				_cacheForAbsolutePath2 = null;
			}
		}

		public WebProject WebProject { get; private set; }

		public int OriginalID
		{
			// The boxed column value is unboxed directly, so the ID column must hold an int.
			get { return (int)_row["ID"]; }
		}

		public string UserReadableName
		{
			get { return _cacheForUserReadableName ?? (_cacheForUserReadableName = ImageAsset.GetUserReadableName()); }
		}

		public string AbsolutePath1
		{
			get { return _cacheForAbsolutePath1 ?? (_cacheForAbsolutePath1 = ImageAsset.GetFilePath(ImageFileVersion.WorkingCopy)); }
		}

		public string AbsolutePath2
		{
			get
			{
				if(_cacheForAbsolutePath2==null)
				{
					ZlpFileInfo absolutePath2 = WebImageAssetFileNameController.GetImageAssetOutputFilePath(ImageAsset, _templateLink, ImageFileVersion.WorkingCopy, StoreInformation);
                    _cacheForAbsolutePath2 = absolutePath2.FullName;
				}

				return _cacheForAbsolutePath2;
			}
		}

		public StoreInformation StoreInformation
		{
			get;
			private set;
		}
	}
}
