// Stand-in for the maker's Ralvenor.VoyagerLibrary: the MIME type of a file extension, from the framework's MimeMapping table.
namespace Ralvenor.VoyagerLibrary.Common.IO
{
    public static class MimeHelper
    {
        public static string MapFileExtensionToMimeType(string extension)
        {
            return System.Web.MimeMapping.GetMimeMapping("file" + extension);
        }
    }
}
