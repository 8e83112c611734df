namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.RemoteWebApiModels
{
    /// <summary>
    /// Input for checking download credentials before a download starts.
    /// </summary>
    public sealed class ServerBackendRemoteWebApiPreVerifyDownloadCredentialsInputModel
    {
        public string Password { get; set; }
        public string DownloadToken { get; set; }

        /// <summary>
        /// Mqy be used by the API client to tell the API server that, if the pre-verification
        /// is not successfull, an error should be thrown.
        /// </summary>
        public bool ThrowUponNotSuccess { get; set; }
    }
}
