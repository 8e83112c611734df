/*
 * Copies a layout variant into a folder under the layout's "variants" directory below a
 * destination base, then writes the copy's settings. RecordAutomaticVariant picks a free folder
 * name with GetAutomaticVariantName and calls RecordVariant with the automatic flag set and
 * protection taken from the manufacturer-installation flag. RecordVariant copies the source
 * folder's files, then rewrites values.json from the source's values and the given settings.
 */
using System.Drawing;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.LicensingV12;
using NorvoFen.LicensingV125;
using NorvoFen.RuntimeBase.Files;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Variants;

public static class LayoutVariantController
{
    public static DirectoryInfo RecordAutomaticVariant(Layout layout, LayoutVariant variantToCopyFrom,
        DirectoryInfo destinationBaseFolderPath)
    {
        ArgumentNullException.ThrowIfNull(layout);
        ArgumentNullException.ThrowIfNull(variantToCopyFrom);

        return RecordVariant(layout, variantToCopyFrom, GetAutomaticVariantName(layout, variantToCopyFrom, destinationBaseFolderPath), variantToCopyFrom.GuiColor,
            LicenseManager.Instance.IsManufacturerInstallation, true, destinationBaseFolderPath);
    }

    public static string GetAutomaticVariantName(Layout layout, LayoutVariant variantToCopyFrom, DirectoryInfo destinationBaseFolderPath)
    {
        // Example: a source named "Blue" first tries "Blue Angepasst", then "Blue Angepasst 2"
        // through "Blue Angepasst 19".
        var newVariantName = (variantToCopyFrom?.FolderNameIntelligent + " Angepasst").MakeValidFolderName();

        // Neuen Ordner Variantnamen da reserviert???
        var destDir = destinationBaseFolderPath.CombineDirectory(layout?.FolderNameIntelligent, "variants", newVariantName);
        // A null directory does not match the pattern and is not taken as free.
        if (destDir is { Exists: false })
        {
            return newVariantName;
        }

        // Sonst fummeln wir einen aus Zahlen bis ein Freier gefunden ist.
        for (var i = 2; i < 20; i++)
        {
            newVariantName = ($"{variantToCopyFrom?.FolderNameIntelligent} Angepasst {i}").MakeValidFolderName();

            destDir = destinationBaseFolderPath.CombineDirectory(layout?.FolderNameIntelligent, "variants", newVariantName);
            if (destDir is { Exists: false })
            {
                return newVariantName;
            }
        }

        // Sonst nehmen wir irgendeinen.
        newVariantName = ($"{variantToCopyFrom?.FolderNameIntelligent} Angepasst {DateTime.Now.Ticks}").MakeValidFolderName();
        // Uses the current tick count without checking that this folder is free.
        return newVariantName;
    }

    public static DirectoryInfo RecordVariant(Layout layout, LayoutVariant variantToCopyFrom, string newVariantName,
        Color? guiColor, bool isProtected, bool isAutomatic, DirectoryInfo destinationBaseFolderPath)
    {
        ArgumentNullException.ThrowIfNull(layout);
        ArgumentNullException.ThrowIfNull(variantToCopyFrom);
        ArgumentNullException.ThrowIfNull(destinationBaseFolderPath);

        var destinationPath = destinationBaseFolderPath.CombineDirectory(layout.FolderNameIntelligent,
            "variants", newVariantName.RemoveIllegalPathCharacters('_'));

        // When source and destination are the same folder, nothing is deleted or copied; only
        // values.json is rewritten.
        if (!destinationPath.EqualsNoCase(variantToCopyFrom.BaseFolderPath))
        {
            destinationPath?.Create();
            // Empties a reused folder so files left from an earlier variant of the same name do
            // not mix with the copy.
            destinationPath.SafeDeleteDirectoryContents();

            if (variantToCopyFrom.BaseFolderPath != null && destinationPath != null)
            {
                LayoutCloneController.CopyFolderContent(variantToCopyFrom.BaseFolderPath, destinationPath);
            }
        }

        if (destinationPath != null)
        {
            var variant = new LayoutVariant(destinationPath);
            // ReplaceValues reads the copied values.json first, so the settings set below are not
            // overwritten by a later lazy read.
            variant.ReplaceValues(variantToCopyFrom.Values);
            variant.GuiColor = guiColor ?? variant.GuiColor;
            variant.IsAutomatic = isAutomatic;
            variant.IsProtected = isProtected;
            variant.Scope = FolderScope.Project;
            variant.CheckThrowCanNormalUserEdit(layout);

            variant.Store();
        }


        return destinationPath;
    }
}
