// One AI provider of AiAdminSummaryResponseApiModel.Providers (missing from the first commit).
namespace NorvoFen.BackendRuntime.WebApiAccessor.Models.AI
{
	public sealed class AiAdminProviderSummaryApiModel
	{
		public string ProviderId { get; set; } = string.Empty;
		public bool IsEnabled { get; set; }
	}
}
