/*
 * Shows a screenshot of a control's client area in a picture box laid over the control until the
 * freeze is released. Freeze and Unfreeze keep a nesting count. Only the first Freeze runs the
 * start action, captures the image and adds the overlay. Only the release that brings the count to
 * zero runs the end action and disposes the picture box. Disposing forces the count to zero, so a
 * using block ends every nested freeze at once.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Ralvenor.EnterpriseLibrary.Logging;

namespace NorvoFen.RuntimeGui.Code
{
  public class ControlFreezer : IDisposable
  {
    private readonly Control _control;
    /// <summary>
    /// Nesting depth of Freeze calls; zero means not frozen, and Unfreeze never takes it below
    /// zero.
    /// </summary>
    private int _freezeCount;
    private PictureBox _pictureBox;
    private readonly SimpleAction _startAction;
    private readonly SimpleAction _endAction;

    public ControlFreezer (Control control) : this (control, true, null, null)
    {
    }

    public ControlFreezer (Control control, bool freezeIt) : this (control, freezeIt, null, null)
    {
    }

    public ControlFreezer (Control control, SimpleAction startAction, SimpleAction endAction) : this (control, true, startAction, endAction)
    {
    }

    public ControlFreezer (Control control, SimpleAction endAction) : this (control, true, null, endAction)
    {
    }

    public ControlFreezer (Control control, bool freezeIt, SimpleAction startAction, SimpleAction endAction)
    {
      _control = control;
      _startAction = startAction;
      _endAction = endAction;
      if (freezeIt)
      {
        Freeze ();
      }
    }

    public bool IsFrozen
    {
      get { return _freezeCount > 0; }
    }

    void IDisposable.Dispose ()
    {
      Unfreeze (true);
    }

    public void Freeze ()
    {
      // Only the outermost call does work: two Freeze calls leave the count at 2 with a single
      // overlay.
      if (++_freezeCount == 1)
      {
        if (_startAction != null)
        {
          _startAction ();
        }

        _pictureBox = new PictureBox { SizeMode = PictureBoxSizeMode.AutoSize };
        var bounds = _control.ClientRectangle;

        using (var bmp = _control.CreateGraphics ())
        {
          // The bitmap is sized to the client area and created compatible with the control's
          // graphics.
          _pictureBox.Image = new Bitmap (bounds.Width, bounds.Height, bmp);
        }

        using (var graphics = Graphics.FromImage (_pictureBox.Image))
        {
          try
          {
            graphics.CopyFromScreen (_control.PointToScreen (new Point (bounds.Left, bounds.Top)), new Point (0, 0), new Size (bounds.Width, bounds.Height));
          }
          catch (System.ComponentModel.Win32Exception e)
          {
            LogCentral.Current.LogWarn("Ignoring Win32Exception while freezing control. This happens most likely during an active screen saver.", e);
          }
        }

        _control.Controls.Add (_pictureBox);
        // Brought to the front so the snapshot covers the control's other children.
        _pictureBox.BringToFront ();
      }
    }

    public void Unfreeze (bool force)
    {
      if (_freezeCount == 0)
      {
        return;
      }

      --_freezeCount;

      // Force drops every level at once: with a count of 3, Unfreeze(true) goes straight to 0 and
      // releases the overlay.
      if (force)
      {
        _freezeCount = 0;
      }

      if (_freezeCount <= 0)
      {
        if (_endAction != null)
        {
          _endAction();
        }

        if (_pictureBox != null)
        {
          _pictureBox.Controls.Remove (_pictureBox);
          _pictureBox.Dispose ();
          _pictureBox = null;
        }
      }
    }

    public delegate void SimpleAction ();
  }
}
