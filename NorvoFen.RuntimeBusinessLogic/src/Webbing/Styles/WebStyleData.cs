using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.RuntimeBase.Localization;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Styles
{
    /// <summary>
    /// Lookup behaviour for <see cref="NorvoFen.RuntimeBusinessLogic.Webbing.Styles.WebStyleManager.GetByLookupID"/>
    /// </summary>
    public enum WebStyleLookupKind
    {
        /// <summary>
        /// Lookup takes only the current context value.
        /// </summary>
        DirectOnly,
        /// <summary>
        /// Lookup takes all references to the referenced section until the section could
        /// not be determinated.
        /// </summary>
        Bubble
    }

    /// <seealso cref="NorvoFen.RuntimeBusinessLogic.Webbing.Styles.WebStyleRow"/>
    /// <seealso cref="NorvoFen.RuntimeBusinessLogic.Webbing.Styles.WebStyleManager"/>
    public enum WebStyleVisibilityKind
    {
        /// <summary>
        /// Members are numbered 0, 1, 2 in order; All comes last and is a separate value, not a
        /// combination of the others.
        /// </summary>
        [LocalizableDescription("Str_Description_Normal", typeof(Properties.Resources))]
        Normal,
        /// <summary>
        /// The description key must exist in Properties.Resources.
        /// </summary>
        [LocalizableDescription("Str_Description_Internal", typeof(Properties.Resources))]
        Internal,
        /// <summary>
        /// Adding a member before All would shift its value.
        /// </summary>
        [LocalizableDescription("Str_Description_All", typeof(Properties.Resources))]
        All,
    }
}
