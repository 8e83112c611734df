/*
 * Implements the z: extension functions. ImporterCustomXsltContext creates an instance per
 * resolved call, and Invoke dispatches on the stored name. The first argument is turned into a
 * string by getStringFromInvokeArgument, which unwraps node-sets, and the second by
 * Convert.ToString. The case-insensitive comparisons use the current culture, while lower-case
 * uses the invariant culture.
 */
using System;
using System.Text.RegularExpressions;
using System.Xml.Xsl;
using System.Xml.XPath;

namespace NorvoFen.RuntimeBase.Sys.Xslt;

public sealed class XPathExtensionFunctions : IXsltContextFunction
{
    public XPathExtensionFunctions(int minArgs, int maxArgs, XPathResultType returnType, XPathResultType[] argTypes, string functionName)
    {
        this.functionName = functionName;
        ArgTypes = argTypes;
        Maxargs = maxArgs;
        Minargs = minArgs;
        ReturnType = returnType;
    }

    private static bool isEmpty(string s)
    {
        // Whitespace-only strings count as empty, just as in IsNodeEmpty.
        return string.IsNullOrEmpty(s) || !(s.Trim().Length > 0);
    }

    private static bool isNonEmpty(string s)
    {
        return !isEmpty(s);
    }

    private static bool equalsCi(string str1, string str2)
    {
        return string.Equals(str1, str2, StringComparison.CurrentCultureIgnoreCase);
    }

    private static bool startsWithCi(string str1, string str2)
    {
        // A null subject gives false; a null prefix is treated as empty, so any non-null subject
        // matches.
        return str1?.StartsWith(str2 ?? string.Empty, StringComparison.CurrentCultureIgnoreCase) ?? false;
    }

    private static string lowerCase(string s)
    {
        return s?.ToLowerInvariant();
    }

    private static bool containsCi(string str1, string str2)
    {
        // For a null subject the lifted comparison null >= 0 is false.
        return str1?.IndexOf(str2 ?? string.Empty, StringComparison.CurrentCultureIgnoreCase) >= 0;
    }

    private static bool isRegexMatch(string str, string pattern)
    {
        // A null or empty subject gives false before the regex runs; the pattern is matched
        // case-insensitively.
        return !string.IsNullOrEmpty(str) && Regex.IsMatch(str, pattern ?? string.Empty, RegexOptions.IgnoreCase);
    }

    public int Maxargs { get; }

    public int Minargs { get; }

    public XPathResultType ReturnType { get; }

    public XPathResultType[] ArgTypes { get; }

    public object Invoke(XsltContext xsltContext, object[] args, XPathNavigator docContext)
    {
        object result;
        switch (functionName)
        {
            case "is-empty":
                result = isEmpty(getStringFromInvokeArgument(args[0]));
                break;
            case "is-non-empty":
                result = isNonEmpty(getStringFromInvokeArgument(args[0]));
                break;
            case "equals-ci":
                // The second argument is converted directly, so it serves as a literal string,
                // such as the quoted name spliced in by RemoveNodesOfName.
                result = equalsCi(getStringFromInvokeArgument(args[0]), Convert.ToString(args[1]));
                break;
            case "starts-with-ci":
                result = startsWithCi(getStringFromInvokeArgument(args[0]), Convert.ToString(args[1]));
                break;
            case "lower-case":
                result = lowerCase(getStringFromInvokeArgument(args[0])) ?? string.Empty;
                break;
            case "contains-ci":
                result = containsCi(getStringFromInvokeArgument(args[0]), Convert.ToString(args[1]));
                break;
            case "is-regex-match":
                result = isRegexMatch(getStringFromInvokeArgument(args[0]), Convert.ToString(args[1]));
                break;
            default:
                // An unrecognized name returns a bare object rather than throwing.
                result = new object();
                break;
        }

        return result;
    }

    /// <summary>
    /// A node-set gives the string value of its first node, and an empty set gives "". A null gives
    /// null, and other values go through Convert.ToString, so true becomes "True".
    /// </summary>
    private static string getStringFromInvokeArgument(object v)
    {
        if (v == null)
            return null;
        var i = v as XPathNodeIterator;
        if (i == null)
        {
            return Convert.ToString(v);
        }
        foreach (var n in i)
        {
            return ((XPathNavigator)n).Value;
        }

        return string.Empty;
    }

    private string functionName;
}
