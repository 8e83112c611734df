/*
 * Wraps one asset row of a web project and lazily derives from it the values it exposes as an
 * IRenderFileJobSource: a readable name, the source file path and the output file path. The row is
 * turned into a WebFileAsset only on first use and then kept. Each derived string is cached after
 * its first non-null lookup. The output path depends on the template link and the output
 * information, so setting the template link discards that cached path.
 */
using System.Data;
using ZetaLongPaths;
using NorvoFen.RuntimeBusinessLogic.Rendering;
using NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.TemplateWebbingConnection;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Controller;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets
{
	/// <summary>
	/// Ein nicht reservierter Asset ohne Spezialbehandlung.
	/// </summary>
	public class RawFileAsset : IRenderFileJobSource
	{
		private readonly DataRow _row;

		private readonly WebProject _webProject;
		private WebSettingsTemplateLink _templateLink;
		private WebFileAsset _cacheForFileAsset;

		private string _cacheForUserReadableName;
		private string _cacheForAbsolutePath1;
		private string _cacheForAbsolutePath2;

		private OutputInformation _outputInformation;

		public RawFileAsset(WebProject webProject, DataRow row, OutputInformation outputInformation)
		{
			_webProject = webProject;
			_row = row;
			// Cloning keeps later changes to the caller's instance from reaching this asset.
			_outputInformation = outputInformation.Clone();
		}
		public RawFileAsset CloneLight()
		{
			// The copy shares the row, project, loaded file asset and template link, and the
			// constructor gives it its own OutputInformation clone. The cached strings are carried
			// over, so nothing is recomputed.
			return new RawFileAsset(_webProject, _row, _outputInformation)
			{
				_cacheForAbsolutePath1 = _cacheForAbsolutePath1,
				_cacheForAbsolutePath2 = _cacheForAbsolutePath2,
				_cacheForFileAsset = _cacheForFileAsset,
				_cacheForUserReadableName = _cacheForUserReadableName,
				_templateLink = _templateLink
			};
		}
		private WebFileAsset FileAsset
		{
			get
			{
				if (_cacheForFileAsset == null)
				{
					WebFileAsset newFileAsset = new WebFileAsset(_webProject);
					newFileAsset.Load(_row);

					_cacheForFileAsset = newFileAsset;
				}
				return _cacheForFileAsset;
			}
		}
		public WebSettingsTemplateLink TemplateLink
		{
			set
			{
				_templateLink = value;
				_cacheForAbsolutePath2 = null;
			}
		}

		public WebProject WebProject { get { return _webProject; } }
		/// <summary>
		/// The ID column must hold a boxed int. Any other value, including DBNull, makes the
		/// unboxing cast throw.
		/// </summary>
		public int OriginalID { get { return (int)_row["ID"]; } }

		public string UserReadableName
		{
			get
			{
				if (_cacheForUserReadableName == null)
					_cacheForUserReadableName = FileAsset.GetUserReadableName();
				return _cacheForUserReadableName;
			}
		}
		public string AbsolutePath1
		{
			get
			{
				if (_cacheForAbsolutePath1 == null)
				{
					ZlpFileInfo fileInfo = FileAsset.SourceFilePath;
					// A null result is not remembered, so a missing source path is looked up again
					// on every call.
					_cacheForAbsolutePath1 = fileInfo == null ? null : fileInfo.FullName;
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
					WebFileAssetController controller = new WebFileAssetController(FileAsset);
					var t = controller.GetFileAssetOutputFilePath(_templateLink, OutputInformation);
					_cacheForAbsolutePath2 = t.FullName;
				}
				return _cacheForAbsolutePath2;
			}
		}
		
		public OutputInformation OutputInformation { get { return _outputInformation; } set { _outputInformation = value; } }
	}
}
