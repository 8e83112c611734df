/*
 * Handler signature taking the sender and the value-change event arguments.
 */
namespace NorvoFen.RuntimeBusinessLogic.Template.Layouts.UserItems
{
    public delegate void LayoutUserItemDefinitionValueChangedEventHandler(object sender, LayoutUserItemDefinitionValueChangedEventArgs args);
}
