/*
 * Expands value macros in a text by looking up text templates through one TextTemplateManager per
 * call. Macros that carry a default are replaced first, and the default is used when no template
 * is found. Plain macros follow and become empty when their template is missing. Each value goes
 * through FormatValue, and the final text goes through Normalize.
 */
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

	public static string ExandValMacros(ScopedTemplateContentReadController readController, string rule)
	{
		if (!DoesContainValMacros(rule))
		{
			// Text without value macros is returned unchanged.
			return rule;
		}

		string text = rule;
		TextTemplateManager textTemplateManager = new TextTemplateManager(readController);
		foreach (Match item in RenderingTextMacrosNew.OptionalRx.Matches(text ?? string.Empty))
		{
			List<Group> effectiveMatchGroups = item.GetEffectiveMatchGroups();
			string templateName = effectiveMatchGroups[1].Value;
			string defaultValue = effectiveMatchGroups[2].Value;
			TextTemplate textTemplate = textTemplateManager.GetTextTemplate(templateName);
			string replacement = textTemplate == null ? defaultValue : textTemplate.Value;
			text = text.Replace(item.Value, RenderingTextMacrosNew.FormatValue(replacement));
		}

		// This second pass scans the text as already rewritten by the first pass, not the original
		// rule.
		foreach (Match item in RenderingTextMacrosNew.Rx.Matches(text ?? string.Empty))
		{
			string templateName = item.GetEffectiveMatchGroups()[1].Value;
			TextTemplate textTemplate = textTemplateManager.GetTextTemplate(templateName);
			string replacement = textTemplate == null ? string.Empty : textTemplate.Value;
			// Replace swaps every copy of the macro text, so repeated identical macros are
			// resolved once.
			text = text.Replace(item.Value, RenderingTextMacrosNew.FormatValue(replacement));
		}

		return RenderingTextMacrosNew.Normalize(text);
	}
}
