/*
 * Context in which a web page value is computed: GUI or object.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

public enum WebPageValueCalculationContext
{
	Gui,
   Object
}
