namespace NorvoFen.RuntimeBusinessLogic.Webbing.Misc
{
    /// <summary>
    /// Interface Module for GUI implementing
    /// </summary>
    public interface ILicenseCheckInformer
    {
        /// <summary>
        /// Show the user a form informing about bad license and module configuration
        /// (page-count limitation for module configuration [lead to this method]
        /// exceeded).
        /// </summary>
        void CheckInformHasModuleLicenseCodePageCount();
    }
}
