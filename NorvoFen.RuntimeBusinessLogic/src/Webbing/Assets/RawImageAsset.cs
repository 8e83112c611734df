/*
 * Wraps one asset data row of a web project as a render file job source, and builds the full
 * WebImageAsset from that row only the first time it is needed. The user readable name, the source
 * file path and the output file path are each computed once and then kept in fields. Setting the
 * template link clears only the cached output path, and CloneLight carries all the caches over
 * into the copy.
 */
using System.Data;
using ZetaLongPaths;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations;
using NorvoFen.RuntimeBusinessLogic.TemplateWebbingConnection;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Controller;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets
	{
	/// <summary>
	/// Raw image asset. This is used when a flavor interface
	/// requested an image asset. It is an extra abstraction to be
	/// able to introduce thread awareness and being able to store
	/// extra information.
	/// </summary>
	public class RawImageAsset : IRenderFileJobSource
		{
		/// <summary>
		/// The row that both OriginalID and the lazily built image asset read from; a CloneLight
		/// copy uses the same row.
		/// </summary>
		private readonly DataRow _row;
		private readonly WebProject _webProject;

		private WebSettingsTemplateLink _templateLink;

		#region Cache
		/// <summary>
		/// The instance of the image asset. This is a cache.
		/// </summary>
		private WebImageAsset _cacheForImageAsset;

		private string _cacheForUserReadableName;
		private string _cacheForAbsolutePath1;
		private string _cacheForAbsolutePath2;
		#endregion

		private OutputInformation _outputInformation;

		public RawImageAsset(WebProject webProject, DataRow row, OutputInformation outputInformation)
			{
			_webProject = webProject;
			_row = row;
			_outputInformation = outputInformation.Clone();
			}

		/// <summary>
		/// Builds a second instance over the same project, row and output information, with every
		/// cache copied over. The copy therefore reuses the same WebImageAsset object and the
		/// already computed strings instead of loading them again from the row.
		/// </summary>
		public RawImageAsset CloneLight()
			{
			return new RawImageAsset(_webProject, _row, _outputInformation)
				{
				_cacheForAbsolutePath1 = _cacheForAbsolutePath1,
				_cacheForAbsolutePath2 = _cacheForAbsolutePath2,
				_cacheForImageAsset = _cacheForImageAsset,
				_cacheForUserReadableName = _cacheForUserReadableName,
				_templateLink = _templateLink
				};
			}

		private WebImageAsset ImageAsset
			{
			get
				{
				// The asset is loaded from the row on first access only; later reads return the
				// same instance.
				if (_cacheForImageAsset == null)
					{
					WebImageAsset myImageAsset = new WebImageAsset(_webProject);
					myImageAsset.Load(_row);
					_cacheForImageAsset = myImageAsset;
					}
				return _cacheForImageAsset;
				}
			}

		/// <summary>
		/// Write-only, because the link is used only inside AbsolutePath2 to compute the output
		/// file.
		/// </summary>
		public WebSettingsTemplateLink TemplateLink
			{
			set
				{
				_templateLink = value;

				// Also reset cached absolute path 2. It might depend
				// on the template link.
				_cacheForAbsolutePath2 = null;
				}
			}

		#region IRenderFileJobSource Members

		public WebProject WebProject
			{
			get { return _webProject; }
			}

		public int OriginalID
			{
			// A direct cast, so an ID column that is DBNull or not a boxed int throws
			// InvalidCastException.
			get { return (int) _row["ID"]; }
			}

		public string UserReadableName
			{
			get
				{
				if (_cacheForUserReadableName == null)
					{
					_cacheForUserReadableName = ImageAsset.GetUserReadableName();
					}
				return _cacheForUserReadableName;
				}
			}

		public string AbsolutePath1
			{
			get
				{
				if (_cacheForAbsolutePath1 == null)
					{
					// The source file of the image asset, as a full path.
					_cacheForAbsolutePath1 = ImageAsset.SourceFilePath.FullName;
					}
				return _cacheForAbsolutePath1;
				}
			}

		public string AbsolutePath2
			{
			get
				{
				// Computed by the image asset controller from the current template link and output
				// information, and kept until TemplateLink is set again.
				if (_cacheForAbsolutePath2 == null)
					{
					NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Controller.WebImageAssetController myController =
						new NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Controller.WebImageAssetController(ImageAsset);
					ZlpFileInfo file = myController.GetImageAssetOutputFilePath(_templateLink,
						OutputInformation);
					_cacheForAbsolutePath2 = file.FullName;
					}
				return _cacheForAbsolutePath2;
				}
			}

		public OutputInformation OutputInformation
			{
			get { return _outputInformation; }
			set { _outputInformation = value; }
			}
		#endregion
		}
	}
