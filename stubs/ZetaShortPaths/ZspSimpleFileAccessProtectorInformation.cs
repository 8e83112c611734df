// Stand-in for the maker's ZetaShortPaths library (file access on System.IO types): replaces its ZspSimpleFileAccessProtectorInformation, how ZspSimpleFileAccessProtector retries.
namespace ZetaShortPaths
{
    public class ZspSimpleFileAccessProtectorInformation
    {
        public bool Use { get; set; } = true;
        public int RetryCount { get; set; } = 3;
        public bool DoGarbageCollectBeforeSleep { get; set; }
    }
}
