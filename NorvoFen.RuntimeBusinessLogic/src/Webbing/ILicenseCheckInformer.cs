namespace NorvoFen.RuntimeBusinessLogic.Webbing
{
    /// <summary>
    /// Defines an implemention as an active informer if the current license check fits the project requirements.
    /// </summary>
    public interface ILicenseCheckInformer
    {
        /// <summary>
        /// Checks if the current used license (count of created dynamic pages) is valid.
        /// </summary>
        void CheckInformHasModuleLicenseCodePageCount();
    }
}
