using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Ralvenor.VoyagerLibrary.Tools;
using ZetaLongPaths;
using ZetaLongPaths.Native;

namespace NorvoFen.LegacyRuntimeBase.Sys
{
  /// <summary>
  /// Provides methods for reading and writing text files with character encoding handling.
  /// </summary>
  public static class UnicodeString
  {
    /// <summary>
    /// Reads the text file with automatic encoding detection. It is a combination of BOM encoding check and html textual encoding check.
    /// </summary>
    /// <param name="filePath">The file path.</param>
    /// <param name="fileEncoding">If the file encoding is known, pass its value here or null if you want to attempt to determine it programatically.</param>
    /// <returns>The text read.</returns>
    public static string ReadTextFile(ZlpFileInfo filePath, Encoding fileEncoding = null)
    {
      // Discards the encoding the reader reports; use the out overload to get it.
      Encoding e;
      return ReadTextFile(filePath, fileEncoding, out e);
    }

    /// <summary>
    /// Reads the text file with automatic encoding detection. It is a combination of BOM encoding check and html textual encoding check.
    /// </summary>
    /// <param name="filePath">The file path.</param>
    /// <param name="returnEncoding">The encoding detected. Null if unknown.</param>
    /// <returns>The text read.</returns>
    public static string ReadTextFile(ZlpFileInfo filePath, out Encoding returnEncoding)
    {
      return ReadTextFile(filePath, null, out returnEncoding);
    }


    /// <summary>
    /// Reads the text file.
    /// </summary>
    /// <param name="filePath">The file path.</param>
    /// <param name="fileEncoding">If the file encoding is known, pass its value here or null if you want to attempt to determine it programatically.</param>
    /// <param name="returnEncoding">The encoding detected. Null if unknown.</param>
    /// <returns>The text read.</returns>
    private static string ReadTextFile(ZlpFileInfo filePath, Encoding fileEncoding, out Encoding returnEncoding)
    {
      // Without a known encoding the reader only looks for a byte order mark, and text without one
      // is decoded as UTF-8.
      if (fileEncoding == null)
      {
        // OpenAlways creates an empty file when the path does not exist, so a missing file reads
        // as an empty string instead of throwing. FileShare.Read lets others open the file for
        // reading meanwhile, but not for writing.
        using (
          var stream = new FileStream(
            ZlpIOHelper.CreateFileHandle(
              filePath.FullName, 
              CreationDisposition.OpenAlways, 
              ZetaLongPaths.Native.FileAccess.GenericRead, 
              ZetaLongPaths.Native.FileShare.Read),
              System.IO.FileAccess.Read))
        {
          using (var text = new StreamReader(stream, true))
          {
            var result = text.ReadToEnd();
            returnEncoding = text.CurrentEncoding;
            return result;
          }
        }
      }

      using (
        var stream = new FileStream(
          ZlpIOHelper.CreateFileHandle(
            filePath.FullName, 
            CreationDisposition.OpenAlways, 
            ZetaLongPaths.Native.FileAccess.GenericRead, 
            ZetaLongPaths.Native.FileShare.Read),
            System.IO.FileAccess.Read))
      {
        // This StreamReader overload still checks for a byte order mark, so a BOM in the file
        // overrides the encoding passed in.
        using (var text = new StreamReader(stream, fileEncoding))
        {
          returnEncoding = text.CurrentEncoding;
          return text.ReadToEnd();
        }
      }
    }

    /// <summary>
    /// Writes the text file.
    /// </summary>
    /// <param name="filePath">The file path.</param>
    /// <param name="text">The text.</param>
    /// <param name="fileEncoding">The file encoding.</param>
    /// <param name="useBomIfApplicable">if set to <c>true</c> [use BOM if applicable].</param>
    /// <param name="charSetChange">Determines whether to update character encoding id in html text.</param>
    public static void WriteTextFile(
      ZlpFileInfo filePath,
      string text,
      Encoding fileEncoding,
      bool useBomIfApplicable,
      HtmlCharSetChange charSetChange)
    {
      // A null encoding falls back to UTF-8.
      if (fileEncoding == null)
      {
        fileEncoding = Encoding.UTF8;
      }

      // The charset declaration is rewritten before the text is encoded, so the declared name
      // matches the bytes written.
      if (charSetChange == HtmlCharSetChange.Change)
      {
        text = changeHtmlTextEncoding(text, fileEncoding);
      }

      var dir = filePath.Directory;
      // The target folder is created if needed and any existing file is removed before the new one
      // is written.
      ProducerFileHelper.CheckCreateFolder(dir);
      ZlpSafeFileOperations.SafeDeleteFile(filePath.FullName);

      int differenceOffset;
      // For the four Unicode encodings the BOM can be suppressed: GetBytes never prepends a
      // preamble, so the bytes hold the text only. Any other encoding, or a request for a BOM,
      // goes through StreamWriter, which writes the encoding's own preamble, if it has one.
      if (!useBomIfApplicable && isBomRelevantEncoding(fileEncoding, out differenceOffset))
      {
        var fileData = fileEncoding.GetBytes(text);
        differenceOffset = 0;
        using (
          var stream = new FileStream(
            ZlpIOHelper.CreateFileHandle(
              filePath.FullName, 
              CreationDisposition.CreateAlways, 
              ZetaLongPaths.Native.FileAccess.GenericWrite, 
              ZetaLongPaths.Native.FileShare.Read),
            System.IO.FileAccess.Write))
        {
          using (var writer = new BinaryWriter(stream))
          {
            writer.Write(fileData, differenceOffset, fileData.Length - differenceOffset);
          }
        }
      }
      else
      {
        using (
          var stream = new FileStream(
            ZlpIOHelper.CreateFileHandle(
              filePath.FullName, 
              CreationDisposition.CreateAlways, 
              ZetaLongPaths.Native.FileAccess.GenericWrite, 
              ZetaLongPaths.Native.FileShare.Read),
            System.IO.FileAccess.Write))
        {
          using (var writer = new StreamWriter(stream, fileEncoding))
          {
            writer.Write(text);
          }
        }
      }
    }

    /// <summary>
    /// Reports whether the encoding equals one of the four Unicode encodings whose BOM
    /// WriteTextFile can drop. Any other encoding yields false and a size of zero.
    /// </summary>
    private static bool isBomRelevantEncoding(Encoding encoding, out int bomSizeBytes)
    {
      if (encoding.Equals(Encoding.Unicode))
      {
        bomSizeBytes = 2;
        return true;
      }
      if (encoding.Equals(Encoding.UTF32))
      {
        bomSizeBytes = 4;
        return true;
      }
      if (encoding.Equals(Encoding.UTF8))
      {
        bomSizeBytes = 3;
        return true;
      }
      if (encoding.Equals(Encoding.UTF7))
      {
        bomSizeBytes = 4;
        return true;
      }
      bomSizeBytes = 0;
      return false;
    }

    /// <summary>
    /// Changes the HTML file encoding by updating char set id on head and writing the file once again with bom if needed
    /// </summary>
    /// <param name="fileInfo">The file info.</param>
    /// <param name="newEncoding">The new encoding.</param>
    /// <param name="useBomIfApplicable">if set to <c>true</c> [use BOM if applicable].</param>
    public static void ChangeHtmlFileEncoding(ZlpFileInfo fileInfo, Encoding newEncoding, bool useBomIfApplicable)
    {
      ChangeHtmlFileEncoding(fileInfo, null, newEncoding, useBomIfApplicable);
    }

    /// <summary>
    /// Changes the HTML file encoding by updating char set id on head and writing the file once again with bom if needed
    /// </summary>
    /// <param name="fileInfo">The file info.</param>
    /// <param name="fileEncoding">The old encoding.</param>
    /// <param name="newEncoding">The new encoding.</param>
    /// <param name="useBomIfApplicable">if set to <c>true</c> [use BOM if applicable].</param>
    private static void ChangeHtmlFileEncoding(
      ZlpFileInfo fileInfo, 
      Encoding fileEncoding,
      Encoding newEncoding,
      bool useBomIfApplicable)
    {
      string txt = ReadTextFile(fileInfo, fileEncoding);
      WriteTextFile(fileInfo, txt, newEncoding, useBomIfApplicable, HtmlCharSetChange.Change);
    }

    /// <summary>
    /// Changes the html text encoding (charset declarations in the text).
    /// </summary>
    /// <param name="text">The text.</param>
    /// <param name="newEncoding">The new encoding.</param>
    /// <returns></returns>
    private static string changeHtmlTextEncoding(string text, Encoding newEncoding)
    {
      // Empty text or a missing encoding leaves the text unchanged.
      if (string.IsNullOrEmpty(text) || newEncoding == null)
      {
        return text;
      }

      // Group 1 keeps "charset=" with its spacing and group 2 is the old name. Every match
      // anywhere in the text is rewritten, in any letter case. For example, in
      // "charset=iso-8859-1" only "iso-8859-1" is replaced by the new web name.
      const string pattern = @"(charset\s*=\s*)([\w\-]*)\b";

      var rex = new Regex(pattern, RegexOptions.IgnoreCase);
      var newWebName = StringHelper.EscapeRXPattern(newEncoding.WebName);
      string replacePattern = string.Format(@"$1{0}", newWebName);
      return rex.Replace(text, replacePattern);
    }

    /// <summary>Indicates whether a html text should get its character encoding updated prior to saving.</summary>
    public enum HtmlCharSetChange
    {
      /// <summary>Leaves the text as is.</summary>
      Leave, 
      /// <summary>Html text will be updated to let browsers know the character encoding.</summary>
      Change
    }

    /// <summary>
    /// Detects the encoding of html text in the file.
    /// </summary>
    /// <param name="filePath">The file path.</param>
    /// <returns>Detected encoding.</returns>
    public static Encoding DetectHtmlEncoding(ZlpFileInfo filePath)
    {
      return DetectHtmlEncoding(filePath.ReadAllText());
    }

    /// <summary>
    /// Detects the encoding of html text in the buffer.
    /// </summary>
    /// <param name="buffer">The buffer.</param>
    /// <returns>Detected encoding.</returns>
    public static Encoding DetectHtmlEncoding(string buffer)
    {
      // Matches both an HTML "charset=" and an XML "encoding=" declaration, with or without
      // quotes, and only the first one in the buffer counts. For example, encoding="ISO-8859-1"
      // gives "iso-8859-1". An unknown name makes Encoding.GetEncoding throw ArgumentException,
      // and a buffer with no declaration yields UTF-8.
      const string pattern = @"(?:charset|encoding)\s*=\s*['\""]?\s*([\w\-]+)['\""]?\s*\b";

      var rex = new Regex(pattern, RegexOptions.IgnoreCase);
      var m = rex.Match(buffer);

      if (m.Success)
      {
        var groups = ProducerStringHelper.GetEffectiveMatchGroups(m);
        var encoding = groups[1].Value.ToLowerInvariant();
        return Encoding.GetEncoding(encoding);
      }

      return Encoding.UTF8;
    }
  }
}
