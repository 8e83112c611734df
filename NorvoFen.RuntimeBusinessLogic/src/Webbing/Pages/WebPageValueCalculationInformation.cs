/*
 * Bundles the target page with the calculation context that Sanitize consults.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.Pages
{
public class WebPageValueCalculationInformation
{
	public WebPage ElementToEdit {
		get;
		set;
	}

	public WebPageValueCalculationContext CalculationContext {
		get;
		set;
	}
}
}
