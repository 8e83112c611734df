// ReSharper disable once CheckNamespace
namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages
{
    /// <summary>
    /// WebPageValueCalculationInformation
    /// </summary>
    public class WebPageValueCalculationInformation
    {
        /// <summary>
        /// ElementToEdit
        /// </summary>
        public WebPage ElementToEdit { get; set; }

        /// <summary>
        /// CalculationContext
        /// </summary>
        public WebPageCalculationContext CalculationContext { get; set; }
    }
}
