using System;
using System.Collections.Generic;
using System.Drawing;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts.Configuration;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Template.Layouts.Tools
{
	public static class LayoutReadWriteImageHelper
	{
		/// <summary>
		/// Finds a <see cref="LayoutConfigurationItem"/> with a specified unique ID in the
		/// configuration of a layout.
		/// </summary>
		/// <param name="layout">
		/// The layout whose configuration is to be looked up.
		/// </param>
		/// <param name="logoUniqueID">
		/// The unique ID of the item to be found.
		/// </param>
		/// <param name="throwIfNotExists">
		/// If set to <c>true</c>, the function will throw an exception when the item cannot be found.
		/// </param>
		/// <returns>
		/// <para>
		/// When found the correctly looked up instance of a <see cref="LayoutConfigurationItem"/> matching the <see cref="LayoutConfigurationItem.UniqueID"/> property.
		/// </para>
		/// <para>
		/// When not found a <c>null</c> value is returned or an exception is thrown,
		/// depending on the <paramref name="throwIfNotExists"/> flag.
		/// </para>
		/// </returns>
		public static LayoutConfigurationItem DetectLogoItem(Layout layout, string logoUniqueID, bool throwIfNotExists)
		{
            // The ID match uses ordinal, case-sensitive string equality across items of every
            // visibility.
            LayoutConfigurationItem item = new List<LayoutConfigurationItem>(layout.Configuration.GetAllItems(LayoutElementVisibility.All, false)).
                Find(delegate(LayoutConfigurationItem x) { return x.UniqueID == logoUniqueID; });

			if (item == null)
			{
				if (throwIfNotExists)
				{
					throw new Exception(string.Format(Properties.Resources.LayoutDesignerHelper_NoLogoItemFound, logoUniqueID));
				}
			}
			return item;
		}

		/// <summary>
		/// Looks up the image file dimensions from a pair of width/height values.
		/// </summary>
		/// <returns>Either the items found or an empty size if not found.</returns>
		public static Size LookupImageDimensions(IRuntimeBusinessLogicHost host, WebProject webProject,
				string widthLookupUniqueID, string heightLookupUniqueID)
	    {
            Layout layout = host.LayoutManager.GetLayoutByFolderName(webProject.SettingsLayout.LayoutFolderName, null, false);
            LayoutItemReadWriterHelperController rw = new LayoutItemReadWriterHelperController(host, webProject, layout);
            Size size = new Size(
				ConvertHelper.ToInt32(rw.GetItemFromTemplateOrLayout(widthLookupUniqueID)),
				ConvertHelper.ToInt32(rw.GetItemFromTemplateOrLayout(heightLookupUniqueID)));
		    return size;
	    }
	
	}
}
