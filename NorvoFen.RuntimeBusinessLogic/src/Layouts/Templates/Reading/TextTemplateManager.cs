/*
 * Looks up a text template by name, ignoring case, in the controller's merged list. It returns
 * null when no template matches or the controller is null.
 */
using System.Diagnostics;
using System.Linq;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Reading;

public class TextTemplateManager
{
	private ScopedTemplateContentReadController contentProvider;

	public TextTemplateManager(ScopedTemplateContentReadController contentProvider)
	{
		this.contentProvider = contentProvider;
	}

	public TextTemplate GetTextTemplate(string name)
	{
		var result =
			contentProvider?.ReadAllTextTemplates()?.FirstOrDefault(item => item.Name.EqualsNoCase(name));
		return result;
	}
}

[DebuggerDisplay("{Name} = {Value}")]
public sealed class TextTemplate
{
	public string Name
	{
		get;
		set;
	}

	public string Value
	{
		get;
		set;
	}
}
