/*
 * Serializes a layout variant's logo into a "logo" XML element with its width, height and file
 * name, and either embeds the file as Base64 or copies it into an assets folder. The logo is
 * looked up by layout, variant and unique ID; when none is found or its file check fails, the
 * element is returned with no content.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Logo;
using NorvoFen.RuntimeBusinessLogic.Layouts.Variants;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.Helper;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.Writing;

public static class LayoutLogoWriter
{
    public static XmlNode WriteLayoutLogoToObject(Layout layout, LayoutVariant variant, LayoutLogoWriterInformation information)
    {
        var logoNode = ReadWriteHelper.CreateNode("logo");
        exportLayoutLogo(layout, variant, logoNode, information.AssetsFolderPath, information.LogoUniqueID);
        return logoNode;
    }

    private static void exportLayoutLogo(Layout layout, LayoutVariant variant, XmlNode logoNode, DirectoryInfo? assetsFolderPath, string logoUniqueID)
    {
        var logo = LayoutLogoController.GetLogo(layout, variant, logoUniqueID);
        // Returning here leaves the caller an empty logo element rather than null.
        if (logo is null || !logo.FilePath.SafeExists())
        {
            return;
        }

        var culture = CultureInfo.InvariantCulture;
        ReadWriteHelper.AddAttribute(logoNode, "width", logo.Width.ToString(culture));
        ReadWriteHelper.AddAttribute(logoNode, "height", logo.Height.ToString(culture));

        ReadWriteHelper.AddAttribute(logoNode, "fileName", logo.FilePath.Name);

        if (logo.FilePath is { Exists: true })
        {
            if (assetsFolderPath is null)
            {
                ReadWriteHelper.AddChildNode(logoNode, "data", Convert.ToBase64String(logo.FilePath.ReadAllBytes(), Base64FormattingOptions.InsertLineBreaks));
            }
            else
            {
                // The logo is copied straight into the assets folder, not into a subfolder,
                // replacing any file of the same name.
                var assetsLogoFiles = assetsFolderPath;
                assetsLogoFiles.CheckCreate();
                logo.FilePath.CopyTo(assetsLogoFiles.CombineFile(logo.FilePath.Name).FullName, true);
            }
        }
    }
}
