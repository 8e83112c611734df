/*
 * After normal click handling, passes a clicked link's string data to the host's ShellExecute;
 * other link data is ignored.
 */
using System.Windows.Forms;
using NorvoFen.RuntimeBusinessLogic.AppHost;

namespace NorvoFen.RuntimeGui.UI.Extended
{
  public class ExtendedLinkLabel : LinkLabel
  {
    protected override void OnLinkClicked (LinkLabelLinkClickedEventArgs e)
    {
      base.OnLinkClicked (e);

      if (e.Link != null && e.Link.LinkData is string)
      {
        Host.Current.ShellExecute (e.Link.LinkData as string);
      }
    }
  }
}
