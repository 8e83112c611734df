/*
 * Reads and writes text files with control over encoding and byte-order mark, and rewrites or
 * detects the charset named inside HTML or XML text. ChangeHtmlFileEncoding ties these together:
 * it reads the whole file, rewrites its charset declaration to the new encoding's web name,
 * deletes the file and writes it back.
 */
using System.Data;
using System.Data.SqlServerCe;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Zeta.EnterpriseLibrary.Tools;
using System;
using Zeta.EnterpriseLibrary.Common.IO;

namespace NorvoFen.RuntimeBase.Code.Sys
{
	public class UnicodeString
	{
		public enum HtmlCharSetChange
		{
			Leave,
			Change
		}

		public static string ReadTextFile(FileInfo filePath)
		{
			return ReadTextFile(filePath, null);
		}

		public static string ReadTextFile(FileInfo filePath, Encoding fileEncoding)
		{
			Encoding returnEncoding;
			return ReadTextFile(filePath, fileEncoding, out returnEncoding);
		}

		public static string ReadTextFile(FileInfo filePath, out Encoding returnEncoding)
		{
			return ReadTextFile(filePath, null, out returnEncoding);
		}

		/// <summary>
		/// With no encoding given, the reader detects it from a byte-order mark; returnEncoding is
		/// read after ReadToEnd, so it reports the detected encoding.
		/// </summary>
		public static string ReadTextFile(FileInfo filePath, Encoding fileEncoding, out Encoding returnEncoding)
		{
			if (fileEncoding == null)
			{
				using (var sr = new StreamReader(filePath.FullName, true))
				{
					var text = sr.ReadToEnd();
					returnEncoding = sr.CurrentEncoding;
					return text;
				}
			}
			using (var sr = new StreamReader(filePath.FullName, fileEncoding))
			{
				// Captured before reading, so it reports the encoding passed in, although this
				// constructor may switch to one given by a byte-order mark while reading.
				returnEncoding = sr.CurrentEncoding;
				return sr.ReadToEnd();
			}
		}

		public static void WriteTextFile(FileInfo filePath, string text, Encoding fileEncoding, bool useBomIfApplicable, HtmlCharSetChange charSetChange)
		{
			if (fileEncoding == null)
				fileEncoding = Encoding.UTF8;

			if (charSetChange == HtmlCharSetChange.Change)
				text = changeHtmlTextEncoding(text, fileEncoding);

			ProducerFileHelper.CheckCreateFolder(filePath.Directory);
			// FileMode.CreateNew below throws if a file still exists at this path.
			SafeFileOperations.SafeDeleteFile(filePath.FullName);
			int bomSizeBytes;
			if (!useBomIfApplicable && isBomRelevantEncoding(fileEncoding, out bomSizeBytes))
			{
				// strip off Preamble itself
				byte[] encodedContent = fileEncoding.GetBytes(text);
				// Encoding.GetBytes never emits a preamble, so the offset stays 0 and the whole
				// array is written.
				bomSizeBytes = 0;
				using (var fs = new FileStream(filePath.FullName, FileMode.CreateNew))
				{
					using (var bw = new BinaryWriter(fs))
					{
						bw.Write(encodedContent, bomSizeBytes, encodedContent.Length - bomSizeBytes);
					}
				}
			}
			else
			{
				// this puts the Preamble itself - if applicable
				using (var sw = new StreamWriter(filePath.FullName, false, fileEncoding))
				{
					sw.Write(text);
				}
			}
		}

		private static bool isBomRelevantEncoding(Encoding encoding, out int bomSizeBytes)
		{
			// Compares by reference against the shared static instances only, so new
			// UTF8Encoding(false) returns false and is written through StreamWriter.
			if (encoding == Encoding.Unicode)
			{
				bomSizeBytes = 2;
				return true;
			}
			if (encoding == Encoding.UTF32)
			{
				bomSizeBytes = 4;
				return true;
			}
			if (encoding == Encoding.UTF8)
			{
				bomSizeBytes = 3;
				return true;
			}
			if (encoding == Encoding.UTF7)
			{
				bomSizeBytes = 4;
				return true;
			}
			bomSizeBytes = 0;
			return false;
		}

		public static void ChangeHtmlFileEncoding(FileInfo fileInfo, Encoding newEncoding, bool useBomIfApplicable)
		{
			ChangeHtmlFileEncoding(fileInfo, null, newEncoding, useBomIfApplicable);
		}

		public static void ChangeHtmlFileEncoding(FileInfo fileInfo, Encoding fileEncoding, Encoding newEncoding, bool useBomIfApplicable)
		{
			// The whole file is read into memory before WriteTextFile deletes it, so these calls
			// must stay in this order.
			string contents = ReadTextFile(fileInfo, fileEncoding);
			WriteTextFile(fileInfo, contents, newEncoding, useBomIfApplicable, HtmlCharSetChange.Change);
		}

		static string changeHtmlTextEncoding(string text, Encoding newEncoding)
		{
			if (string.IsNullOrEmpty(text) || newEncoding == null)
				return text;
			// Group 1 keeps 'charset', spacing and '=' as written, and every match is rewritten:
			// 'charset=iso-8859-1' becomes 'charset=utf-8' for UTF-8.
			var regex = new Regex(@"(charset\s*=\s*)([\w\-]*)\b", RegexOptions.IgnoreCase);
			string replaceWith = "$1" + StringHelper.EscapeRXCharacters(newEncoding.WebName);

			return regex.Replace(text, replaceWith);
		}

		public static Encoding DetectHtmlEncoding(string buffer)
		{
			// The first match wins; its captured name is lower-cased and passed to
			// Encoding.GetEncoding, which throws on unknown names, and text without a declaration
			// falls back to UTF-8.
			var regex = new Regex(@"(?:charset|encoding)\s*=\s*['\""]?\s*([\w\-]+)['\""]?\s*\b", RegexOptions.IgnoreCase);
			var match = regex.Match(buffer);
			if (match.Success)
			{
				var groups = ProducerStringHelper.GetEffectiveMatchGroups(match);
				var cs = groups[1].Value.ToLowerInvariant();
				return Encoding.GetEncoding(cs);
			}
			return Encoding.UTF8;
		}
	}
}
