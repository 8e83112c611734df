/*
 * Runs a modal progress dialog around a BackgroundWorkerLongProgress, with a marquee bar, a status
 * label that grows the window to fit its text, and an optional cancel button. The constructor
 * records the layout measurements and gives the worker a back reference to the form. Load restores
 * the size, centers the window and sets whether it stays on top. Shown closes the dialog at once
 * when the worker is no longer busy. Text updates from any thread are marshalled onto the UI
 * thread, or deferred until Load when no window handle exists yet. Cancel requests flow through
 * the button click, FormClosing and a guard timer that force-closes the dialog if the worker does
 * not finish in time.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using SolsaRel;
using SolsaRel.General.TextMeasurement;
using SolsaRel.General.UIUpdating;
using SolsaRel.Skinning.CustomButton.Normal;
using SolsaRel.Skinning.CustomForm;
using SolsaRel.Skinning.CustomLabelEdit;
using SolsaRel.Skinning.CustomPanel;
using SolsaRel.Skinning.CustomProgressBar.DarkerMarquee;
using SolsaRel.Specialized.MessageBox;
using SolsaRel.SkinningConfiguration;
using Resources = NorvoFen.RuntimeGui.Properties.Resources;

namespace NorvoFen.RuntimeGui.Progress
{
  public class BackgroundWorkerLongProgressForm : DevExpressXtraFormBase
  {
    #region Private Fields

    /// <summary>
    /// Display options read in several places: whether the window may move, whether it has a close
    /// button, whether the label renders HTML, and where hyperlink clicks go.
    /// </summary>
    private readonly BackgroundWorkerLongProgressGuiParameters _information;

    /// <summary>
    /// Captured right after InitializeComponent and restored in Load; HideText shrinks it so the
    /// restore keeps the smaller height.
    /// </summary>
    private Size _initialClientSize;

    private bool _cancelClicked;

    private int _initialProgressBarRight;

    private int _initialProgressBarWidth;

    /// <summary>
    /// Width the bar would take if it reached the cancel button's right edge; with the designer
    /// positions this is 153 + 93 - 15 = 231.
    /// </summary>
    private int _fullProgressBarWidth;

    private MyDarkerMarqueeProgressBarControl ProgressBarControl;

    private MyLabelControl textControl;

    private MySimpleButton CmdCancel;

    /// <summary>
    /// Cleared by coreDisableCancelButton; while it is false, FormClosing refuses every close as
    /// long as the worker is busy.
    /// </summary>
    private bool _cancelPossible = true;

    /// <summary>
    /// Set by HideText so that adjustSize no longer grows the window for text that is not shown.
    /// </summary>
    private bool _wasHidden;

    /// <summary>
    /// Set when text arrives before the handle exists; Load then performs the deferred adjustSize
    /// once and clears it.
    /// </summary>
    private bool _needAdjustSize;

    /// <summary>
    /// Horizontal gap between the bar and the cancel button, captured once; with the designer
    /// positions it is 153 - (15 + 124) = 14.
    /// </summary>
    private readonly int _delta;

    /// <summary>
    /// When true, Shown closes the dialog immediately if the worker is not busy at that moment.
    /// </summary>
    internal bool AllowAutoCloseOnShown { get; set; } = true;

    /// <summary>
    /// Five-second guard started by the first cancel click; its Tick force-closes the dialog, and
    /// afterwards the field is null.
    /// </summary>
    private System.Windows.Forms.Timer cancelGuardTimer;

    private MyPanelControl panelControl1;

    private FormBottomPanel formBottomPanel1;

    private FormTopHorizontalLine formTopHorizontalLine1;

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    #endregion

    #region c'tor, Show(), Close()

    /// <summary>
    /// This panel shows a BackgroundWorkerRunner object and optionally allows to cancel and/or close the windows.
    /// </summary>
    /// <param name="bw"></param>
    /// <param name="information"></param>
    public BackgroundWorkerLongProgressForm(BackgroundWorkerLongProgress bw, BackgroundWorkerLongProgressGuiParameters information)
    {
      _information = information;

      Trace.TraceInformation("[BackgroundWorkerLongProgress] Started c'tor BackgroundWorkerLongProgressForm.");
      Trace.TraceInformation("[BackgroundWorkerLongProgress] [----------");
      Trace.TraceInformation("[BackgroundWorkerLongProgress] Call stack:");
      Trace.TraceInformation("[BackgroundWorkerLongProgress] " + Environment.StackTrace);
      Trace.TraceInformation("[BackgroundWorkerLongProgress] ----------]");
      // The finally block still writes the closing trace line if InitializeComponent or the
      // measurements throw.
      try
      {
        InitializeComponent();

        // In design mode nothing is measured and BackgroundWorker stays null, so members that use
        // it must not run there.
        if (!DesignModeHelper.IsDesignMode)
        {
          // Remember
          _initialClientSize = base.ClientSize;
          _initialProgressBarRight = ProgressBarControl.Right;
          _initialProgressBarWidth = ProgressBarControl.Width;
          _fullProgressBarWidth = CmdCancel.Right - ProgressBarControl.Left;
          _delta = CmdCancel.Left - ProgressBarControl.Right;

          // Setup background worker. This doesn't start it yet
          BackgroundWorker = bw;

          // The worker gets a reference back to this form.
          BackgroundWorker.OwningForm = this;
        }
      }
      finally
      {
        Trace.TraceInformation("[BackgroundWorkerLongProgress] Finished c'tor BackgroundWorkerLongProgressForm.");
      }
    }

    /// <summary>
    /// Hides the base method with new, so the tracing runs only for calls made through this class's
    /// type, not through a Form reference.
    /// </summary>
    public new void ShowDialog()
    {
      Trace.TraceInformation("[BackgroundWorkerLongProgress] Started BackgroundWorkerLongProgressForm::ShowDialog().");
      try
      {
        base.ShowDialog();
      }
      finally
      {
        Trace.TraceInformation("[BackgroundWorkerLongProgress] Finished BackgroundWorkerLongProgressForm::ShowDialog().");
      }
    }

    public new void ShowDialog(IWin32Window owner)
    {
      Trace.TraceInformation("[BackgroundWorkerLongProgress] Started BackgroundWorkerLongProgressForm::ShowDialog(owner).");

      Trace.TraceInformation("[BackgroundWorkerLongProgress] [----------");
      Trace.TraceInformation("[BackgroundWorkerLongProgress] Call stack:");
      Trace.TraceInformation("[BackgroundWorkerLongProgress] " + Environment.StackTrace);
      Trace.TraceInformation("[BackgroundWorkerLongProgress] ----------]");

      try
      {
        base.ShowDialog(owner);
      }
      finally
      {
        Trace.TraceInformation("[BackgroundWorkerLongProgress] Finished BackgroundWorkerLongProgressForm::ShowDialog(owner).");
      }
    }

    /// <inheritdoc />
    public new void Close()
    {
      Trace.TraceInformation("[BackgroundWorkerLongProgress] Started BackgroundWorkerLongProgressForm::Close().");
      try
      {
        base.Close();
      }
      finally
      {
        Trace.TraceInformation("[BackgroundWorkerLongProgress] Finished BackgroundWorkerLongProgressForm::Close().");
      }
    }

    protected override void OnHandleCreated(EventArgs e)
    {
      Trace.TraceInformation("[BackgroundWorkerLongProgress] Started BackgroundWorkerLongProgressForm::OnHandleCreated(e).");
      try
      {
        base.OnHandleCreated(e);
      }
      finally
      {
        Trace.TraceInformation("[BackgroundWorkerLongProgress] Finished BackgroundWorkerLongProgressForm::OnHandleCreated(e).");
      }
    }


    /// <summary>
    /// Lays out the button and the bar from WorkerSupportsCancellation. With cancel supported, the
    /// bar ends _delta before the button: 153 - 14 - 15 = 124. Without it, the button is hidden and
    /// the bar reaches the button's right edge: 246 - 15 = 231.
    /// </summary>
    public override void DoUpdateUI(UpdateUIInformation information)
    {
      base.DoUpdateUI(information);

      if (BackgroundWorker.WorkerSupportsCancellation)
      {
        // Cancel possible
        ControlBox = _information.WindowHasCloseButton;
        CmdCancel.Visible = true;
        CmdCancel.DialogResult = DialogResult.Cancel;
        ProgressBarControl.Width = CmdCancel.Left - _delta - ProgressBarControl.Left;
      }
      else
      {
        // Cancel not possible
        ControlBox = false;
        CmdCancel.Visible = false;
        CmdCancel.DialogResult = DialogResult.None;
        ProgressBarControl.Width = CmdCancel.Right - ProgressBarControl.Left;
      }
    }

    #endregion

    #region Suppress default move (non-client move)

    /// <summary>
    /// Window messages are handled in the WndPorc method.
    /// </summary>
    /// <param name="message">Window message to process.</param>
    protected override void WndProc(ref Message message)
    {
      // While the window must stay in place, SC_MOVE system commands are swallowed here so they
      // never reach the default handler; every other message passes through.
      if (!_information.WindowIsMovable)
      {
        switch (message.Msg)
        {
          // System command, such as closed, size, move, and so forth.
          case Constants.WM_SYSCOMMAND:
            // The low four bits of wParam are masked off so that the comparison sees only the
            // command itself.
            switch (message.WParam.ToInt32() & 0xFFF0)
            {
              case Constants.SC_MOVE:
                return;
            }
            break;
        }
      }

      base.WndProc(ref message);
    }

    #endregion

    #region BackgroundWorker

    /// <summary>
    /// Assigned only in the constructor.
    /// </summary>
    private BackgroundWorkerLongProgress BackgroundWorker { get; }

    public object AsyncArgument { get; set; }

    #endregion

    #region SetText(), SetMarquee()

    /// <summary>
    /// Set the text the user sees while it is working
    /// </summary>
    /// <param name="value"></param>
    public void SetProgressText(string value)
    {
      // Every call logs the text and a full stack trace.
      Trace.TraceInformation("[BackgroundWorkerLongProgress] Started BackgroundWorkerLongProgressForm::SetProgressText(value='" + value + "').");

      Trace.TraceInformation("[BackgroundWorkerLongProgress] [----------");
      Trace.TraceInformation("[BackgroundWorkerLongProgress] Call stack:");
      Trace.TraceInformation("[BackgroundWorkerLongProgress] " + Environment.StackTrace);
      Trace.TraceInformation("[BackgroundWorkerLongProgress] ----------]");

      // If the SendMessage call was created on the same thread as the background worker did,
      // then the label will only be updated after this thread has returned
      if (IsHandleCreated)
      {
        // "normal case"
        if (InvokeRequired)
        {
          // Invoke blocks the calling worker thread until the UI thread has applied the text and
          // resized the window.
          Invoke(new MethodInvoker(() =>
          {
            textControl.AllowHtmlString = calAllowHtml(value);
            textControl.Text = value;

            adjustSize();
          }));
        }
        else
        {
          textControl.AllowHtmlString = calAllowHtml(value);
          textControl.Text = value;

          adjustSize();
        }
      }
      else
      {
        // If someone is already using SetProgressText() <b>before</b> the window's handle was created.
        // There's no reason to panic (e.g. showing a message box). The text is only needed after the
        // progress window is on-screen
        // Avoid a ThreadStateException; simply set the needed values and adjust them later when the Load()
        // event is issued

        textControl.AllowHtmlString = calAllowHtml(value);
        // Without a handle only the label is updated; the resize waits for Load through
        // _needAdjustSize.
        textControl.Text = value;

        _needAdjustSize = true;
      }
    }

    /// <summary>
    /// Callable from any thread; the change is marshalled onto the UI thread when needed.
    /// </summary>
    public void DisableCancelButton()
    {
      Trace.TraceInformation("[BackgroundWorkerLongProgress] Started BackgroundWorkerLongProgressForm::DisableCancelButton().");

      Trace.TraceInformation("[BackgroundWorkerLongProgress] [----------");
      Trace.TraceInformation("[BackgroundWorkerLongProgress] Call stack:");
      Trace.TraceInformation("[BackgroundWorkerLongProgress] " + Environment.StackTrace);
      Trace.TraceInformation("[BackgroundWorkerLongProgress] ----------]");


      if (InvokeRequired)
      {
        Invoke(new MethodInvoker(coreDisableCancelButton));
      }
      else
      {
        coreDisableCancelButton();
      }
    }

    public void EnableCancelButton()
    {
      if (InvokeRequired)
      {
        Invoke(new MethodInvoker(coreEnableCancelButton));
      }
      else
      {
        coreEnableCancelButton();
      }
    }

    /// <remarks>To be executed in Main App thread.</remarks>
    private void coreDisableCancelButton()
    {
      // Disabling and hiding the button and clearing its DialogResult keep it from closing the
      // dialog. _cancelPossible makes FormClosing refuse user closes, and IsCancelable turns off
      // worker cancellation.
      CmdCancel.Enabled = false;
      ControlBox = false;

      CmdCancel.Visible = false;
      CmdCancel.DialogResult = DialogResult.None;

      _cancelPossible = false;
      IsCancelable = false;

      // The UI update runs even when the IsCancelable setter found nothing to change and so
      // skipped its own update.
      PerformUpdateUI(null);
    }

    private void coreEnableCancelButton()
    {
      // Restores the button, the close box and cancellation; DialogResult stays None, so a click
      // alone does not end the dialog here.
      CmdCancel.Enabled = true;
      ControlBox = true;

      CmdCancel.Visible = true;
      CmdCancel.DialogResult = DialogResult.None;

      _cancelPossible = true;
      IsCancelable = true;

      PerformUpdateUI(null);
    }

    /// <summary>
    /// Reads as true only when a worker exists and supports cancellation. The setter writes through
    /// and refreshes the UI only when the value actually changes.
    /// </summary>
    public bool IsCancelable
    {
      private get
      {
        var worker = BackgroundWorker;
        return (worker != null) && worker.WorkerSupportsCancellation;
      }
      set
      {
        if (BackgroundWorker != null && (BackgroundWorker.WorkerSupportsCancellation != value))
        { 
          BackgroundWorker.WorkerSupportsCancellation = value;
          PerformUpdateUI(null);
        }
      }
    }

    #endregion

    #region startMarqueeAnimation() stopMarqueeAnimation()

    private void startProgressBarAnimation()
    {
      // Enables the bar and repaints it at once instead of waiting for the next paint cycle.
      ProgressBarControl.Enabled = true;
      ProgressBarControl.Refresh();
    }

    private void stopProgressBarAnimation()
    {
      ProgressBarControl.Enabled = false;
      ProgressBarControl.Refresh();
    }

    #endregion

    #region On...

    #region ProgressForm_Load()

    /// <summary>
    /// Hiding the close button, because we make it an invisible button in the normal case.
    /// On the top right corner we merely show a close button to prevent the user from wrongfully exiting
    /// the application (which it can't do anyway).
    /// </summary>
    private void ProgressForm_Load(object sender, EventArgs e)
    {
      Trace.TraceInformation("[BackgroundWorkerLongProgress] Started BackgroundWorkerLongProgressForm::_Load().");

      Trace.TraceInformation("[BackgroundWorkerLongProgress] [----------");
      Trace.TraceInformation("[BackgroundWorkerLongProgress] Call stack:");
      Trace.TraceInformation("[BackgroundWorkerLongProgress] " + Environment.StackTrace);
      Trace.TraceInformation("[BackgroundWorkerLongProgress] ----------]");

      try
      {
        if (!DesignModeHelper.IsDesignMode)
        {
          // if cancelling is neither possible by the programmer's messages, we don't want to see a close button
          if (!_information.WindowHasCloseButton) ControlBox = false;

          // make the client size = the originally desired, not including the progress label at the bottom
          ClientSize = _initialClientSize;
          if (_needAdjustSize)
          {
            _needAdjustSize = false;
            adjustSize();
          }

          // Find out, where the window is to be centered to	
          // (it's in form.Load since there we've got a real interface to check before the first display)
          switch (CenterMode)
          {
            // Auto gives a registered centering delegate priority; without one, it centers on the
            // owner, or on the screen when there is no owner.
            case CenterMode.Auto:
              if (NeedCenterWindow != null) NeedCenterWindow(this);
              else
              {
                if (Owner == null) base.CenterToScreen();
                else base.CenterToParent();
              }

              break;

            case CenterMode.Parent:
              base.CenterToParent();
              break;

            case CenterMode.Screen:
              CenterToScreen();
              break;

            // With Delegate mode but no delegate, no centering is done here.
            case CenterMode.Delegate:
              if (NeedCenterWindow != null) NeedCenterWindow(this);
              break;

            // An undefined enum value throws and aborts Load.
            default:
              throw new ArgumentOutOfRangeException();
          }

          // make the room for the middle message
          base.PerformUpdateUI(null);

          switch (TopMode)
          {
            case TopMode.Auto:
              // In Auto mode an ownerless dialog stays on top so it cannot disappear behind other
              // windows; an owned one does not.
              TopMost = Owner == null;
              break;

            case TopMode.TopMost:
              TopMost = true;
              break;

            case TopMode.Normal:
              TopMost = false;
              break;

            default:
              throw new ArgumentOutOfRangeException();
          }

          // ... anfangen mit der Animation!
          startProgressBarAnimation();
        }
      }
      finally
      {
        Trace.TraceInformation("[BackgroundWorkerLongProgress] Finished BackgroundWorkerLongProgressForm::_Load().");
      }
    }

    #endregion

    #region CmdCancel_Click()

    private void CmdCancel_Click(object sender, EventArgs e)
    {
      // The button is disabled first so that a second click cannot start another cancel while this
      // one runs.
      _cancelClicked = true;
      CmdCancel.Enabled = false;

      // processing should continue, so display the "cancelling... message!"
      // At this time, *no* threads shall run; otherwise they could change (mostly reset) captions and
      // progress bar position! 
      // They have been shut down by BackgroundWorker.CancelAsync(), but that takes time!
      Application.DoEvents();

      if (BackgroundWorker.WorkerSupportsCancellation)
      {
        BackgroundWorker.CancelAsync();
      }

      // Handle Abort-Command via delegate
      var cancelManal = CancelButtonClicked?.Invoke();
      cancelManal?.Wait();

      // The guard starts only once, and never after it has fired, because the Tick handler nulls
      // the field.
      if (cancelGuardTimer != null)
      {
        if (!cancelGuardTimer.Enabled)
        {
          cancelGuardTimer.Start();
        }
      }
    }

    #endregion

    #region Form Closing

    /// <summary>
    /// Closes the windows optionally by cancelling the operation first
    /// </summary>
    private void ProgressForm_FormClosing(object sender, FormClosingEventArgs e)
    {
      // While the worker runs, user or code closes are refused unless cancellation is allowed, in
      // which case the worker is asked to cancel and the dialog closes with Cancel; once the
      // worker is idle the close always goes through with Cancel.
      if (BackgroundWorker.IsBusy)
      {
        // Window close button was clicked or via code the progress form was closed.
        if (!IsCancelable || !_cancelPossible)
        {
          // ignore user windows closing
          e.Cancel = true;
          DialogResult = DialogResult.None;

          return;
        }

        // The animation stops before CancelAsync so the bar no longer moves while the worker winds
        // down.
        if (BackgroundWorker.WorkerSupportsCancellation)
        {
          stopProgressBarAnimation();
          BackgroundWorker.CancelAsync();

          // Close window programmatically
          e.Cancel = false;
          DialogResult = DialogResult.Cancel;
          return;
        }

        if (cancelGuardTimer == null)
        {
          e.Cancel = false;
          DialogResult = DialogResult.Cancel;
          return;
        }

        e.Cancel = true;
        DialogResult = DialogResult.None;

        return;
      }
      else
      {
        e.Cancel = false;
        DialogResult = DialogResult.Cancel;
      }
    }

    #endregion

    #region BackgroundWorkerProgressForm_Shown()

    /// <summary>
    /// The form is displayed, i.e. dialog box was drawn, and now it is the time to start the work in the separate
    /// thread - the so called BackgroundWorker.
    /// </summary>
    private void BackgroundWorkerProgressForm_Shown(object sender, EventArgs e)
    {
      Trace.TraceInformation("[BackgroundWorkerLongProgress] Started BackgroundWorkerLongProgressForm::_Shown().");

      Trace.TraceInformation("[BackgroundWorkerLongProgress] [----------");
      Trace.TraceInformation("[BackgroundWorkerLongProgress] Call stack:");
      Trace.TraceInformation("[BackgroundWorkerLongProgress] " + Environment.StackTrace);
      Trace.TraceInformation("[BackgroundWorkerLongProgress] ----------]");

      try
      {
        // When the worker finished, or never ran, before the dialog appeared, the dialog closes
        // right away instead of waiting for a completion that already happened.
        if (AllowAutoCloseOnShown)
        {
          if (!BackgroundWorker.IsBusy)
          {
            Close();
            DialogResult = DialogResult.Cancel;
          }
        }
      }
      finally
      {
        Trace.TraceInformation("[BackgroundWorkerLongProgress] Finished BackgroundWorkerLongProgressForm::_Shown().");
      }
    }

    #endregion

    #region cancelGuardTimer_Tick()

    private void cancelGuardTimer_Tick(object sender, EventArgs e)
    {
      // Stopped, disposed and nulled first, so Tick cannot run twice, a later click cannot restart
      // it, and Dispose no longer reaches it.
      cancelGuardTimer.Stop();
      cancelGuardTimer.Dispose();
      cancelGuardTimer = null;

      BackgroundWorker.CancelAsync();
      DialogResult = DialogResult.Cancel;
      Close();

      // Raised after the close request, so the exception surfaces from the timer's Tick on the UI
      // thread once the dialog is already closing.
      throw new ApplicationException(Resources.Str_UIHelper_BackgroundWorkerNotRespondingWithinGivenTimeframe);
    }

    #endregion

    #endregion

    public void ForceShow()
    {
      Activate();
      Visible = true;
      // Opacity is a fraction, and WinForms treats any value above 1 as 1, so this sets the form
      // fully opaque.
      Opacity = 100;
    }

    public void ForceHide()
    {
      // Skipped for a disposed form, whose properties can no longer be set.
      if (!IsDisposed)
      {
        Opacity = 0;
        Visible = false;
      }
    }

    /// <summary>
    /// Hides the actual status text display area.
    /// </summary>
    public void HideText()
    {
      // With the designer height, 73 + 1 = 74 pixels are removed. The stored client size shrinks
      // by the same amount, so Load's restore keeps the smaller window.
      int diff = panelControl1.Height + 1;
      panelControl1.Visible = false;
      Height -= diff;

      _wasHidden = true;
      _initialClientSize.Height -= diff;
    }

    /// <summary>
    /// Adjusts window size to display complete text.
    /// </summary>
    private void adjustSize()
    {
      Trace.TraceInformation("[BackgroundWorkerLongProgress] Started BackgroundWorkerLongProgressForm::adjustSize().");
      try
      {
        // Does nothing for null, empty or whitespace text, or after HideText.
        if (textControl.Text != null && textControl.Text.Trim().Length > 0 && !_wasHidden)
        {
          // Limits the label to the message-box maximum minus the space the window uses around the
          // label; for example, a 600-pixel maximum on a 283-pixel window with a 237-pixel label
          // leaves 600 - 46 = 554.
          int maxWidthWithCurrentGui = MyMessageBoxTemplateForm.MaximumFormWidth - (Width - textControl.Width);
          int maxHeightWithCurrentGui = MyMessageBoxTemplateForm.MaximumFormHeight - (Height - textControl.Height);

          var argMeasure = new MeasureTextInformation
          {
            Text = textControl.Text,
            AllowHtmlString = textControl.AllowHtmlString,
            Control = textControl,
            Font = ProducerSkinManager.Instance.Common.DialogNormalControlFont,
            MaxWidth = maxWidthWithCurrentGui,
            MaxHeight = maxHeightWithCurrentGui
          };

          var size = TextMeasuringController.MeasureText(argMeasure).Size;

          // The window only ever grows; since the label is anchored on all four sides, it grows by
          // the same width and height as the window.
          int diffWidth = size.Width - textControl.Width;
          if (diffWidth > 0) Width += diffWidth;

          int diffHeight = size.Height - textControl.Height;
          if (diffHeight > 0)
          {
            Height += diffHeight;
          }
        }
      }
      finally
      {
        Trace.TraceInformation("[BackgroundWorkerLongProgress] Finished BackgroundWorkerLongProgressForm::adjustSize().");
      }
    }

    private void BackgroundWorkerLongProgressForm_SizeChanged(object sender, EventArgs e)
    {
      // Re-measures after every resize so the stored bar and button geometry matches the current
      // layout.
      recordSizes();
    }

    private void recordSizes()
    {
      _initialProgressBarRight = ProgressBarControl.Right;
      _initialProgressBarWidth = ProgressBarControl.Width;

      _fullProgressBarWidth = CmdCancel.Right - ProgressBarControl.Left;
    }

    public void NotifyWorkerCompleted()
    {
      // Stops a pending guard so that a worker finishing normally does not trigger the forced
      // close and exception.
      cancelGuardTimer?.Stop();
    }

    private void textControl_HyperlinkClick(object sender, DevExpress.Utils.HyperlinkClickEventArgs e)
    {
      // Forwards the label's hyperlink clicks to the display options, with this form as the
      // sender.
      _information?.NotifyHyperlinkClick(this,e);
    }

    private bool calAllowHtml(string text)
    {
      switch (_information.AllowHtmlText)
      {
        case BackgroundWorkerLongProgressGuiParameters.AllowHtml.Auto:
          if (string.IsNullOrEmpty(text))
          {
            return false;
          }

          // In Auto mode, text counts as HTML when a '<' occurs and the first '>' comes after it:
          // "a<b>c" gives 1 and 3, so true; "x > y < z" gives 6 and 2, so false.
          int ix1 = text.IndexOf('<');
          int ix2 = text.IndexOf('>');

          return ix1 >= 0 && ix2 > ix1;

        case BackgroundWorkerLongProgressGuiParameters.AllowHtml.Allow:

          return true;

        case BackgroundWorkerLongProgressGuiParameters.AllowHtml.Forbid:

          return false;

        default:
          // An undefined AllowHtml value throws.
          throw new ArgumentOutOfRangeException();
      }
    }

    #region Public functions

    internal void NotifyCancelClicked()
    {
      _cancelClicked = true;
    }

    /// <summary>
    /// Has no effect when the worker does not support cancellation.
    /// </summary>
    public void RequestCancel()
    {
      if (BackgroundWorker.WorkerSupportsCancellation)
      {
        BackgroundWorker.CancelAsync();
      }
    }

    public bool IsRunning()
    {
      return BackgroundWorker.IsBusy;
    }

    public bool CanCancel()
    {
      return BackgroundWorker.WorkerSupportsCancellation;
    }

    /// <summary>
    /// Callers can set these hooks and modes but not read them back; Load and the cancel click read
    /// them.
    /// </summary>
    internal CancelButtonClickedHandler CancelButtonClicked { private get; set; }

    internal NeedCenterWindowDelegate NeedCenterWindow { private get; set; }

    internal CenterMode CenterMode { private get; set; }

    internal TopMode TopMode { private get; set; }
    #endregion

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      // components owns the guard timer, so disposing it here also disposes a timer that has not
      // fired yet.
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.ProgressBarControl = new MyDarkerMarqueeProgressBarControl();
      this.textControl = new MyLabelControl();
      this.CmdCancel = new MySimpleButton();
      this.cancelGuardTimer = new System.Windows.Forms.Timer(this.components);
      this.panelControl1 = new MyPanelControl();
      this.formBottomPanel1 = new FormBottomPanel();
      this.formTopHorizontalLine1 = new FormTopHorizontalLine();
      ((System.ComponentModel.ISupportInitialize)(this.ProgressBarControl.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
      this.panelControl1.SuspendLayout();
      this.formBottomPanel1.SuspendLayout();
      this.SuspendLayout();
      // 
      // ProgressBarControl
      // 
      this.ProgressBarControl.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right);
      this.ProgressBarControl.EditValue = 0;
      this.ProgressBarControl.Location = new System.Drawing.Point(15, 14);
      this.ProgressBarControl.Name = "ProgressBarControl";
      this.ProgressBarControl.Size = new System.Drawing.Size(124, 18);
      this.ProgressBarControl.TabIndex = 1;
      // 
      // textControl
      // 
      this.textControl.Anchor = ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                  | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right));
      this.textControl.Appearance.Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
      this.textControl.Appearance.ForeColor = System.Drawing.Color.FromArgb(((byte)(79)), ((byte)(79)), ((byte)(79)));
      this.textControl.Appearance.Options.UseFont = true;
      this.textControl.Appearance.Options.UseForeColor = true;
      this.textControl.Appearance.Options.UseTextOptions = true;
      this.textControl.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
      this.textControl.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
      this.textControl.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
      this.textControl.IsGrayed = false;
      this.textControl.Location = new System.Drawing.Point(16, 19);
      this.textControl.Name = "textControl";
      this.textControl.Size = new System.Drawing.Size(237, 37);
      this.textControl.TabIndex = 0;
      this.textControl.Text = "Vorgang wird ausgeführt…";
      this.textControl.HyperlinkClick += new DevExpress.Utils.HyperlinkClickEventHandler(this.textControl_HyperlinkClick);
      // 
      // CmdCancel
      // 
      this.CmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
      this.CmdCancel.Appearance.Font = new System.Drawing.Font("Segoe UI", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
      this.CmdCancel.Appearance.Options.UseFont = true;
      this.CmdCancel.AppearanceDisabled.ForeColor = System.Drawing.Color.FromArgb(((byte)(185)), ((byte)(185)), ((byte)(185)));
      this.CmdCancel.AppearanceDisabled.Options.UseForeColor = true;
      this.CmdCancel.Cursor = System.Windows.Forms.Cursors.Default;
      this.CmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.CmdCancel.ImageOptions.AllowGlyphSkinning = DevExpress.Utils.DefaultBoolean.False;
      this.CmdCancel.InternalCaptionOffset = new System.Drawing.Point(0, 0);
      this.CmdCancel.InternalImageOffset = new System.Drawing.Point(0, 0);
      this.CmdCancel.Location = new System.Drawing.Point(153, 9);
      this.CmdCancel.Name = "CmdCancel";
      this.CmdCancel.Size = new System.Drawing.Size(93, 28);
      this.CmdCancel.TabIndex = 0;
      this.CmdCancel.Text = "ABBRECHEN";
      this.CmdCancel.WantDrawFocusRectangle = true;
      this.CmdCancel.Click += new System.EventHandler(this.CmdCancel_Click);
      // 
      // cancelGuardTimer
      // 
      this.cancelGuardTimer.Interval = 5000;
      this.cancelGuardTimer.Tick += new System.EventHandler(this.cancelGuardTimer_Tick);
      // 
      // panelControl1
      // 
      this.panelControl1.Appearance.BackColor = System.Drawing.Color.Transparent;
      this.panelControl1.Appearance.Options.UseBackColor = true;
      this.panelControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
      this.panelControl1.Controls.Add(this.textControl);
      this.panelControl1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.panelControl1.Location = new System.Drawing.Point(0, 1);
      this.panelControl1.Name = "panelControl1";
      this.panelControl1.Padding = new System.Windows.Forms.Padding(16);
      this.panelControl1.Size = new System.Drawing.Size(267, 73);
      this.panelControl1.TabIndex = 1;
      // 
      // formBottomPanel1
      // 
      this.formBottomPanel1.Controls.Add(this.CmdCancel);
      this.formBottomPanel1.Controls.Add(this.ProgressBarControl);
      this.formBottomPanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.formBottomPanel1.Font = new System.Drawing.Font("Segoe UI", 17F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
      this.formBottomPanel1.Location = new System.Drawing.Point(0, 74);
      this.formBottomPanel1.Name = "formBottomPanel1";
      this.formBottomPanel1.Size = new System.Drawing.Size(267, 44);
      this.formBottomPanel1.TabIndex = 0;
      // 
      // formTopHorizontalLine1
      // 
      this.formTopHorizontalLine1.Dock = System.Windows.Forms.DockStyle.Top;
      this.formTopHorizontalLine1.Location = new System.Drawing.Point(0, 0);
      this.formTopHorizontalLine1.Name = "formTopHorizontalLine1";
      this.formTopHorizontalLine1.Size = new System.Drawing.Size(267, 1);
      this.formTopHorizontalLine1.TabIndex = 9;
      // 
      // BackgroundWorkerLongProgressForm
      // 
      this.Appearance.BackColor = System.Drawing.Color.FromArgb(((byte)(247)), ((byte)(247)), ((byte)(247)));
      this.Appearance.ForeColor = System.Drawing.Color.FromArgb(((byte)(54)), ((byte)(59)), ((byte)(67)));
      this.Appearance.Options.UseBackColor = true;
      this.Appearance.Options.UseFont = true;
      this.Appearance.Options.UseForeColor = true;
      this.ClientSize = new System.Drawing.Size(267, 118);
      this.ControlBox = false;
      this.Controls.Add(this.panelControl1);
      this.Controls.Add(this.formBottomPanel1);
      this.Controls.Add(this.formTopHorizontalLine1);
      this.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "BackgroundWorkerLongProgressForm";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Bitte warten";
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ProgressForm_FormClosing);
      this.Load += new System.EventHandler(this.ProgressForm_Load);
      this.Shown += new System.EventHandler(this.BackgroundWorkerProgressForm_Shown);
      this.SizeChanged += new System.EventHandler(this.BackgroundWorkerLongProgressForm_SizeChanged);
      ((System.ComponentModel.ISupportInitialize)(this.ProgressBarControl.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
      this.panelControl1.ResumeLayout(false);
      this.formBottomPanel1.ResumeLayout(false);
      this.ResumeLayout(false);

    }

    #endregion
  }
}
