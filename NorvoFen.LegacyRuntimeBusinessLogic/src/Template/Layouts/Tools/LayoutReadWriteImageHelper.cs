/*
 * Finds layout configuration items and reads image sizes from layout values. The logo lookup
 * searches all items of every visibility by unique ID. The size lookup reads two values through
 * LayoutItemReadWriterHelperController, so a template text overrides the layout value with the
 * same ID.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Configuration;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Import;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Tools
{
    public static class LayoutReadWriteImageHelper
    {
        #region public static LayoutConfigurationItem DetectLogoItem
        /// <summary>
        /// Returns the first item whose UniqueID matches exactly, case included. With no match it
        /// returns null, or throws a formatted error when throwIfNotExists is true.
        /// </summary>
        public static LayoutConfigurationItem DetectLogoItem(Layout layout,
            string logoUniqueID,
            bool throwIfNotExists)
        {
            List<LayoutConfigurationItem> items = new
                List<LayoutConfigurationItem>(layout.Configuration.GetAllItems(LayoutElementVisibility.All, false));
            //Dieser Predicate wird mit dem UniqueID auf Suche gestellt.
            Predicate<LayoutConfigurationItem> itemMatch = x => x.UniqueID == logoUniqueID;

            LayoutConfigurationItem logoItem = items.Find(itemMatch);
            if (logoItem == null)
            {
                if (throwIfNotExists)
                {
                    throw new Exception(string.Format(Resources.LayoutDesignerHelper_NoLogoItemFound, logoUniqueID));
                }
            }
            return logoItem;
        }
        #endregion

        #region public static Size LookupImageDimensions
        public static Size LookupImageDimensions(IRuntimeBusinessLogicHost host, WebProject webProject, string widthLookupUniqueID, string heightLookupUniqueID)
        {
            var pageModel = webProject.SettingsLayout.Layout;

            var helper = new LayoutItemReadWriterHelperController(host, webProject, pageModel);

            // Width and height are looked up independently and each result is converted with
            // ConvertHelper.ToInt32.
            return new Size(ConvertHelper.ToInt32(helper.GetItemFromTemplateOrLayout(widthLookupUniqueID)), ConvertHelper.ToInt32(helper.GetItemFromTemplateOrLayout(heightLookupUniqueID)));
        }
        #endregion
    }
}
