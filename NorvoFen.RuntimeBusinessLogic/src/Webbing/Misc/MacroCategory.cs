using System;
using NorvoFen.RuntimeBase.Localization;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Misc
{
    /// <summary>
    /// Macro category flags; values 1, 2 and 0x20 combine, None is 0.
    /// </summary>
    [Flags]
    public enum MacroCategory
    {
        None = 0,
        LocalePreviewCommandLine = 1,
        LogFilesFolder = 2,
        DynamicFolderPath = 0x20,
    }
}
