/*
 * Outcome of one image run; a null path means it timed out.
 */
namespace NorvoFen.Printing.ClientLibrary
{
    public sealed class ImagePrintingResult
    {
        public string TemporaryImageFilePath { get; set; }
    }
}
