/*
 * Converts file paths to file URLs and back, and escapes paths for a preview web server. Paths
 * become URLs by escaping percent signs and blanks, then choosing the prefix from the path's form.
 * URLs become paths by prefix, with UTF-8 decoding and backslashes restored.
 */
using System;
using System.Text;
using Ralvenor.VoyagerLibrary.Common.IO;
using ZetaShortPaths;

using static Ralvenor.VoyagerLibrary.Common.IO.PathHelper;

namespace NorvoFen.RuntimeBase.Sys
{
    public static class ProducerPathHelper
    {
        /// <summary>
        /// For example  c:\Temp\producer\BookTitlePage2_txt.html  -
        ///  do escape: c:%5CTemp%5Cproducer%5CBookTitlePage2_txt.html
        /// </summary>
        public static string EncodePreviewWebServerFilePath(this string filePath)
        {
            // Null stays null, and backslashes and colons are escaped too, so the whole path
            // survives as one URL segment.
            return filePath != null ? Uri.EscapeDataString(filePath) : null;
        }


        public static string UrlEncode(this string s, UrlEncoding urlEncoding, Encoding e)
        {
            if (s == null)
                return null;

            if (s.Length <= 0)
                return string.Empty;

            // BlankOnly replaces spaces and nothing else; every other mode is passed to
            // PathHelper.UrlEncode.
            if (urlEncoding == UrlEncoding.BlankOnly)
            {
                s = s.Replace(" ", "%20");
                return s;
            }

            return PathHelper.UrlEncode(s, urlEncoding, e);
        }

        private static string UrlDecode(this string s)
        {
            return s.UrlDecode(Encoding.UTF8);
        }

        private static string UrlDecode(this string s, Encoding e)
        {
            return PathHelper.UrlDecode(s, e);
        }


        public static string ConvertFilePathToFileUrl(this string filePath)
        {
            // Keep drive letter, e.g. "file:///F:/myfile/abigfile.png"
            var url = filePath;

            url = url.Replace("\\", "/");
            // Percent signs are escaped before blanks, because doing it afterwards would turn each
            // new %20 into %2520.
            url = url.Replace("%", "%25");

            url = url.UrlEncode(UrlEncoding.BlankOnly, Encoding.UTF8);

            url = url.TrimStart('/');


            if (ZspPathHelper.IsUncPath(filePath)) // Possibly: @"\\ServerName\ShareName\Path\myfile.mpe"
            {
                // "file://ServerName/sh/Path/myfile.mpe"
                url = @"file://" + url;
            }
            else if (ZspPathHelper.IsDriveLetterPath(filePath))
            {
                url = @"file:///" + url;
            }
            else // Linux path
            {
                url = @"file:///" + url;
            }

            return url;
        }

        public static string ConvertFileUrlToFilePath(this string fileUrl)
        {
            string filePath;

            if (fileUrl.StartsWithNoCase("file:///"))
            {
                filePath = fileUrl.Substring("file:///".Length).UrlDecode();

                // Without a drive letter this is a Linux path, which keeps its root and slashes.
                if (!ZspPathHelper.IsDriveLetterPath(filePath.Replace("/", "\\")))
                    return "/" + filePath;
            }
            else if (fileUrl.StartsWith("file://")) //e.g. file://ServerName/ShareName/Path/image.jpg
            {
                filePath = @"\\" + fileUrl.Substring("file://".Length).UrlDecode();
            }
            else
            {
                // Text without a file scheme is only decoded, and its slashes are turned into
                // backslashes.
                filePath = fileUrl.UrlDecode();
            }

            return filePath.Replace("/", "\\");
        }

        /// <summary>
        /// Whether two folder paths name the same folder: letter case and trailing separators are
        /// ignored; a null or empty path never matches.
        /// </summary>
        public static bool AreSameFolders(string folder1, string folder2)
        {
            if (string.IsNullOrEmpty(folder1) || string.IsNullOrEmpty(folder2))
            {
                return false;
            }

            // Only trailing separators are trimmed, so C:\Temp\ matches c:\temp, but C:/Temp does
            // not match C:\Temp.
            return string.Equals(folder1.TrimEnd('\\', '/'), folder2.TrimEnd('\\', '/'), StringComparison.OrdinalIgnoreCase);
        }
    }
}
