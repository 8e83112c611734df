/*
 * Clears image values set to "none" in the variants of a web project's layout. Rewrite takes the
 * project's layout, reads all of its variants through a scoped reader, and passes each variant
 * whose scope allows changes to doRewrite. doRewrite walks the layout configuration's
 * image-selection items and sets to null every variant value with the same ID whose value is
 * "none". A variant is stored only when at least one value changed.
 */
using System;
using System.Linq;
using Ralvenor.VoyagerLibrary.Common.IO;
using ZetaLongPaths;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;
using NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Reading;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
using NorvoFen.RuntimeBusinessLogic.Layouts.Variants;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Layout.Core.ToV125
{
    internal static class LayoutEmptyImagesRewriter
    {
        private const string NoneValue = "none";

        public static void Rewrite(WebProject webProject)
        {
            rewriteDirectVariants(webProject);
        }

        /// <summary>
        /// Die Variante, die direkt im Layout hängt, 
        /// </summary>
        private static void rewriteDirectVariants(WebProject webProject)
        {
            // Schauen, welche Variante(n) direkt am Layout hängen.
            // Wenn es so ist, müssen die Bilder mit der ID none dort
            // rausgenommen werden.

            var layout = webProject.GetLayout(false);
            // A project without a layout has nothing to rewrite.
            if (layout == null)
            {
                return;
            }

            var templateReadController = new ScopedVariantReadController(new FolderScopeSearchContext(webProject.Context.GlobalFolderEnvironment, webProject.Context.CachingEnvironment, webProject.Context.PersistanceEnvironment, webProject));
            var variants = templateReadController.ReadAllVariants(layout);
            if (!variants.Any())
            {
                return;
            }

            foreach (var v in variants)
            {
                if (canChange(v, layout))
                {
                    doRewrite(v, layout);
                }
            }
        }

        /// <summary>
        /// Global variants are never changed. Layout-scope variants are changed only when the
        /// layout itself is in User or Project scope. User and Project variants are always changed.
        /// Any other scope value throws.
        /// </summary>
        private static bool canChange(LayoutVariant variant, NorvoFen.RuntimeBusinessLogic.Layouts.Core.Layout layout)
        {
            switch (variant.Scope)
            {
                case FolderScope.Global: return false;
                case FolderScope.Layout:
                    switch (layout.Scope)
                    {
                        case FolderScope.Global: return false;
                        case FolderScope.Layout: return false;
                        case FolderScope.User: return true;
                        case FolderScope.Project: return true;
                        default: throw new ArgumentOutOfRangeException();
                    }
                case FolderScope.User: return true;
                case FolderScope.Project: return true;
                default: throw new ArgumentOutOfRangeException();
            }
        }

        private static void doRewrite(LayoutVariant variant, NorvoFen.RuntimeBusinessLogic.Layouts.Core.Layout layout)
        {
            var modified = false;

            // Image items come from the layout's configuration, not the variant; the variant's
            // values are matched to them by UniqueID.
            var allItems = layout.Configuration.GetAllItems();
            foreach (var item in allItems)
            {
                if (item.EditorTypeName.EqualsNoCase("Zeta.ImageSelection"))
                {
                    doRewriteOneItem(variant, item.UniqueID, ref modified);
                }
            }

            // Store runs once per variant and only after a change, so untouched variants are not
            // written back.
            if (modified)
            {
                variant.Store();
            }
        }

        private static void doRewriteOneItem(LayoutVariant variant, string uniqueID, ref bool modified)
        {
            foreach (var p in variant.Values)
            {
                // Both the ID and "none" compare ignoring case, so "NONE" is cleared too, and
                // every value with that ID is cleared.
                if (p.UniqueID.EqualsNoCase(uniqueID) && p.Value.EqualsNoCase(NoneValue))
                {
                    p.Value = null;
                    modified = true;
                }
            }
        }

    }
}
