/*
 * Builds the sorted list of layout headers offered by the host's layout folders.
 * GetAllLayoutHeaders reads the MaxPageLayouts licence feature and passes it as the limit. Every
 * direct subfolder of each host layouts folder that passes isValidLayoutHeaderFolder has its
 * header loaded from its "meta" subfolder. The whole set then goes through
 * LayoutManager.MarkIfSelectable with that limit, and what comes back is sorted by Name. The
 * headers are read from disk again on every call; nothing is cached between calls.
 */
using System;
using System.IO;
using Ralvenor.EnterpriseLibrary.Common.IO;
using NorvoFen.RuntimeBusinessLogic.AppHost;

namespace NorvoFen.RuntimeBusinessLogic.Template.Layouts.HeaderInformation
{
	#region Class LayoutHeaderInformationManager

	public class LayoutHeaderInformationManager
	{
		#region Members

		private readonly IRuntimeBusinessLogicHost _host;

		#endregion

		#region Constructors & Destructor

		public LayoutHeaderInformationManager(IRuntimeBusinessLogicHost host)
		{
			_host = host;
		}

		#endregion

		#region Public Methods

		public LayoutHeaderInformationCollection GetAllLayoutHeaders()
		{
			return getAllLayoutHeaders(_host.LicenseManager.GetFeatureValue(Licensing.FeatureTypes.MaxPageLayouts));
		}

		#endregion

		#region Private Methods

		private LayoutHeaderInformationCollection getAllLayoutHeaders(int maxCount)
		{
			LayoutHeaderInformationCollection result = new LayoutHeaderInformationCollection();
			// Only immediate subfolders of each layouts folder are checked, so a layout nested one
			// level deeper is not found.
			foreach (DirectoryInfo di in _host.LayoutsFolders)
			{
				foreach (DirectoryInfo instanceDi in di.GetDirectories())
				{
					if (isValidLayoutHeaderFolder(instanceDi))
					{
						LayoutHeaderInformation layoutHeader = new LayoutHeaderInformation();
						// The header's own files sit in the "meta" subfolder, the same folder
						// whose configuration file made the folder valid.
						layoutHeader.LoadFromFolder(PathHelper.Combine(instanceDi.FullName, "meta"));
						result.Add(layoutHeader);
					}
				}
			}

			// find out if should be selectable
			ILayout[] layoutsArray = LayoutManager.MarkIfSelectable(result.ToArray(), maxCount);
			// The collection is emptied and refilled from the returned array, so it holds exactly
			// what MarkIfSelectable returns, in its order; the cast throws InvalidCastException
			// for any element that is not a LayoutHeaderInformation.
			result.Clear();
			foreach (ILayout layout in layoutsArray)
			{
				result.Add((LayoutHeaderInformation)layout);
			}

			// Sort
			result.Sort(delegate (LayoutHeaderInformation x, LayoutHeaderInformation y)
			{
				// Sorting comes after marking, so MarkIfSelectable sees the headers in folder-scan
				// order; a null Name on x throws here.
				return x.Name.CompareTo(y.Name);
			});

			return result;
		}

		/// <summary>
		/// A folder counts only if meta/ConfigurationFileName exists in it and it lacks the Hidden
		/// attribute, so a hidden folder is skipped even with a valid configuration file.
		/// </summary>
		private static bool isValidLayoutHeaderFolder(FileSystemInfo folderPath)
		{
			return File.Exists(PathHelper.Combine(folderPath.FullName, "meta", LayoutHeaderInformation.ConfigurationFileName)) &&
				(folderPath.Attributes & FileAttributes.Hidden) == 0;
		}

		#endregion
	}

	#endregion
}
