/*
 * Handler signature taking a sender and LayoutUserItemDefinitionValueChangedEventArgs.
 */
namespace NorvoFen.RuntimeBusinessLogic.Template.Layouts
{
	public delegate void LayoutUserItemDefinitionValueChangedEventHandler(object sender, LayoutUserItemDefinitionValueChangedEventArgs args);
}
