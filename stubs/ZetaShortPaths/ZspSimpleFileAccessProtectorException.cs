// Stand-in for the maker's ZetaShortPaths library (file access on System.IO types): replaces its ZspSimpleFileAccessProtectorException, thrown when every try of a protected file access failed.
using System;

namespace ZetaShortPaths
{
    public class ZspSimpleFileAccessProtectorException : Exception
    {
        public ZspSimpleFileAccessProtectorException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public static bool IsSimpleFileAccessProtectorException(Exception x)
        {
            for (; x != null; x = x.InnerException)
                if (x is ZspSimpleFileAccessProtectorException) return true;
            return false;
        }
    }
}
