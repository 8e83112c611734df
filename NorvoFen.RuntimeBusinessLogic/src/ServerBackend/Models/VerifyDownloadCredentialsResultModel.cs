/*
 * Result of verifying download credentials: the project's token and its name.
 */
namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.Models
{
    public sealed class VerifyDownloadCredentialsResultModel
    {
        public string ProjectToken { get; set; }
        public string ProjectName { get; set; }
    }
}
