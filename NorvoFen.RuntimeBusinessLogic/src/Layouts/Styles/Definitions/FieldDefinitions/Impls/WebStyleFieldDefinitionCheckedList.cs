/*
 * Describes a multi-line checked-list style field whose settings live as strings in
 * DynamicSettings. The editor supplies ListValues as text with one entry per line. The setter
 * normalizes the line breaks and stores the entries joined by ValuesDefaultHelper.PairsSeparator.
 * Values then splits the stored text into display and value pairs separated by "|". MultiSelect
 * and Separator are further string-backed settings.
 */
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls;

public sealed class WebStyleFieldDefinitionCheckedList : WebStyleFieldDefinitionBaseMultiLine
{
	public WebStyleFieldDefinitionCheckedList(IArticleStyleLike style)
		: base(StyleFieldType.CheckedList, style)
	{
	}

	public bool MultiSelect
	{
		get => ConvertHelper.ToBoolean(DynamicSettings["multiSelect"]);
		set => DynamicSettings["multiSelect"] = value.ToString();
	}

	/// <summary>
	/// A missing or empty setting reads back as ";". The setter trims the value and stores null as
	/// an empty string, so assigning null or blanks also yields ";" on the next read.
	/// </summary>
	public string Separator
	{
		get
		{
			var raw = DynamicSettings["separator"];
			if (!string.IsNullOrEmpty(raw))
			{
				return raw;
			}

			return ";";
		}
		set => DynamicSettings["separator"] = (value ?? string.Empty).Trim();
	}

	/// <summary>
	/// The getter never returns null: a missing setting becomes an empty string, which splits into
	/// zero entries, and empty lines are dropped.
	/// </summary>
	private IList<string>? RawValues
	{
		get
		{
			var val = ConvertHelper.ToString(DynamicSettings["values"], string.Empty);

			var parts = val.Split(new[] { ValuesDefaultHelper.PairsSeparator }, StringSplitOptions.RemoveEmptyEntries);

			return parts;
		}
		set => DynamicSettings["Values"] = value == null ? string.Empty : string.Join(ValuesDefaultHelper.PairsSeparator, value);
	}

	/// <summary>
	/// Each raw entry becomes a pair built from the text before and after the first "|". For
	/// example "Red|r" gives ("Red", "r") and "Red" gives ("Red", "Red"). "|b" gives ("b", "b"),
	/// and a lone "|" splits into nothing and is kept as ("|", "|").
	/// </summary>
	public IEnumerable<Tuple<string, string>> Values
	{
		get
		{
			var lst = new List<NorvoFen.RuntimeBase.Collections.MyTuple<string, string>>();

			if (RawValues != null)
			{
				foreach (var value in RawValues)
				{
					if (!string.IsNullOrEmpty(value) && value.Contains(ValuesDefaultHelper.PairSeparator))
					{
						var parts = value.Trim().Split([ValuesDefaultHelper.PairSeparator], StringSplitOptions.RemoveEmptyEntries);

						switch (parts.Length)
						{
							case 0:
								lst.Add(new(value, value));
								break;

							case 1:
								lst.Add(new(parts[0].Trim(), parts[0].Trim()));
								break;
							default:
								lst.Add(new(parts[0].Trim(), parts[1].Trim()));
								break;
						}
					}
					else
					{
						lst.Add(new(value, value));
					}
				}
			}

			return lst.ToArray();
		}
	}

	/// <summary>
	/// The getter returns null rather than an empty string when there are no entries, and otherwise
	/// joins them with Environment.NewLine.
	/// </summary>
	public override string? ListValues
	{
		get
		{
			var thisRawValues = RawValues;
			if (thisRawValues == null)
			{
				return null;
			}

			var arr = thisRawValues.ToArray();
			if (!arr.Any())
			{
				return null;
			}

			return string.Join(Environment.NewLine, arr);
		}
		set
		{
			// A null value clears the list by storing an empty string.
			if (value == null)
			{
				RawValues = Array.Empty<string>();
				return;
			}

			// CRLF and lone CR both become LF. The two passes over "\n\n" each halve a run of
			// blank lines, so "a\r\n\r\nb" becomes "a\nb" and stores the entries ["a", "b"].
			var preClean = value;
			preClean = preClean.Replace("\r\n", "\n");
			preClean = preClean.Replace("\r", "\n");
			preClean = preClean.Replace("\n\n", "\n");
			preClean = preClean.Replace("\n\n", "\n");
			RawValues = preClean.Split('\n');
		}
	}

	public override bool IsHtmlFieldType => false;
	public override StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider => new StyleFieldDefinitionPropertyGridProviderCheckedList(this);

	public override string FormatString(object fieldValue, WebProject webProject) => ConvertHelper.ToString(fieldValue) ?? string.Empty;
}
