using System;
using System.Windows.Forms;

namespace SolsaRel.Skinning.CustomTextEdit.Normal
{
  /// <summary>
  /// Preserving focus.
  ///   </summary>
  internal sealed class FocusPreserver : IDisposable
  {
    /// <summary>
    /// Control whose focus is restored.
    /// </summary>
    private readonly Control _c;
    /// <summary>
    /// Whether the control had focus; only then is it selected and focused again.
    /// </summary>
    private readonly bool _focused;
    /// <summary>
    /// Without a form, the active control is neither saved nor restored.
    /// </summary>
    private readonly Form _form;
    private Control _prevActive;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="c">Control to be preserved after being set to visible.</param>
    public FocusPreserver(Control c)
    {
    }

    #region IDisposable Members
    void IDisposable.Dispose()
    {
    }

    #endregion

    #region Implementation
    /// <summary>
    /// Get currently fucused control.
    /// </summary>
    private void preserve()
    {
      if (_form != null)
      {
        _prevActive = _form.ActiveControl;
      }
    }

    /// <summary>
    /// Restore focus.
    /// </summary>
    private void restore()
    {
      if (_form != null)
      {
        // The active control is restored before the preserved control takes focus, so the control
        // wins when both apply.
        _form.ActiveControl = _prevActive;
      }
      if (_focused)
      {
        _c.Select();
        _c.Focus();
      }
    }
    #endregion
  }
}
