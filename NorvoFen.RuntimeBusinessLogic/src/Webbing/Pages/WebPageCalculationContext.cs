using System;
using NorvoFen.RuntimeBase.Localization;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Pages
{
    /// <summary>
    /// Specifying calculating context for web pages (and all inherited methods and
    /// properties, such as <see cref="IWebPageFile"/> implementations).
    /// </summary>
    public enum WebPageCalculationContext
    {
        /// <summary>
        /// GUI wide context. Use this to apply content calculations for GUI purpose.
        /// </summary>
        Gui,
        /// <summary>
        /// Object wide context. Use this to apply content calculations for object
        /// purpose.
        /// </summary>
        Object,
    }
}
