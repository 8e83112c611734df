/*
 * Result of a preliminary download credential check: a success flag plus an explanatory message.
 */
namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.Models
{
    public sealed class PreVerifyDownloadCredentialsResultModel
    {
        #region property region

        public bool Success { get; set; }

        public string Message { get; set; }

        #endregion
    }
}
