// The request of AiRestApiManager.GenerateImageAltText (missing from the first commit): the image and the language of its alt text.
namespace NorvoFen.BackendRuntime.WebApiAccessor.Models.AI
{
	public sealed class AiGenerateImageAltTextRequestApiModel : AiTokenStatusRequestApiModel
	{
		public byte[] ImageBytes { get; set; }
		public string MimeType { get; set; } = string.Empty;
		public string Language { get; set; } = string.Empty;
	}
}
