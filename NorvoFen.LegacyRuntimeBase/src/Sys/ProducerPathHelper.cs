/*
 * Converts Windows, UNC and rooted paths to file URLs and back, and compares folder paths.
 * ConvertFilePathToFileUrl escapes with the UrlEncode extension, which for
 * SpacesAsPlusForQueryStrings only turns spaces into %20. ConvertFileUrlToFilePath undoes the
 * conversion through PathHelper.UrlDecode.
 */
using System;
using System.Text;
using Ralvenor.VoyagerLibrary.Common.IO;
using ZetaLongPaths;

namespace NorvoFen.LegacyRuntimeBase.Sys
{
	public static class ProducerPathHelper
	{
		public static string UrlEncode(this string s, PathHelper.UrlEncoding urlEncoding, Encoding e)
		{
			if (s == null) return null;
			if (s.Length <= 0)
			{
				return string.Empty;
			}
			if (urlEncoding == PathHelper.UrlEncoding.SpacesAsPlusForQueryStrings)
			{
				s = s.Replace(" ", "%20");
				return s;
			}
			return PathHelper.UrlEncode(s, urlEncoding, e);
		}

		static string UrlDecode(this string s)
		{
			return UrlDecode(s, Encoding.UTF8);
		}

		static string UrlDecode(this string s, Encoding e)
		{
			return PathHelper.UrlDecode(s, e);
		}

		public static string ConvertFilePathToFileUrl(this string filePath)
		{
			string uri = filePath;
			uri = uri.Replace("\\", "/");
			uri = uri.Replace("%", "%25");
			uri = uri.UrlEncode(PathHelper.UrlEncoding.SpacesAsPlusForQueryStrings, Encoding.UTF8);
			uri = uri.TrimStart('/');
			if (ZlpPathHelper.IsUncPath(filePath))
			{
				uri = "file://" + uri;
			}
			else if (ZlpPathHelper.IsDriveLetterPath(filePath))
			{
				uri = "file:///" + uri;
			}
			else
			{
				uri = "file:///" + uri;
			}
			return uri;
		}

		public static string ConvertFileUrlToFilePath(this string fileUrl)
		{
			string filePath;
			if (fileUrl.IndexOf("file:///", StringComparison.Ordinal) == 0)
			{
				filePath = fileUrl.Substring("file:///".Length).UrlDecode();
				// Without a drive letter this is a Linux path, which keeps its root and slashes.
				if (!ZlpPathHelper.IsDriveLetterPath(filePath))
				{
					return "/" + filePath;
				}
			}
			else if (fileUrl.IndexOf("file://", StringComparison.Ordinal) == 0)
			{
				filePath = fileUrl.Substring("file://".Length).UrlDecode();
				filePath =  "\\\\" + filePath;
			}
			else
			{
				filePath = fileUrl.UrlDecode();
			}
			filePath = filePath.Replace("/", "\\");
			return filePath;
		}

		public static bool AreSameFolders(string folder1, string folder2)
		{
			if (string.IsNullOrEmpty(folder1) || string.IsNullOrEmpty(folder2))
			{
				return false;
			}
			// Trailing backslashes are ignored, so C:\Data\ and c:\data compare equal.
			string f1 = folder1.TrimEnd('\\');
			string f2 = folder2.TrimEnd('\\');
			return string.Compare(f1, f2, StringComparison.OrdinalIgnoreCase)==0;
		}
	}
}
