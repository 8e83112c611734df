/*
 * Static helpers that find a layout configuration item by unique ID. They also read an image width
 * and height from two items of a web project's current layout and variant.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.Layouts.Configuration;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Tools
{
	public static class LayoutReadWriteImageHelper
	{
		public const string HeaderImageWidthKey = "header-image-width";
		public const string HeaderImageHeightKey = "header-image-height";

		/// <summary>
		/// Searches items of every visibility. A missing ID or a null layout returns null, unless
		/// throwIfNotExists is set, in which case it throws.
		/// </summary>
		public static LayoutConfigurationItem DetectItem(Layout layout, string uniqueID, bool throwIfNotExists)
		{
			var r = new List<LayoutConfigurationItem>(
					layout?.Configuration.GetAllItems(LayoutElementVisibility.All) ?? Array.Empty<LayoutConfigurationItem>())
				.Find(x => x.UniqueID == uniqueID);
			if (r == null & throwIfNotExists)
			{
				throw new ZpRuntimeBusinessLogicException(string.Format(Resources.NoLayoutItemFound, uniqueID));
			}

			return r;
		}

		public static Size LookupImageDimensions(
			WebProject webProject,
			string widthLookupUniqueID,
			string heightLookupUniqueID)
		{
			var layout = webProject.GetLayout(false);
			var variant = webProject.GetVariant();
			var lw = new LayoutItemReadWriterHelperController(layout, variant);

			// Each lookup follows the helper controller's fallback order, from variant to layout
			// values to default. The result is converted to an integer for the Size.
			return new Size(ConvertHelper.ToInt32(lw.GetItemFromLayout(widthLookupUniqueID)), ConvertHelper.ToInt32(lw.GetItemFromLayout(heightLookupUniqueID)));
		}
	}
}
