/*
 * Wraps Regex.Replace for searches where the search text is either literal or a pattern, and
 * counts calls that changed the text. Replace treats findWhat as literal text: it collapses
 * whitespace runs, escapes regex syntax except spaces, and turns each space into a whitespace
 * pattern. It also escapes '$' in the replacement. ReplaceSimple uses both strings as given, and
 * ReplaceSimpleIgnoreBlanks only collapses whitespace runs in the pattern. The escaping helpers
 * are public and can be used on their own.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace NorvoFen.ToolsConverterRuntime.Tools
{
  public static class RegexHelper
  {
    /// <summary/>
    public static string Replace(bool whitespaceAsOneOrMore, ref int replaceCounter, string searchIn, string findWhat, string replaceWith, RegexOptions flags = RegexOptions.IgnoreCase | RegexOptions.Singleline)
    {
      // Empty input or empty search text returns searchIn unchanged and leaves the counter alone.
      if (string.IsNullOrEmpty(searchIn) || string.IsNullOrEmpty(findWhat))
        return searchIn;

      string originalSearchIn = searchIn;
      // For findWhat "Total  Sum (1)" with whitespaceAsOneOrMore true, this gives
      // "Total\s+Sum\s+\(1\)". With false, each gap becomes \s*, so "TotalSum" would also match. A
      // lone tab is not collapsed and stays a literal tab.
      string searchPattern = PrepareTextForRegExMatch(findWhat, whitespaceAsOneOrMore);
      // Escaping '$' keeps "$1" in the replacement literal instead of making it a group reference.
      string replaceText = PrepareTextForRegExReplacement(replaceWith ?? string.Empty);
      string newText = Regex.Replace(originalSearchIn, searchPattern, replaceText, flags);
      // The counter rises by one per call that changed the text, not per match. A replacement that
      // reproduces the same text counts as no change.
      replaceCounter += newText != originalSearchIn ? 1 : 0;
      return newText;
    }

    /// <summary/>
    public static string ReplaceSimple(ref int replaceCounter, string searchIn, string findWhat, string replaceWith, RegexOptions flags = RegexOptions.IgnoreCase | RegexOptions.Singleline)
    {
      if (string.IsNullOrEmpty(searchIn) || string.IsNullOrEmpty(findWhat))
        return searchIn;

      string originalSearchIn = searchIn;
      // findWhat is a live pattern here, and replaceWith may use group references such as $1.
      string newText = Regex.Replace(originalSearchIn, findWhat, replaceWith, flags);
      replaceCounter += newText != originalSearchIn ? 1 : 0;
      return newText;
    }

    /// <summary/>
    public static string ReplaceSimpleIgnoreBlanks(ref int replaceCounter, string searchIn, string findWhat, string replaceWith, RegexOptions flags = RegexOptions.IgnoreCase | RegexOptions.Singleline)
    {
      if (string.IsNullOrEmpty(searchIn) || string.IsNullOrEmpty(findWhat))
        return searchIn;

      string originalSearchIn = searchIn;
      // Only runs of two or more whitespace characters in the pattern become one space, which then
      // matches exactly one space.
      string newText = Regex.Replace(originalSearchIn, replaceMultipleWhiteSpaceByOne(findWhat), replaceWith, flags);
      replaceCounter += newText != originalSearchIn ? 1 : 0;
      return newText;
    }

    /// <summary/>
    private static string PrepareTextForRegExMatch(string text, bool whitespaceAsOneOrMore)
    {
      if (string.IsNullOrEmpty(text))
        return text;

      // Collapsing first means a gap of any width in findWhat becomes a single whitespace pattern.
      text = replaceMultipleWhiteSpaceByOne(text);
      text = EscapeRXPattern(text, ' ');
      text = text.Replace(" ", whitespaceAsOneOrMore ? @"\s+" : @"\s*");
      return text;
    }

    /// <summary/>
    private static string PrepareTextForRegExReplacement(string text)
    {
      if (string.IsNullOrEmpty(text))
        return text;

      text = EscapeRXReplacement(text);
      return text;
    }

    /// <summary/>
    private static string replaceMultipleWhiteSpaceByOne(string text)
    {
      if (string.IsNullOrEmpty(text))
        return text;

      Regex regex = new Regex(@"\s{2,}", RegexOptions.Singleline);
      text = regex.Replace(text, " ");
      return text;
    }

    /// <summary/>
    public static string EscapeRXReplacement(string text, params char[] ignoreChars)
    {
      if (string.IsNullOrEmpty(text))
        return text;

      // Passing '$' in ignoreChars leaves dollar signs working as group references.
      List<char> ignoreCharsList = new List<char>(ignoreChars);
      if (!ignoreCharsList.Contains('$')) text = text.Replace(@"$", @"$$");
      return text;
    }

    /// <summary/>
    public static string EscapeRXPattern(string text, params char[] ignoreChars)
    {
      if (string.IsNullOrEmpty(text))
        return text;

      // Without ignoreChars, Regex.Escape is used, which also escapes whitespace and '#'. With any
      // ignoreChars, even one, the manual list below applies instead.
      if (ignoreChars.Length == 0)
        return Regex.Escape(text);

      List<char> ignoreCharsList = new List<char>(ignoreChars);
      // Backslash is escaped first so the backslashes added by the later lines are not doubled.
      // For example, "a.b" becomes "a\.b", not "a\\.b".
      if (!ignoreCharsList.Contains('\\')) text = text.Replace(@"\", @"\\");
      if (!ignoreCharsList.Contains('+')) text = text.Replace(@"+", @"\+");
      if (!ignoreCharsList.Contains('?')) text = text.Replace(@"?", @"\?");
      if (!ignoreCharsList.Contains('.')) text = text.Replace(@".", @"\.");
      if (!ignoreCharsList.Contains('*')) text = text.Replace(@"*", @"\*");
      if (!ignoreCharsList.Contains('^')) text = text.Replace(@"^", @"\^");
      if (!ignoreCharsList.Contains('$')) text = text.Replace(@"$", @"\$");
      if (!ignoreCharsList.Contains('(')) text = text.Replace(@"(", @"\(");
      if (!ignoreCharsList.Contains(')')) text = text.Replace(@")", @"\)");
      if (!ignoreCharsList.Contains('[')) text = text.Replace(@"[", @"\[");
      if (!ignoreCharsList.Contains(']')) text = text.Replace(@"]", @"\]");
      if (!ignoreCharsList.Contains('{')) text = text.Replace(@"{", @"\{");
      if (!ignoreCharsList.Contains('}')) text = text.Replace(@"}", @"\}");
      if (!ignoreCharsList.Contains('|')) text = text.Replace(@"|", @"\|");
      return text;
    }
  }
}
