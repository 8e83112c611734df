/*
 * Imports a logo image into a layout while a web project is being created. The constructor finds
 * the layout configuration item with the given unique ID, "logo" by default, and reads from its
 * attributes the unique IDs of the items that hold the logo's width and height; it throws if any
 * of these is missing. Import scales the source image proportionally to fit that width and height,
 * writes the result to a temp file, and copies it into the layout's stock images folder. It then
 * sets the logo's user item value to the stock image's relative path and stores the definitions.
 * Finally it takes an automatic snapshot and points the project's variant file at it. The temp
 * file is deleted whether or not these steps succeed.
 */
#region

using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Ralvenor.EnterpriseLibrary.Common;
using Ralvenor.EnterpriseLibrary.Common.IO;
using Ralvenor.EnterpriseLibrary.Tools;
using ZetaLongPaths;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Imaging;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts.Configuration;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts.UserItems;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts.Snapshots;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts.Stocks;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Create
{
    internal class LogoImportDuringWebProjectCreationController
    {
        private readonly IRuntimeBusinessLogicHost _host;

        private readonly WebProject _webProject;

        private readonly Layout _layout;

        private readonly LayoutSnapshot _variant;

        private readonly string _logoUniqueID;

        private readonly string _widthUniqueID;

        private readonly string _heightUniqueID;

        private readonly LayoutConfigurationItem _logoItem;

        public LogoImportDuringWebProjectCreationController(IRuntimeBusinessLogicHost host, WebProject webProject, Layout layout, LayoutSnapshot variant, string logoUniqueID = "logo")
        {
            _host = host;
            _webProject = webProject;
            _layout = layout;
            _variant = variant;
            _logoUniqueID = logoUniqueID;

            // Searches every configuration item regardless of visibility, and Find keeps the first
            // item whose UniqueID matches exactly.
            _logoItem = new List<LayoutConfigurationItem>(_layout.Configuration.GetAllItems(LayoutElementVisibility.All, false)).Find(x => x.UniqueID == _logoUniqueID);
            if (_logoItem == null)
            {
                throw new Exception(string.Format(Resources.WebProjectCreationController_CreateProject_NoLogoItemFound, logoUniqueID));
            }

            // These two IDs refer to other configuration items; logoWith and logoHeight read the
            // maximum size from those items.
            _widthUniqueID = _logoItem.GetAttributeByName("widthUniqueID");
            _heightUniqueID = _logoItem.GetAttributeByName("heightUniqueID");

            if (string.IsNullOrEmpty(_widthUniqueID) || string.IsNullOrEmpty(_heightUniqueID))
            {
                throw new Exception(Resources.LogoImportController_LogoImportController_SpecifyAttributes);
            }
        }

        public void Import(string logoSourceImageFilePath)
        {
            // The destination file name comes from the source's own file name, made valid for the
            // file system, so the stock image keeps the source's name.
            string imageFileName =
                ProducerStringHelper.MakeValidFileName(
                    ZlpPathHelper.GetFileNameFromFilePath(logoSourceImageFilePath));

            string fullImageFilePath = PathHelper.Combine(_layout.StockImagesFolderPath.FullName, imageFileName);

            // Conversion happens before the try block, so if loading or scaling throws, there is
            // no temp file to delete.
            string logoToConvert = this.checkConvertResizeImage(logoSourceImageFilePath);
            try
            {
                SafeFileOperations.SafeCopyFile(logoToConvert, fullImageFilePath, true);

                // The stored value is the path relative to the layout, not the absolute
                // destination path.
                _layout.UserItemDefinitions[_logoItem].Value = new LayoutStockImage(new ZlpFileInfo(fullImageFilePath)).RelativeFilePath;
                _layout.UserItemDefinitions[_logoItem].ManuallyModified = true;
                _layout.UserItemDefinitions.Store();

                // Taken after the definitions are stored, so the snapshot includes the new logo.
                // The project's variant is then switched to that snapshot file.
                ZlpFileInfo autoSnapshotFile = LayoutSnapshotManager.TakeAutomaticSnapshot(_host, _webProject, _layout);
                _webProject.SettingsLayout.VariantFileName = autoSnapshotFile.Name;
                _webProject.SettingsLayout.Store();
            }
            finally
            {
                SafeFileOperations.SafeDeleteFile(logoToConvert);
            }
        }

        /// <summary>
        /// Loads the source image, reduces it proportionally against the configured width and
        /// height, and saves it under the temp folder. The file name is the source's name with its
        /// extension replaced by whatever GetBestWebTypeForFileType returns for the source's
        /// extension. The caller owns the returned path and must delete it.
        /// </summary>
        private string checkConvertResizeImage(string sourceImageFilePath)
        {
            using (Image sourceImage = ImageHelper.LoadImage(sourceImageFilePath))
            {
                using (Image resultImage = ImageScaler.ReduceSizeProportionally(sourceImage, this.logoWith, this.logoHeight))
                {
                    string destinationImagePath =
                        ZlpPathHelper.Combine(
                            Path.GetTempPath(),
                            ZlpPathHelper.GetFileNameFromFilePath(
                                ZlpPathHelper.ChangeExtension(sourceImageFilePath,
                                                              ProducerImageHelper
                                                                  .GetBestWebTypeForFileType(
                                                                      ZlpPathHelper.GetExtension(sourceImageFilePath)))));

                    // Removes any earlier temp file with the same name before saving.
                    SafeFileOperations.SafeDeleteFile(destinationImagePath);
                    ImageHelper.SaveImage(resultImage, destinationImagePath);

                    return destinationImagePath;
                }
            }
        }

        /// <summary>
        /// Uses the value stored in the user item definition when it converts to a positive
        /// integer. Otherwise, for example when it is missing, empty or "0", it falls back to the
        /// configuration item's default. A stored "120" yields 120. It throws when the width item
        /// itself cannot be found.
        /// </summary>
        private int logoWith
        {
            get
            {
                LayoutConfigurationItem item = _layout.Configuration.GetItemByUniqueID(_widthUniqueID);
                if (item == null)
                {
                    throw new Exception(string.Format(Resources.WebProjectCreationController_CreateProject_NoLogoItemFound,
                                                      _widthUniqueID));
                }

                LayoutUserItemDefinition definition = _layout.UserItemDefinitions[item];
                if (definition == null || ConvertHelper.ToInt32(definition.Value) <= 0)
                {
                    object defaultValue = _layout.Configuration.GetItemByUniqueID(_widthUniqueID).DefaultValue;
                    return ConvertHelper.ToInt32(defaultValue);
                }
                return ConvertHelper.ToInt32(definition.Value);
            }
        }

        /// <summary>
        /// Same rules as logoWith, applied to the height item: a positive stored value wins,
        /// anything else falls back to the configured default, and a missing item throws.
        /// </summary>
        private int logoHeight
        {
            get
            {
                LayoutConfigurationItem item = _layout.Configuration.GetItemByUniqueID(_heightUniqueID);
                if (item == null)
                {
                    throw new Exception(string.Format(Resources.WebProjectCreationController_CreateProject_NoLogoItemFound,
                                                      _heightUniqueID));
                }

                LayoutUserItemDefinition definition = _layout.UserItemDefinitions[item];
                if (definition == null || ConvertHelper.ToInt32(definition.Value) <= 0)
                {
                    object defaultValue = _layout.Configuration.GetItemByUniqueID(_heightUniqueID).DefaultValue;
                    return ConvertHelper.ToInt32(defaultValue);
                }
                return ConvertHelper.ToInt32(definition.Value);
            }
        }
    }
}
