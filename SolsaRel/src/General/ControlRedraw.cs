using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace SolsaRel.General
{
  public static class ControlRedrawExtensions
  {
    [DllImport("user32.dll", EntryPoint = "SendMessage")]
    private static extern int SendMessage(
        nint hWnd, // handle to destination window 
        int wMsg,  // message 
        bool wParam,  // first message parameter 
        int lParam    // second message parameter 
        );

    /// <summary>
    /// WM_SETREDRAW: a false wParam stops the window repainting and a true one lets it repaint
    /// again.
    /// </summary>
    private const int WMSetredraw = 0x000B;

    public static void SuspendDrawing(this Control parent)
    {
      SendMessage(parent.Handle, WMSetredraw, false, 0);
    }

    public static void ResumeDrawing(this Control parent)
    {
      SendMessage(parent.Handle, WMSetredraw, true, 0);
      // Changes made while redraw was off were never painted, so the control is repainted at once.
      parent.Refresh();
    }

  }

  /// <summary>
  /// Redraw stays off from construction until the instance is disposed or finalized. With enabled
  /// false, nothing is paused or resumed.
  /// </summary>
  public sealed class ControlRedrawPauser : System.IDisposable
  {
    private readonly bool _enabled;
    private readonly System.Windows.Forms.Control _parent;
    private bool _released;

    /// <summary>
    /// Creates instance of the class. Instance must be disposed.
    /// </summary>
    public ControlRedrawPauser(
      System.Windows.Forms.Control parent, bool enabled = true
      )
    {
      _enabled = enabled;
      if (enabled)
      {
        _parent = parent;
        _parent.SuspendDrawing();
      }
    }

    void System.IDisposable.Dispose()
    {
      release();
      System.GC.SuppressFinalize(this);
    }

    ~ControlRedrawPauser()
    {
      // The finalizer runs on its own thread, so the release is posted to the control's UI thread.
      if (_enabled && !_released && _parent.IsHandleCreated)
      {
        try
        {
          _parent.BeginInvoke(new System.Action(release));
        }
        catch (System.InvalidOperationException)
        {
        }
      }
    }

    private void release()
    {
      if (!_released && _enabled)
      {
        // Set before resuming so that Dispose and the finalizer together resume drawing only once.
        _released = true;
        System.Windows.Forms.Application.DoEvents();
        _parent.ResumeDrawing();
        System.Windows.Forms.Application.DoEvents();
      }
    }
  }

}
