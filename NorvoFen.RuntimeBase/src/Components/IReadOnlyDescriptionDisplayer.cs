/*
 * Shows a description text with a title in a message box.
 */
namespace NorvoFen.RuntimeBase.Components;

public interface IReadOnlyDescriptionDisplayer
{
    void ShowDescriptionMessageBox(string description, string title);
}
