/*
 * Sets the project settings key under which the base class stores the fonts a project actually
 * uses.
 */
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Usage;

public sealed class ActuallyUsedFontsController : BaseUsedFontsController
{
	protected override string Key => "actuallyUsedWebFonts";

	public ActuallyUsedFontsController(WebProject webProject)
		: base(webProject)
	{
	}
}
