/*
 * String and StringBuilder extension methods covering several jobs. They do regex replacement with
 * flags given as letters, and a nested replacement applied to matched text. They also provide
 * line-ending formatted appends, hyphen-to-camel-case conversion, a null-tolerant ToString, and a
 * list of the successful groups of a match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;


namespace NorvoFen.ToolsConverterRuntime.Tools
{
  public static class ToolsConverterStringHelper
  {
    public static string ReplaceRegexInRegex(this string s, string find1, string flags1, string find2, string replaceWith2, string flags2)
    {
      // Matches are taken from s as it was on entry. Each matched text is rewritten with find2,
      // and every ordinal occurrence of it in the current s is replaced. Take find1 "<b>.*?</b>",
      // find2 "x" and replacement "y" on "<b>x</b> <b>x</b>": the first match turns both into
      // "<b>y</b>", and the second finds nothing left.
      foreach (Match m in Regex.Matches(s, find1, flagsToOptions(flags1)))
      {
        if (!m.Success)
          continue;

        string x = m.Value;
        string v = x.ReplaceRegex(find2, replaceWith2, flags2);
        s = s.Replace(x, v);
      }

      return s;
    }

    private static RegexOptions flagsToOptions(string flags)
    {
      RegexOptions o = RegexOptions.None;
      // Only the letters i, s and m are recognised, anywhere in the string, and other characters
      // are ignored; "si" and "is" both give IgnoreCase | Singleline.
      if (flags.Contains("i"))
        o |= RegexOptions.IgnoreCase;
      if (flags.Contains("s"))
        o |= RegexOptions.Singleline;
      if (flags.Contains("m"))
        o |= RegexOptions.Multiline;
      return o;
    }

    /// <summary>
    /// The default flags "i" make matching case-insensitive.
    /// </summary>
    public static string ReplaceRegex(this string s, string find, string replaceWith, string flags = "i")
    {
      string x = Regex.Replace(s, find, replaceWith, flagsToOptions(flags));
      return x;
    }

    /// <summary>
    /// With exactly one argument this overload is chosen over the params one; both append the
    /// formatted text and then a line terminator.
    /// </summary>
    public static StringBuilder AppendLineFormat(this StringBuilder sb, string format, object arg0)
    {
      sb.AppendFormat(format, arg0);
      return sb.AppendLine();
    }

    public static StringBuilder AppendLineFormat(this StringBuilder sb, string format, params object[] args)
    {
      sb.AppendFormat(format, args);
      return sb.AppendLine();
    }

    public static StringBuilder AppendLineFormat(this StringBuilder sb)
    {
      return sb.AppendLine();
    }

    public static string MakeCamelCase(this string s)
    {
      if (string.IsNullOrEmpty(s))
        return s;

      if (s.Length == 1)
        return s.ToLowerInvariant();

      // Only the first character is lowercased and the rest keep their case. Each hyphen followed
      // by an ASCII letter is then removed and that letter uppercased, so "Foo-bar-baz" becomes
      // "fooBarBaz" while "a-1" keeps its hyphen.
      string res = s.Substring(0, 1).ToLowerInvariant() + s.Substring(1);
      if (res.Contains("-"))
      {
        res = Regex.Replace(res, "-([a-zA-Z])", (m) => m.Groups[1].Value.ToUpperInvariant());
      }

      return res;
    }

    public static string ToStringOrDefault(this object o, string def = null)
    {
      // def is returned both for a null o and for an object whose ToString returns null.
      string s = o?.ToString() ?? def;
      return s;
    }

    public static List<Group> GetEffectiveMatchGroups(this Match match)
    {
      List<Group> list = new List<Group>();
      if (match != null)
      {
        if (match.Success)
        {
          // Group 0, the whole match, is included; a null or failed match gives an empty list.
          list.AddRange(from Group @group in match.Groups
                        where @group.Success
                        select @group);
        }
      }
      return list;
    }

  }
}
