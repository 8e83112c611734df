using System.Data.Common;
using System.Text.RegularExpressions;
using Ralvenor.EnterpriseLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Data.Base;
using NorvoFen.RuntimeBase.Sys;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Controller
	{
	/// <summary>
	/// Web asset controller.
	/// </summary>
	public abstract class WebAssetWithPhysicalFileController
		{
		private readonly WebAssetWithPhysicalFile _asset;

		protected WebAssetWithPhysicalFileController(WebAssetWithPhysicalFile asset)
			{
			_asset = asset;
			}

		/// <summary>
		/// Looks up all exported asset file names and checks if the file
		/// name is unique. Is desiredFileName exists, it appends
		/// a "-01", "-02", etc. suffix and tries again.
		/// </summary>
		/// <param name="desiredFileName">The file name without output folder path.</param>
		/// <returns>The checked file name without output folder path.</returns>
		internal string LookupUniqueDestinationFileName(string desiredFileName)
			{
			// Invalid file-name characters become "-", so "a:b.png" turns into "a-b.png".
			desiredFileName = Regex.Replace(desiredFileName, ProducerStringHelper.InvalidFileNameCharactersGroup, "-", RegexOptions.IgnoreCase);
			SplittedPath desired = PathHelper.SplitPath(desiredFileName);
			string suffix = string.Empty;

			// Up to ten names are tried: "pic.png", then "pic-01.png" up to "pic-09.png".
			for (int i = 0; i < 10; i++)
				{
				string file = desired.NameWithoutExtension + suffix + desired.Extension;
				string path = PathHelper.CombineVirtual(
					_asset.CalculateRelativeVirtualOutputFolderPath(), file);

				IAdoNetQuerier myQuerier = _asset.WebProject.DataQuerier;
				string query = @"SELECT COUNT(*)
						FROM [Asset]
						WHERE [PrecalculatedRelativeOutputPath]=@Path
						AND [ID]<>@ID";

				IAdoNetParameterCollection paramz = _asset.WebProject.DataQuerier.CreateParameterCollection(
					_asset.WebProject.DataQuerier.CreateParameter("Path", path),
					_asset.WebProject.DataQuerier.CreateParameter("ID", _asset.ID));

				int count = System.Convert.ToInt32(myQuerier.ExecuteValue(query, paramz, new Ralvenor.VoyagerLibrary.Data.Caching.DataCacheInformation("Asset")));

				if (count <= 0)
					{
					return file;
					}

				// If we are here, the desired name exists already.
				suffix = "-" + (i + 1).ToString("00");
				}
			// After ten taken names a GUID suffix makes the name unique without another query.
			string generatedGuid = System.Guid.NewGuid().ToString("N");
			return desired.NameWithoutExtension + "-" + generatedGuid + desired.Extension;
			}
		}
	}
