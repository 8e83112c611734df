// Stand-in for the maker's ZetaHtmlImporterLibrary (written from its callers): an image or other file (stylesheet,
// download) that imported pages use.
namespace ZetaHtmlImporterLibrary.Results
{
    public class ImportedResource : ImportedResourceBase
    {
        public enum ResourceType
        {
            Image,
            Other
        }

        public ImportedResource(string filePath, ResourceType type) : base(filePath)
        {
            Type = type;
        }

        public ResourceType Type { get; }
    }
}
