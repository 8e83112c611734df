using System;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets;

namespace NorvoFen.RuntimeBusinessLogic.Webbing
{
    /// <summary>
    /// Specifies the kind of macros that are supported by an <see cref="ExtendedTemplateParameterAsset"/>.
    /// </summary>
    [Flags]
    public enum MacroCategory
    {
        /// <summary>
        /// Choose this if you do not want any macros to be applied.
        /// </summary>
        None = 0,

        /// <summary>
        /// The macro "%L" parameter contains the current locale for which the preview shall happen/the command line shall be started.
        /// </summary>
        LocalePreviewCommandLine = 1,

        /// <summary>
        /// The macro "%P" parameter contains the currently used project log files folder.
        /// </summary>
        LogFilesFolder = 2,

        /// <summary>
        /// The macro "%E" parameter contains the full path to the HTML text file.
        /// </summary>
        ImageAssetExternEditorCommandLine = 4,

        /// <summary>
        /// The macro "%E" parameter contains the full path to the HTML text file.
        /// </summary>
        HtmlTextExternEditorCommandLine = 8,

        /// <summary>
        /// The macro "%E" parameter contains the full path to the HTML text file.
        /// </summary>
        TextExternEditorCommandLine = 16,

        /// <summary>
        /// Macro can contain pattern for portfolio and other page references
        /// </summary>
        DynamicFolderPath = 32,

        /// <summary>
        /// All macros shall be parseable.
        /// </summary>
        All = LocalePreviewCommandLine | LogFilesFolder | ImageAssetExternEditorCommandLine | HtmlTextExternEditorCommandLine | TextExternEditorCommandLine | DynamicFolderPath
    }
}
