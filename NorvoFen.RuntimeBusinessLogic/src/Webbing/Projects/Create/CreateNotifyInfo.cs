/*
 * Carries two optional pieces of text, a progress text and a footer text, with no behaviour of its
 * own.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Create;

public class CreateNotifyInfo
{
    public string? ProgressText { get; set; }
    public string? FooterText { get; set; }
}
