/*
 * Keeps CSS as a map from selector text to declaration text. LoadFromString or LoadFromFile fill
 * the map, and ToString writes it back one block per rule, with each declaration on its own
 * tab-indented line. StringWriterWithEncoding reports the encoding passed to its constructor
 * instead of the StringWriter default.
 */
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using NorvoFen.CommonInterfaces;

namespace NorvoFen.RuntimeBase.Sys;

public class StringWriterWithEncoding : StringWriter
{
    public StringWriterWithEncoding(Encoding encoding)
    {
        Encoding = encoding;
    }

    public override Encoding Encoding { get; }
}

public class StyleSheet
{
    private readonly StringStringDictionary _elements = new();

    /// <summary>
    /// Comments are removed and spaces around ';' are squeezed out. The text is then split on '}'
    /// and each piece at its first '{', so "a { color: red ; }" stores "color: red;" under "a".
    /// Pieces without a '{' are skipped.
    /// </summary>
    public void LoadFromString(string source)
    {
        var strippedcss = Regex.Replace(source, @"/\*.*?\*/", string.Empty, RegexOptions.Singleline);
        var cssreplace = Regex.Replace(strippedcss, @"\s*;\s*", ";", RegexOptions.Singleline);
        var list = cssreplace.Split('}');
        foreach (var item in list)
        {
            var pos = item.IndexOf('{');
            if (pos < 0) continue;
            var key = item[..pos];
            var value = item[pos..];

            key = key.Trim();
            key = key.Trim('{', '}');
            key = key.Trim();

            value = value.Trim();
            value = value.Trim('{', '}');
            value = value.Trim();

            _elements[key] = value;
        }
    }

    public void LoadFromFile(FileInfo cssFilePath)
    {
        // A missing file leaves the sheet unchanged and raises no error.
        if (!cssFilePath.Exists) return;
        using var fileStream = new FileStream(cssFilePath.FullName, FileMode.Open, FileAccess.Read, FileShare.Read);
        using var reader = new StreamReader(fileStream);
        var source = reader.ReadToEnd();
        LoadFromString(source);
    }

    public override string ToString()
    {
        var result = string.Empty;

        foreach (var str in _elements.Keys)
        {
            var key = str;
            var value = _elements[str];
            var item = key + "\r\n{\r\n" + formatValue(value) + "\r\n}\r\n\r\n";
            result += item;
        }

        return result.Trim();
    }

    /// <summary>
    /// Line breaks are dropped and a newline plus tab follows each ';', so "x:1;y:2;" becomes
    /// "\tx:1;\r\n\ty:2;" once the trailing tab is trimmed.
    /// </summary>
    private static string formatValue(string value)
    {
        var result = value;
        result = result.Replace("\r\n", string.Empty);
        result = result.Replace("\r", string.Empty);
        result = result.Replace("\n", string.Empty);
        result = result.Replace(";", ";\r\n\t");
        result = result.Trim();
        result = "\t" + result;
        return result;
    }
}
