/*
 * Turns arbitrary text into file or folder names and checks file paths. Both public name methods
 * pass the text to one private routine, using '-' as the replacement character and default
 * parameters when none are given. That routine spells out German umlauts and ß, then replaces each
 * character outside a whitelist of ASCII letters, digits and some punctuation. Depending on the
 * parameters, it then collapses and trims dashes and lowercases the result. IsValidFilePath
 * combines a check against the platform's invalid path characters with a file existence test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace NorvoFen.ToolsConverterRuntime.Tools
{
  public static class PathHelper
  {
    /// <summary/>
    public static string MakeValidFolderName(string folderName, ValidFileOrFolderNameParameters info = null)
    {
      return makeValidFileName(folderName, '-', info ?? new ValidFileOrFolderNameParameters());
    }

    /// <summary/>
    public static string MakeValidFileName(string fileName, ValidFileOrFolderNameParameters info = null)
    {
      return makeValidFileName(fileName, '-', info ?? new ValidFileOrFolderNameParameters());
    }

    /// <summary/>
    private static string makeValidFileName(string fileName, char replaceCharacter, ValidFileOrFolderNameParameters info)
    {
      // Null or empty input is returned unchanged, not turned into a default name.
      if (string.IsNullOrEmpty(fileName))
        return fileName;

      // replace umlaute /sz
      fileName = fileName
        .Replace("Ä", "Ae")
        .Replace("Ö", "Oe")
        .Replace("Ü", "Ue")
        .Replace("ß", "ss")
        .Replace("ä", "ae")
        .Replace("ö", "oe")
        .Replace("ü", "ue")
        ;

      // Copied into a list only when characters were supplied, so the per-character check skips
      // the lookup when it is null.
      List<char> additionalValidChars = info.AdditionalValidChars?.Length > 0 ? new List<char>(info.AdditionalValidChars) : null;

      // replace invalid chars with replace character
      StringBuilder stringBuilder = new StringBuilder(fileName);
      // This runs after the umlaut spelling above, since the whitelist would otherwise turn each
      // such letter into the replacement character. For example, "Über Datei?.txt" becomes
      // "Ueber-Datei-.txt" here and, with default parameters, "ueber-datei-.txt" at the end.
      for (int i = 0; i < stringBuilder.Length; i++)
        if (!isValidFileNameChar(stringBuilder[i], additionalValidChars))
          stringBuilder[i] = replaceCharacter;

      // remove repeated chars
      string res;
      if (info.AllowRewrite)
      {
        // Each pass replaces non-overlapping pairs, so two passes shrink a run of up to four
        // replacement characters to one, and a run of five ends as two. Dashes already in the
        // input are merged the same way.
        stringBuilder.Replace($"{replaceCharacter}{replaceCharacter}", $"{replaceCharacter}");
        stringBuilder.Replace($"{replaceCharacter}{replaceCharacter}", $"{replaceCharacter}");
        // Trimming strips replacement characters only at the ends, and only when rewriting is
        // allowed at all.
        res = info.AllowEndTrim
          ? stringBuilder.ToString().Trim(replaceCharacter)
          : stringBuilder.ToString();
      }
      else
      {
        res = stringBuilder.ToString();
      }

      // Lowercasing runs last and uses invariant rules, so it does not depend on the current
      // culture.
      if (info.ForceLowerCase)
        res = res.ToLowerInvariant();

      return res;
    }

    /// <summary/>
    private static bool isValidFileNameChar(char ch, ICollection<char> additionalValidChars = null)
    {
      // The whitelist holds ASCII letters, digits and a fixed set of punctuation; space is not on
      // it.
      if (ch >= 'a' && ch <= 'z'
          || ch >= 'A' && ch <= 'Z'
          || ch >= '0' && ch <= '9'
          || ch == '$'
          || ch == '-'
          || ch == '_'
          || ch == '.'
          || ch == '+'
          || ch == '!'
          || ch == '\''
          || ch == '('
          || ch == ')'
          || ch == '{'
          || ch == '}'
          || ch == ','
        )
      {
        return true;
      }

      // Supplied characters only extend the whitelist; they cannot remove a built-in character.
      if (additionalValidChars?.Count > 0)
        if (additionalValidChars.Contains(ch))
          return true;

      return false;
    }

    /// <summary/>
    public static bool IsValidFilePath(string testName)
    {
      // Builds a character class from the platform's invalid path characters, escaped so that none
      // acts as regex syntax.
      Regex regex = new Regex("[" + Regex.Escape(new string(Path.GetInvalidPathChars())) + "]");
      // True only when no such character occurs and the file exists; a path naming a directory
      // yields false.
      return !regex.IsMatch(testName) && File.Exists(testName);
    }
  }
}
