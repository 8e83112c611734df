/*
 * Copies a layout, and optionally one of its variants, into a new uniquely named folder in the
 * project's layout scope, then points the project's layout settings at the copy. The copy is
 * stored as unprotected.
 */
using System.IO;
using System.Linq;
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Files;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;
using NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Locator;
using NorvoFen.RuntimeBusinessLogic.Layouts.Variants;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Core;

public static class LayoutToLocalProjectCopyController
{
    public static Layout Copy(WebProject webProject, Layout layout, LayoutVariant layoutVariant, string newName,
        Cancelable cancelable)
    {
        CancelHelper.CheckThrowCancel(cancelable);
        var context = webProject.Context.Clone();
        context.LayoutAndVariantLocator =
            new AlternativeLocationLayoutAndVariantLocator(null, webProject, new Ref<Layout>(layout),
                new Ref<LayoutVariant>(layoutVariant));
        // The first project-scope layout folder becomes the target parent; if none exists, filter
        // is null and an empty base path is used.
        var searchFolders = new FolderScopeController(webProject.Context.GetFolderScopeSearchContext(webProject))
            .GetFolders(FolderScope.Project, FolderKind.Layouts, true);
        var filter = searchFolders?.FirstOrDefault();

        // Spaces are kept and case is preserved, so the folder name stays close to what the user
        // typed.
        var newLayoutName = ProducerStringHelper.MakeValidFolderName(newName, new ValidFileOrFolderNameParameters
        {
            AdditionalValidChars = new[] {' '},
            ForceLowerCase = false,
            AllowEndTrim = true
        });
        // The helper picks a name not yet taken in that folder, so an existing layout is not
        // overwritten.
        var folder = new DirectoryInfo(
            ProducerFileHelper.GetUniqueFolderNameInFolder(filter?.FullName ?? string.Empty, newLayoutName));

        // Content is copied only when the source differs from the target, so a copy onto itself is
        // skipped.
        if (layout != null && layout.BaseFolderPath.EqualsNoCase(folder) == false)
        {
            LayoutCloneController.CopyFolderContent(layout.BaseFolderPath, folder, null);
        }

        var newLayout = new Layout(folder) {Configuration = {IsProtected = false}};
        newLayout.Configuration.Store();

        if (layoutVariant != null)
        {
            // The variant goes under "variants" in the new layout, and it is copied only if that
            // folder does not already exist.
            var variantFolder = folder.CombineDirectory("variants", layoutVariant.FolderNameIntelligent);
            if (variantFolder != null && variantFolder.Exists == false && layoutVariant.BaseFolderPath != null)
            {
                variantFolder.Create();
                LayoutCloneController.CopyFolderContent(layoutVariant.BaseFolderPath, variantFolder, null);
            }
        }

        webProject.SettingsLayout.LayoutFolderName = newLayout.FolderNameIntelligent;
        // With no variant, the project's variant setting is cleared to null.
        webProject.SettingsLayout.VariantFolderName = layoutVariant?.FolderNameIntelligent;
        webProject.SettingsLayout.Store();
        return newLayout;
    }
}
