using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;

namespace NorvoFen.RuntimeBusinessLogic.Template.Layouts.HeaderInformation
{
    /// <summary>
    /// Implicit values 0, 1, 2 make the levels ordered, which lets a style group be checked against
    /// the project group with "not higher than".
    /// </summary>
    public enum MinimumLayoutLicense
    {
        /// <summary>
        /// Shows as unknown for Downloads
        /// </summary>
        Level0,
        /// <summary>
        /// Free Download
        /// </summary>
        Level1,
        /// <summary>
        /// Commercial License required
        /// </summary>
        Level2,
    }
}
