using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Globalization;
using Ralvenor.VoyagerLibrary.Common.IO;

namespace NorvoFen.LegacyRuntimeBase.Sys
{
	/// <summary>
	///	Contains URL related handling stuff that is not included in the .NET framework.
	/// </summary>
	public static class ProducerUrlHelper
	{
		public static string MakePunycodeUrl(string url)
		{
			if (string.IsNullOrEmpty(url))
			{
				return url;
			}
			int hostStartPos = url.StartsWith(@"http://") || url.StartsWith(@"https://")
									? url.IndexOf("://", StringComparison.Ordinal) + @"://".Length
									: 0;
			int hostEndPos = url.IndexOf('/', hostStartPos);
			// With no slash after the host (IndexOf returns -1), or a slash right at its start,
			// the host runs to the end of the URL.
			if (hostEndPos <= hostStartPos)
			{
				hostEndPos = url.Length;
			}
			string host = url.Substring(hostStartPos, hostEndPos - hostStartPos);
			var iDnMapping = new IdnMapping();
			// Non-ASCII labels become "xn--" punycode labels. IdnMapping throws on a host it
			// cannot map.
			string newHost = iDnMapping.GetAscii(host);
			string newUrl = url.Substring(0, hostStartPos) + newHost + url.Substring(hostEndPos);
			return newUrl;
		}

		/// <summary>
		///	Checks if a given URL is a full and valid URL.
		///	Currently only accepts http:// and https:// URLs.
		/// </summary>
		/// <param name="url"></param>
		/// <returns></returns>
		public static bool IsValidUrl(string url)
		{
			if (string.IsNullOrEmpty(url) || url.Trim().Length <= 0)
			{
				return false;
			}
			url = url.Trim();
			if (url.StartsWith(@"http://") || url.StartsWith(@"https://"))
			{
				url = url.Replace(@"http://", string.Empty);
				url = url.Replace(@"https://", string.Empty);
				url = url.Trim('.');
				return url.Length > 0 && CountOccurrences(url, '.') >= 2;
			}
			return false;
		}

		private static int CountOccurrences(string haystack, char needle)
		{
			return string.IsNullOrEmpty(haystack) ? 0 : haystack.Count(t => t == needle);
		}

		/// <summary>
		/// Removes the parameters from the given URL (the ? and all chars behind).
		/// </summary>
		public static string RemoveParameters(string url)
		{
			if (string.IsNullOrWhiteSpace(url))
			{
				return url;
			}
			int idx = url.IndexOf('?');
			// A '?' at position 0 also leaves the URL unchanged.
			if (idx <= 0)
			{
				return url;
			}
			string url2 = url.Substring(0, idx);
			return url2;
		}

		public static string AppendRandom(string url)
		{
			if (!string.IsNullOrWhiteSpace(url))
			{
				var qs = new QueryString(url);
				// The tick count gives each call a different "rnd" value. RemoveRandom strips such
				// values again.
				url = qs.SetParameter("rnd", DateTime.Now.Ticks).AllUrl;
			}
			return url;
		}

		public static string RemoveProtocol(string url)
		{
			if (string.IsNullOrEmpty(url))
			{
				return url;
			}
			url = url.Trim();
			// Only the text after the first "://" is kept. A URL ending in "://" or "mailto:" is
			// returned trimmed but otherwise whole.
			if (url.Contains(@"://") && !url.EndsWith(@"://"))
			{
				url = url.Substring(url.IndexOf(@"://", StringComparison.Ordinal) + @"://".Length);
			}
			else if (url.StartsWith(@"mailto:") && !url.EndsWith(@"mailto:"))
			{
				url = url.Substring(@"mailto:".Length);
			}
			return url;
		}

		/// <summary>
		///	Removes a '?rnd=12345' or '&amp;rnd=12345' from the given string.
		/// </summary>
		/// <param name="content"></param>
		/// <returns>A clean string.</returns>
		public static string RemoveRandom(string content)
		{
			if (content.Contains(@"rnd="))
			{
				// Every "?rnd=" or "&rnd=" is removed together with any digits that follow,
				// including a match that has no digits. A "?" is kept when further parameters follow.
				content = Regex.Replace(content, @"\?rnd=[0-9]*&", "?");
				content = Regex.Replace(content, @"[?&]rnd=[0-9]*", string.Empty);
			}
			return content;
		}
	}
}
