using System;
using System.Collections.Generic;
using System.Linq;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Images;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets
{
	public static class WebAssetCategoryExtensions
	{
		public static void DeleteRecursive(
			this WebAssetCategory category,
			StoreInformation storeInformation)
		{
			// Only branch categories own a source folder on disk; it is deleted with its contents
			// before the category record.
			if (category.Type == AssetType.File &&
				category.SourceFolderAbsolute.Exists)
			{
				category.SourceFolderAbsolute.Delete(true);
			}

			category.Delete(storeInformation);
		}

		/// <summary>
		/// Counts the number of images in this category
		/// </summary>
		/// <returns></returns>
		public static int CountImages(this WebAssetCategory category)
		{
			if (category != null)
			{
				return category.WebProject.AssetManager.CountAssetsInCategory(category);
			}
			else
			{
				return 0;
			}
		}

		/// <summary>
		/// Indicates whether this category has images
		/// </summary>
		/// <returns>True if this category has images, false if not</returns>
		public static bool HasImages(this WebAssetCategory category)
		{
			return category.CountImages() > 0;
		}

		/// <summary>
		/// Gets the images in the produceing project for this category if we have any.
		/// </summary>
		/// <returns>If not, returns an empty list.</returns>
		public static IEnumerable<WebImageAsset> GetImages(this WebAssetCategory category)
		{
			if (category != null)
			{
				return category.WebProject.AssetManager.GetImageAssetsByCategoryID(category.ID);
			}
			else
			{
				return new WebImageAssetCollection();
			}
		}

		#region Unique Naming

		/// <summary>
		/// Adds " (2)", " (3)" and so on until the name differs from all others, ignoring case;
		/// after loopCount tries the original name is returned even if taken.
		/// </summary>
		public static string MakeUniqueNameOrGiveUp(
			this string myName, string[] otherNames,
			int loopCount = 100)
		{
			string result = myName;
			int numberedIndex = 2;

			while (otherNames.Any(name =>
				string.Equals(result, name, StringComparison.InvariantCultureIgnoreCase)))
			{
				result = string.Format("{0} ({1})", myName, numberedIndex);
				numberedIndex++;

				if (numberedIndex > loopCount + 2) { return myName; }
			}

			return result;
		}

		#endregion
	}
}
