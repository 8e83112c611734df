using System.Linq;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.Padding4
{
    /// <summary>
    /// The CSS units allowed for sizes.
    /// </summary>
    public static class CssUnitHelper
    {
        /// <summary>
        /// The allowed CSS units
        /// </summary>
        public static readonly string[] AllowedCssUnits = new[] { "px", "pt", "em", "rem", "ex", "%", "vw", "vh", "vmin", "vmax" };

        /// <summary>
        /// The default one is the first one in the row
        /// </summary>
        public static readonly string DefaultUnit = AllowedCssUnits.First();

        /// <summary>
        /// The CSS unit 'auto'
        /// </summary>
        public const string AutoUnit = "auto";

        /// <summary>
        /// No CSS unit
        /// </summary>
        public const string EmptyUnit = "";
    }
}
