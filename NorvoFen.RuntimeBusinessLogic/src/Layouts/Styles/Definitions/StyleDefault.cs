/*
 * Holds one style default entry made of an optional name and a JSON value. When no name was given,
 * the value's text stands in for it. Name shortens that text to 96 characters with an ellipsis
 * marker for display, while NameFull keeps it whole. Both return an empty string when neither a
 * name nor a value text exists.
 */
using System.Diagnostics;
using Newtonsoft.Json.Linq;
using Ralvenor.VoyagerLibrary.Tools.Text;
using NorvoFen.RuntimeBase.Sys.Json;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions;

[DebuggerDisplay("{" + nameof(DebuggerInfo) + "}")]
public sealed class StyleDefault
{
	private string? bee;

	public StyleDefault(string? name, JToken? value)
	{
		bee = name;
		Value = value;
	}

	public string Name
	{
		get
		{
			if (!string.IsNullOrEmpty(bee))
			{
				return bee;
			}

			var valueString = Value?.ToString();
			if (string.IsNullOrEmpty(valueString))
			{
				return string.Empty;
			}

			// This fallback is also what name lookups in StyleDefaultHelper compare against, so an
			// unnamed default matches only by its own shortened value text.
			return valueString.SubstringIntelligent(96, "…");
		}
	}

	internal string NameFull
	{
		get
		{
			if (!string.IsNullOrEmpty(bee))
			{
				return bee;
			}

			var valueString = Value?.ToString();
			if (!string.IsNullOrEmpty(valueString))
			{
				return valueString;
			}

			return string.Empty;
		}
	}

	public JToken? Value { get; }

	private string DebuggerInfo
	{
		get
		{
			var name = Name;
			var val = Value;
			if (name is null)
			{
				if (val is null)
				{
					return "(null)";
				}

				return val.ToString();
			}

			return val is null ? name : $"„{name}“ = „{val}“";
		}
	}
}
