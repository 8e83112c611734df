using System.Collections.Generic;
using System.Text.RegularExpressions;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.Layouts.Templates;
using NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Reading;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
using NorvoFen.RuntimeBusinessLogic.Rendering.Macros;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.InlineLayoutEditing;

public static class LayoutValExpansionHelper
{
	public static bool DoesContainValMacros(string rule)
	{
		return RenderingTextMacrosNew.DoesContainValMacros(rule);
	}

	/// <summary>
	/// Optional macros with a default are expanded first, and plain macros after them. An optional
	/// macro whose template is missing falls back to its group 2 default, while a plain one becomes
	/// empty.
	/// </summary>
	public static string ExandValMacros(ScopedTemplateContentReadController readController, string rule)
	{
		if (!DoesContainValMacros(rule))
		{
			return rule;
		}

		string text = rule;
		TextTemplateManager textTemplateManager = new TextTemplateManager(readController);
		foreach (Match item in RenderingTextMacrosNew.OptionalRx.Matches(text ?? string.Empty))
		{
			List<Group> effectiveMatchGroups = item.GetEffectiveMatchGroups();
			string value = effectiveMatchGroups[1].Value;
			string value2 = effectiveMatchGroups[2].Value;
			TextTemplate textTemplate = textTemplateManager.GetTextTemplate(value);
			string value3 = textTemplate == null ? value2 : textTemplate.Value;
			text = text.Replace(item.Value, RenderingTextMacrosNew.FormatValue(value3));
		}

		// Matching is done again on the text from the first pass, so it sees the values that pass
		// put in.
		foreach (Match item2 in RenderingTextMacrosNew.Rx.Matches(text ?? string.Empty))
		{
			string value4 = item2.GetEffectiveMatchGroups()[1].Value;
			TextTemplate textTemplate2 = textTemplateManager.GetTextTemplate(value4);
			string value5 = textTemplate2 == null ? string.Empty : textTemplate2.Value;
			text = text.Replace(item2.Value, RenderingTextMacrosNew.FormatValue(value5));
		}

		return RenderingTextMacrosNew.Normalize(text);
	}
}
