/*
 * Replaces #zple(name) macros in a text with values from a dictionary passed to the constructor,
 * then normalizes the result. A null dictionary acts as an empty one, and names not found in it
 * are replaced by empty text.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Macros;
using NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Dom;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.InlineLayoutEditing;

public sealed class InlineLayoutEditingJsonValueExpander
{
	private readonly Dictionary<string, object> _allValues;

	/// <summary>
	/// Matches #zple(name) or #zple('name'), with optional spaces. Group 1 holds the name without
	/// quotes, e.g. "#zple( 'color' )" gives color.
	/// </summary>
	private static Regex Rx { get; } = new Regex("#zple\\(\\s*\\'?([^'\\)]+?)\\'?\\s*\\)");

	private const string Searchpattern = "#zple\\(\\s*\\'?([^'\\)]+)\\'?\\s*\\)";

	public InlineLayoutEditingJsonValueExpander(Dictionary<string, object> allValues)
	{
		_allValues = allValues ?? new Dictionary<string, object>();
	}

	private static bool doesContainZpleMacros(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return false;
		}

		return text.Contains("#zple(");
	}

	public string Replace(string input)
	{
		if (!doesContainZpleMacros(input))
		{
			return input;
		}

		string text = input;
		MatchCollection matchCollection = Rx.Matches(text ?? string.Empty);
		foreach (Match item in matchCollection)
		{
			List<Group> effectiveMatchGroups = item.GetEffectiveMatchGroups();
			string name = effectiveMatchGroups[1].Value;
			object value = getValue(name) ?? string.Empty;
			// String.Replace swaps every copy of the match text at once, so later identical
			// matches find nothing left to replace.
			text = text?.Replace(item.Value, WebArticleScriptObjectTypeHelper.GetAsRealType(value).ToStringIntelligent());
		}

		return RenderingTextMacrosNew.Normalize(text);
	}

	private object getValue(string name)
	{
		return _allValues.TryGetValue(name, out var value) ? value : null;
	}
}
