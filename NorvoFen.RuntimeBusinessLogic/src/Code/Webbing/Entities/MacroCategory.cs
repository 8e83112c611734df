/*
 * Bit flags for macro categories. All is the OR of the six single bits, which is 63, so a new bit
 * must also be added to All, or All will not include it.
 */
using System;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities
{
    [Flags]
    public enum MacroCategory
    {
        None = 0,
        LocalePreviewCommandLine = 1,
        LogfilesFolder = 2,
        ImageAssetExternEditorCommandLine = 4,
        HtmlTextExternEditorCommandLine = 8,
        TextExternEditorCommandLine = 16,
        DynamicFolderPath = 32,

        All = 1 | 2 | 4 | 8 | 16 | 32
    }
}
