using System;
using System.IO;
using System.Text.RegularExpressions;
using NorvoFen.RuntimeBase.Code.Collections;


namespace NorvoFen.RuntimeBase.Code.Sys
{
	public class StyleSheet
	{
		public void LoadFromString(string source)
		{
			string temp = source;
			// remove all remarks
			temp = Regex.Replace(
				temp,
				@"/\*.*?\*/",
				string.Empty,
				RegexOptions.Singleline);
			// remove whitespace and line breaks around semicolons
			temp = Regex.Replace(
				temp,
				@"\s*;\s*",
				";",
				RegexOptions.Singleline);
			// Example: 'a { color:red ; }' becomes 'a { color:red;}', which splits into 'a {
			// color:red;' and an empty chunk; the empty one has no '{' and is skipped, and the
			// other yields key 'a' and value 'color:red;'.
			string[] lines = temp.Split('}');
			foreach (string line in lines)
			{
				int splitPos = line.IndexOf('{');
				if (splitPos >= 0)
				{
					string key = line.Substring(0, splitPos);
					string value = line.Substring(splitPos);
					key = key.Trim();
					key = key.Trim(new char[]{'{', '}'});
					key = key.Trim();
					value = value.Trim();
					value = value.Trim(new char[]{'{', '}'});
					value = value.Trim();
					_elements[key] = value;
				}
			}
		}

		public void LoadFromFile(FileInfo cssFilePath)
		{
			// A missing file is ignored and leaves the map unchanged.
			if (cssFilePath.Exists)
			{
				using (StreamReader textReader = cssFilePath.OpenText())
				{
					string styleSheetString = textReader.ReadToEnd();
					LoadFromString(styleSheetString);
				}
			}
		}

		public override string ToString()
		{
			string result = string.Empty;
			foreach (string key in _elements.Keys)
			{
				string line = key;
				string val = _elements[key];
				string writeLine =
					string.Format(
						"{0}\r\n{{\r\n{1}\r\n}}\r\n\r\n",
						line,
						FormatValue(val));
				result = result + writeLine;
			}
			// Removes the blank lines after the last block.
			result = result.Trim();

			return result;
		}

		private static string FormatValue(string value)
		{
			string result = value;
			result = result.Replace("\r\n", string.Empty);
			result = result.Replace("\r", string.Empty);
			result = result.Replace("\n", string.Empty);
			// Puts each declaration on its own tab-indented line; the Trim then drops the break
			// after the last one, so 'color:red;' ends up as a tab followed by 'color:red;'.
			result = result.Replace(";", ";\r\n\t");
			result = result.Trim();
			result = "\t" + result;
			return result;
		}

		private readonly StringStringDictionary _elements = new StringStringDictionary();
	}
}
