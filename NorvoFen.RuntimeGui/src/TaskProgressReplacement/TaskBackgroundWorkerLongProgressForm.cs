/*
 * Shows a modal, fixed-size dialog with a message label, a marquee progress bar and a cancel
 * button while a TaskBackgroundWorkerLongProgress runs, and decides when that dialog may close.
 * The constructor links form and worker in both directions. On Load the form restores its stored
 * size, grows to fit the text, centers itself, sets its top-most state and starts the bar; on
 * Shown it closes at once if the worker is already idle. Other threads change the text or the
 * cancel button through Invoke-marshalled methods, and a cancel click arms a 5-second guard timer
 * that force-closes the form unless NotifyWorkerCompleted stops it first.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Layout;
using SolsaRel;
using SolsaRel.General.HighDpiHelper;
using SolsaRel.General.TextMeasurement;
using SolsaRel.General.UIUpdating;
using SolsaRel.Skinning.CustomButton.Normal;
using SolsaRel.Skinning.CustomForm;
using SolsaRel.Skinning.CustomLabelEdit;
using SolsaRel.Skinning.CustomPanel;
using SolsaRel.Skinning.CustomProgressBar.DarkerMarquee;
using SolsaRel.Specialized.MessageBox;
using SolsaRel.SkinningConfiguration;
using NorvoFen.RuntimeGui.Properties;
using DialogResult = System.Windows.Forms.DialogResult;

namespace NorvoFen.RuntimeGui.TaskProgressReplacement
{
    /// <summary>
    /// TIn and TOut appear only in the worker and parameter types it holds; no member here uses
    /// values of those types directly.
    /// </summary>
    public class TaskBackgroundWorkerLongProgressForm<TIn, TOut> : DevExpressXtraFormBase
    {
        /// <summary>
        /// Supplies cancellation mode, close-button and movability flags, HTML mode and the
        /// hyperlink callback; every read here tolerates null except calAllowHtml, which throws
        /// without it.
        /// </summary>
        private readonly TaskBackgroundWorkerLongProgressGuiParameters<TIn, TOut> _information;

        /// <summary>
        /// The worker is wired in only outside design mode, so in the designer BackgroundWorker
        /// stays null and each later use of it is null-guarded.
        /// </summary>
        public TaskBackgroundWorkerLongProgressForm(TaskBackgroundWorkerLongProgress<TIn, TOut> bw,
            TaskBackgroundWorkerLongProgressGuiParameters<TIn, TOut> information)
        {
            _information = information;
            // The call stack is traced so the log shows which code path created the dialog.
            Trace.TraceInformation("[BackgroundWorkerLongProgress] Started c'tor BackgroundWorkerLongProgressForm.");
            Trace.TraceInformation("[BackgroundWorkerLongProgress] [----------");
            Trace.TraceInformation("[BackgroundWorkerLongProgress] Call stack:");
            Trace.TraceInformation("[BackgroundWorkerLongProgress] " + Environment.StackTrace);
            Trace.TraceInformation("[BackgroundWorkerLongProgress] ----------]");
            try
            {
                InitializeComponent();

                if (!DesignModeHelper.IsDesignMode)
                {
                    // Taken right after InitializeComponent, before any text fitting; Load sets
                    // ClientSize back to this value before fitting again.
                    _initialClientSize = ClientSize;
                    // Gap between bar and button from the designer layout, kept by DoUpdateUI:
                    // button Left 144 minus bar Right 132 gives 12.
                    _delta = CmdCancel.Left - ProgressBarControl.Right;

                    BackgroundWorker = bw;
                    BackgroundWorker.OwningForm = this;
                }
            }
            finally
            {
                Trace.TraceInformation("[BackgroundWorkerLongProgress] Finished c'tor BackgroundWorkerLongProgressForm.");
            }
        }

        /// <summary>
        /// A DPI change can alter the text's measured size, so the form is re-fitted before
        /// repainting; adjustSize only enlarges the form.
        /// </summary>
        protected override void OnDpiChangedAfterParent(EventArgs e)
        {
            base.OnDpiChangedAfterParent(e);

            HighDpiLogger.LogOnDpiChangedAfterParent(this, e);
            recreateAll();

            Refresh();
        }

        private void recreateAll()
        {
            adjustSize();
        }

        /// <summary>
        /// base.ShowDialog blocks until the dialog closes, so the finish trace marks the end of the
        /// modal loop; the finally block logs it even when ShowDialog throws.
        /// </summary>
        public void ShowDialog()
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

        /// <summary>
        /// The owner matters later: Load's Auto centering and Auto top-most mode both test whether
        /// Owner is null.
        /// </summary>
        public void ShowDialog(IWin32Window owner)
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

        /// <summary>
        /// Closing raises FormClosing, which can veto it while the worker is busy, so returning
        /// from here does not mean the form closed.
        /// </summary>
        public void Close()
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
        /// Set only in the constructor; BackgroundWorker.OwningForm points back at this form.
        /// </summary>
        private TaskBackgroundWorkerLongProgress<TIn, TOut> BackgroundWorker { get; }

        private readonly int _delta;
        /// <summary>
        /// Lets OnLoad fit the text on the first load only.
        /// </summary>
        private bool _everDidAdjustSize;

        /// <summary>
        /// Lays out the footer for the cancellation mode. Cancelable: button shown with a Cancel
        /// result, bar ending _delta before it (144 - 12 - 0 = 132 with designer values).
        /// Otherwise: close box removed, button column hidden, bar stretched to the button's right
        /// edge (237 - 0 = 237).
        /// </summary>
        public override void DoUpdateUI(UpdateUIInformation information)
        {
            base.DoUpdateUI(information);

            if (IsCancelable)
            {
                if (_information != null)
                {
                    ControlBox = _information.WindowHasCloseButton;
                }

                setCancelButtonVisible(true);
                CmdCancel.DialogResult = DialogResult.Cancel;
                
                ProgressBarControl.Width = CmdCancel.Left - _delta - ProgressBarControl.Left;
            }
            else
            {
                ControlBox = false;

                setCancelButtonVisible(false);
                CmdCancel.DialogResult = DialogResult.None;

                ProgressBarControl.Width = CmdCancel.Right - ProgressBarControl.Left;
            }
        }

        /// <summary>
        /// When parameters say WindowIsMovable is false, messages with code 0x112 whose WParam,
        /// with the low four bits masked off by 65520, equals 61456 never reach base.WndProc; for
        /// example WParam 61458 masks to 61456 and is dropped. All other messages pass through.
        /// </summary>
        protected override void WndProc(ref Message message)
        {
            if (_information is { WindowIsMovable: false })
            {
                if (message.Msg == 0x112)
                {
                    if (((message.WParam.ToInt32() & 65520) == 61456))
                    {
                        return;
                    }
                }
            }

            base.WndProc(ref message);
        }

        /// <summary>
        /// Callable from any thread. The HTML flag is set before Text so the new text is rendered
        /// in the matching mode; calAllowHtml throws if the parameters or their HTML mode are null.
        /// </summary>
        public void SetProgressText(string value)
        {
            Trace.TraceInformation("[BackgroundWorkerLongProgress] Started BackgroundWorkerLongProgressForm::SetProgressText(value='" + value + "').");
            Trace.TraceInformation("[BackgroundWorkerLongProgress] [----------");
            Trace.TraceInformation("[BackgroundWorkerLongProgress] Call stack:");
            Trace.TraceInformation("[BackgroundWorkerLongProgress] " + Environment.StackTrace);
            Trace.TraceInformation("[BackgroundWorkerLongProgress] ----------]");

            if (IsHandleCreated)
            {
                // Off the UI thread the update is marshalled with a blocking Invoke, so the caller
                // waits until the label is updated and the form re-fitted.
                if (InvokeRequired)
                {
                    Invoke(new MethodInvoker(
                        () =>
                        {
                            textControl.AllowHtmlString = calAllowHtml(value);
                            textControl.Text = value;

                            adjustSize();
                        }));
                    return;
                }

                textControl.AllowHtmlString = calAllowHtml(value);
                textControl.Text = value;

                adjustSize();
            }
            else
            {
                textControl.AllowHtmlString = calAllowHtml(value);
                textControl.Text = value;

                _needAdjustSize = true;
            }
        }

        /// <summary>
        /// Marshals onto the UI thread with a blocking Invoke when called from another thread.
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

        /// <summary>
        /// Disables and hides the button, removes the close box and clears the button's result;
        /// _cancelPossible false makes FormClosing veto every close while the worker is busy.
        /// </summary>
        private void coreDisableCancelButton()
        {
            CmdCancel.Enabled = false;

            ControlBox = false;
            setCancelButtonVisible(false);
            CmdCancel.DialogResult = DialogResult.None;

            _cancelPossible = false;

            PerformUpdateUI(null);
        }

        /// <summary>
        /// Reverses coreDisableCancelButton, but leaves the button's DialogResult at None, unlike
        /// DoUpdateUI's cancelable branch, so a click here does not set the form's result by
        /// itself.
        /// </summary>
        private void coreEnableCancelButton()
        {
            CmdCancel.Enabled = true;

            ControlBox = true;
            setCancelButtonVisible(true);
            CmdCancel.DialogResult = DialogResult.None;

            _cancelPossible = true;

            PerformUpdateUI(null);
        }

        /// <summary>
        /// Visibility is switched through the footer table column holding the button, so the bar's
        /// column can use the freed width.
        /// </summary>
        private void setCancelButtonVisible(bool visible)
        {
            CmdCancel.SetParentTablePanelColumnVisibility(visible, true);
        }

        /// <summary>
        /// Cleared by DisableCancelButton, set by EnableCancelButton; only FormClosing reads it.
        /// </summary>
        private bool _cancelPossible = true;

        /// <summary>
        /// True only when parameters exist and request Cancelable mode; it ignores _cancelPossible,
        /// so a disabled button does not change DoUpdateUI or RequestCancel.
        /// </summary>
        private bool IsCancelable => _information?.CancellationMode == TaskBackgroundWorkerLongProgressCancellationMode.Cancelable;

        /// <summary>
        /// When true (the default), Shown closes a dialog whose worker finished before the form
        /// appeared.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal bool AllowAutoCloseOnShown { get; set; } = true;

        /// <summary>
        /// Called on each cancel click; the UI thread then blocks on the returned event until it is
        /// set. A null delegate or null event skips the wait.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal Func<ManualResetEventSlim> CancelButtonClicked { private get; set; }

        /// <summary>
        /// Used by CenterMode Auto, where it takes precedence over owner-based centering, and by
        /// CenterMode Delegate.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Action<Form> NeedCenterWindow { private get; set; }

        /// <summary>
        /// Read in Load; a value outside the handled cases throws ArgumentOutOfRangeException
        /// there.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal TaskBackgroundWorkerLongProgressCenterMode CenterMode { private get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal TaskBackgroundWorkerLongProgressTopMode TopMode { private get; set; }

        /// <summary>
        /// Refresh repaints at once so the state change shows without waiting for the next paint
        /// cycle.
        /// </summary>
        private void startProgressBarAnimation()
        {
            ProgressBarControl.Enabled = true;
            ProgressBarControl.Refresh();
        }

        private void stopProgressBarAnimation()
        {
            ProgressBarControl.Enabled = false;
            ProgressBarControl.Refresh();
        }

        /// <summary>
        /// Order matters: size restore and text fitting come before centering, so the form is
        /// centered at its final size; the animation starts last.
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
                    if ((_information is { WindowHasCloseButton: false }))
                    {
                        ControlBox = false;
                    }
                    // HideText lowers the stored height too, so restoring here keeps hidden text
                    // from taking space again.
                    ClientSize = _initialClientSize;
                    // Consumes the fit deferred by SetProgressText calls made before the handle
                    // existed.
                    if (_needAdjustSize)
                    {
                        _needAdjustSize = false;
                        adjustSize();
                    }

                    switch (CenterMode)
                    {
                        case TaskBackgroundWorkerLongProgressCenterMode.Auto:
                            // In Auto mode, the caller's delegate wins. Otherwise the form centers
                            // on the screen when it has no owner, and on the parent when it
                            // does.
                            if (NeedCenterWindow != null)
                            {
                                NeedCenterWindow(this);
                            }
                            else if (Owner == null)
                            {
                                CenterToScreen();
                            }
                            else
                            {
                                CenterToParent();
                            }

                            break;

                        case TaskBackgroundWorkerLongProgressCenterMode.Parent:
                            CenterToParent();
                            break;
                        case TaskBackgroundWorkerLongProgressCenterMode.Screen:
                            CenterToScreen();
                            break;

                        case TaskBackgroundWorkerLongProgressCenterMode.Delegate:
                            NeedCenterWindow?.Invoke(this);
                            break;

                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    // Applies the cancellation-mode layout from DoUpdateUI before the form becomes
                    // visible.
                    PerformUpdateUI(null);

                    switch (TopMode)
                    {
                        // In Auto mode, the window is top-most only when it has no owner.
                        case TaskBackgroundWorkerLongProgressTopMode.Auto:
                            TopMost = Owner == null;
                            break;

                        case TaskBackgroundWorkerLongProgressTopMode.TopMost:
                            TopMost = true;
                            break;

                        case TaskBackgroundWorkerLongProgressTopMode.Normal:
                            TopMost = false;
                            break;

                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    startProgressBarAnimation();
                }
            }
            finally
            {
                Trace.TraceInformation(
                    "[BackgroundWorkerLongProgress] Finished BackgroundWorkerLongProgressForm::_Load().");
            }
        }

        /// <summary>
        /// DoEvents lets the disabled button repaint before the blocking Wait below.
        /// </summary>
        private void CmdCancel_Click(object sender, EventArgs e)
        {
            CmdCancel.Enabled = false; // verhindern mehrfach Klicken
            Application.DoEvents();

            // A non-cancelable worker is not asked to stop, but the wait and the guard timer still
            // happen.
            if (IsCancelable)
            {
                BackgroundWorker?.CancelAsync();
            }

            CancelButtonClicked?.Invoke()?.Wait();

            // A running timer is not restarted, so the 5-second window counts from the first
            // click; after the timer fired it is null and nothing is armed.
            if (cancelGuardTimer is { Enabled: false })
            {
                cancelGuardTimer.Start();
            }
        }

        /// <summary>
        /// Decides whether a close, by button, close box, Close() or the guard timer, may go ahead.
        /// </summary>
        private void ProgressForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (BackgroundWorker is { IsBusy: true })
            {
                // Busy and not cancelable, or cancel disabled: the close is vetoed and
                // DialogResult is reset to None so the modal loop keeps running.
                if (!IsCancelable || !_cancelPossible)
                {
                    e.Cancel = true;
                    DialogResult = DialogResult.None;
                }
                else
                {
                    // Busy and cancelable: the bar stops, the worker is asked to stop, and the
                    // form closes without waiting for it.
                    if (IsCancelable)
                    {
                        stopProgressBarAnimation();
                        BackgroundWorker.CancelAsync();

                        e.Cancel = false;
                        DialogResult = DialogResult.Cancel;
                    }
                    else
                    {
                        if (cancelGuardTimer == null)
                        {
                            e.Cancel = false;
                            DialogResult = DialogResult.Cancel;
                        }
                        else
                        {
                            e.Cancel = true;
                            DialogResult = DialogResult.None;
                        }
                    }
                }
            }
            else
            {
                // Idle or missing worker: any close is allowed, with a Cancel result.
                e.Cancel = false;
                DialogResult = DialogResult.Cancel;
            }
        }

        private void BackgroundWorkerProgressForm_Shown(object sender, EventArgs e)
        {
            Trace.TraceInformation("[BackgroundWorkerLongProgress] Started BackgroundWorkerLongProgressForm::_Shown().");
            Trace.TraceInformation("[BackgroundWorkerLongProgress] [----------");
            Trace.TraceInformation("[BackgroundWorkerLongProgress] Call stack:");
            Trace.TraceInformation("[BackgroundWorkerLongProgress] " + Environment.StackTrace);
            Trace.TraceInformation("[BackgroundWorkerLongProgress] ----------]");
            try
            {
                if (AllowAutoCloseOnShown)
                {
                    // The worker finished before the dialog was first shown, so it closes
                    // immediately; a null worker keeps it open.
                    if (BackgroundWorker is { IsBusy: false })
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

        /// <summary>
        /// Fires 5000 ms after the first cancel click unless NotifyWorkerCompleted stopped it
        /// first.
        /// </summary>
        private void cancelGuardTimer_Tick(object sender, EventArgs e)
        {
            cancelGuardTimer.Stop();
            cancelGuardTimer.Dispose();
            // Nulling the field keeps later clicks from re-arming the timer and makes
            // NotifyWorkerCompleted a no-op.
            cancelGuardTimer = null;

            BackgroundWorker?.CancelAsync();
            DialogResult = DialogResult.Cancel;
            Close();

            // Thrown from the Tick handler on the UI thread after the close request, so it reaches
            // the application's UI-thread exception handling.
            throw new ApplicationException(Resources.Str_UIHelper_BackgroundWorkerNotRespondingWithinGivenTimeframe);
        }

        public void ForceShow()
        {
            Activate();
            Visible = true;
            Opacity = 100;
        }

        /// <summary>
        /// The IsDisposed check makes calls after disposal do nothing.
        /// </summary>
        public void ForceHide()
        {
            if (!IsDisposed)
            {
                Opacity = 0;
                Visible = false;
            }
        }

        /// <summary>
        /// Shrinks the form by the label height plus 1 pixel: with the designer height 41 the form
        /// loses 42 pixels.
        /// </summary>
        public void HideText()
        {
            var delta = textControl.Height + 1;

            textControl.Visible = false;
            Height -= delta;

            _wasHidden = true;
            // Lowering the stored size keeps Load's restore from growing the form back; _wasHidden
            // stops adjustSize from re-fitting hidden text.
            _initialClientSize.Height -= delta;
        }

        private Size _initialClientSize;

        /// <summary>
        /// The first-load fit runs after the base load handling, on top of any fit done in the Load
        /// handler.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (!_everDidAdjustSize)
            {
                _everDidAdjustSize = true;
                adjustSize();
            }
        }

        private bool _wasHidden;

        /// <summary>
        /// Set when text arrives before the handle exists; cleared by Load after the deferred fit.
        /// </summary>
        private bool _needAdjustSize;

        /// <summary>
        /// Grows the form so the label fits its measured text, never shrinking it; blank text or
        /// hidden text leaves the size unchanged.
        /// </summary>
        private void adjustSize()
        {
            Trace.TraceInformation("[BackgroundWorkerLongProgress] Started BackgroundWorkerLongProgressForm::adjustSize().");
            try
            {
                if (!string.IsNullOrWhiteSpace(textControl.Text))
                {
                    if (!_wasHidden)
                    {
                        // Text may use the maximum scaled form size minus the non-text chrome: if
                        // the maximum width is 600 and the form is 48 wider than the label, text
                        // may be up to 552 wide.
                        var width = MyMessageBoxTemplateForm.GetMaximumFormWidthScaled(this) -
                                    (Width - textControl.Width);
                        var height = MyMessageBoxTemplateForm.GetMaximumFormHeightScaled(this) -
                                     (Height - textControl.Height);
                        Size size =
                            TextMeasuringController.MeasureText(new MeasureTextInformation()
                            {
                                Text = textControl.Text,
                                AllowHtmlString = textControl.AllowHtmlString,
                                Control = textControl,
                                Font = (ProducerSkinManager.Instance.Common?.DialogNormalControlFont) ?? Control
                                    .DefaultFont,
                                MaxWidth = width,
                                MaxHeight = height
                            }).Size;

                        // Only a positive difference grows the form: measured 400 against a
                        // 235-wide label adds 165 to Width.
                        var deltaX = size.Width - textControl.Width;
                        if (deltaX > 0)
                        {
                            Width += deltaX;
                        }

                        var deltaY = size.Height - textControl.Height;
                        if (deltaY > 0)
                        {
                            Height += deltaY;
                        }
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
            recordSizes();
        }

        private void recordSizes()
        {
        }

        /// <summary>
        /// Stops the guard timer so a finished worker does not trigger the forced close; a timer
        /// that already fired is null and ignored.
        /// </summary>
        public void NotifyWorkerCompleted()
        {
            cancelGuardTimer?.Stop();
        }

        /// <summary>
        /// Forwards label hyperlink clicks to the parameters with this form as the source.
        /// </summary>
        private void textControl_HyperlinkClick(object sender, HyperlinkClickEventArgs e)
        {
            _information?.NotifyHyperlinkClick(this, e);
        }

        /// <summary>
        /// Auto treats text as HTML when it has a '&lt;' before a later '&gt;': "a &lt;b&gt; c"
        /// gives '&lt;' at 2 and '&gt;' at 4, so true; "a &gt; b &lt;" gives '&lt;' at 6 and '&gt;'
        /// at 2, so false; null or empty text gives false.
        /// </summary>
        private bool calAllowHtml(string text)
        {
            TaskBackgroundWorkerLongProgressAllowHtml? allowHtmlText = _information?.AllowHtmlText;
            if (allowHtmlText != null)
            {
                switch (allowHtmlText.GetValueOrDefault())
                {
                    case TaskBackgroundWorkerLongProgressAllowHtml.Auto:
                        if (string.IsNullOrEmpty(text))
                        {
                            return false;
                        }

                        int indexOf = text.IndexOf('<');
                        int indexOf2 = text.IndexOf('>');
                        return indexOf2 > indexOf && indexOf >= 0;

                    case TaskBackgroundWorkerLongProgressAllowHtml.Allow:
                        return true;

                    case TaskBackgroundWorkerLongProgressAllowHtml.Forbid:
                        return false;
                }
            }

            // Reached when parameters are missing, their HTML mode is null, or the mode is none of
            // the three handled values.
            throw new ArgumentOutOfRangeException();
        }

        internal void NotifyCancelClicked()
        {
        }

        /// <summary>
        /// Does nothing for a non-cancelable mode or a missing worker.
        /// </summary>
        public void RequestCancel()
        {
            if (IsCancelable)
            {
                BackgroundWorker?.CancelAsync();
            }
        }

        /// <summary>
        /// False when no worker is attached.
        /// </summary>
        public bool IsRunning()
        {
            return BackgroundWorker != null && BackgroundWorker.IsBusy;
        }

        public bool CanCancel()
        {
            return IsCancelable;
        }

        /// <summary>
        /// Owns cancelGuardTimer, so Dispose also disposes the timer if it has not fired.
        /// </summary>
        private IContainer components;
        private MyDarkerMarqueeProgressBarControl ProgressBarControl;
        private MyLabelControl textControl;
        private MySimpleButton CmdCancel;
        private System.Windows.Forms.Timer cancelGuardTimer;
        private FormBottomPanel formBottomPanel1;
        private FormTopHorizontalLine formTopHorizontalLine1;
        private MyFooterTablePanel tablePanel1;
        private MyFormMainContentTablePanel myFormMainContentTablePanel1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the text in the main content panel, and the bar and button in the footer
        /// table's fixed 26-pixel middle row, with the bar's column relative and the button's fixed
        /// at 105. The cancel button starts with a Cancel result, the close box starts off, the
        /// guard timer gets its 5000 ms interval, and the form's Load, Shown, FormClosing and
        /// SizeChanged handlers are attached.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ProgressBarControl = new MyDarkerMarqueeProgressBarControl();
            textControl = new MyLabelControl();
            CmdCancel = new MySimpleButton();
            cancelGuardTimer = new System.Windows.Forms.Timer(components);
            formBottomPanel1 = new FormBottomPanel();
            tablePanel1 = new MyFooterTablePanel();
            formTopHorizontalLine1 = new FormTopHorizontalLine();
            myFormMainContentTablePanel1 = new MyFormMainContentTablePanel();
            ((ISupportInitialize)ProgressBarControl.Properties).BeginInit();
            formBottomPanel1.SuspendLayout();
            ((ISupportInitialize)tablePanel1).BeginInit();
            tablePanel1.SuspendLayout();
            ((ISupportInitialize)myFormMainContentTablePanel1).BeginInit();
            myFormMainContentTablePanel1.SuspendLayout();
            SuspendLayout();
            // 
            // ProgressBarControl
            // 
            tablePanel1.SetColumn(ProgressBarControl, 0);
            ProgressBarControl.Dock = DockStyle.Fill;
            ProgressBarControl.EditValue = 0;
            ProgressBarControl.Location = new Point(0, 5);
            ProgressBarControl.Margin = new Padding(0, 5, 0, 5);
            ProgressBarControl.Name = "ProgressBarControl";
            ProgressBarControl.Properties.Appearance.BackColor = Color.Transparent;
            ProgressBarControl.Properties.Appearance.Font = new Font("Segoe UI", 10F, FontStyle.Regular, GraphicsUnit.Point);
            tablePanel1.SetRow(ProgressBarControl, 1);
            ProgressBarControl.Size = new Size(132, 16);
            ProgressBarControl.TabIndex = 1;
            // 
            // textControl
            // 
            textControl.Appearance.Font = new Font("Segoe UI", 10F, FontStyle.Regular, GraphicsUnit.Point);
            textControl.Appearance.ForeColor = Color.FromArgb(79, 79, 79);
            textControl.Appearance.Options.UseFont = true;
            textControl.Appearance.Options.UseForeColor = true;
            textControl.Appearance.Options.UseTextOptions = true;
            textControl.Appearance.TextOptions.VAlignment = VertAlignment.Top;
            textControl.Appearance.TextOptions.WordWrap = WordWrap.Wrap;
            textControl.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            myFormMainContentTablePanel1.SetColumn(textControl, 0);
            textControl.Dock = DockStyle.Fill;
            textControl.IsGrayed = false;
            textControl.Location = new Point(16, 16);
            textControl.Margin = new Padding(0);
            textControl.Name = "textControl";
            myFormMainContentTablePanel1.SetRow(textControl, 0);
            textControl.Size = new Size(235, 41);
            textControl.TabIndex = 0;
            textControl.Text = "Vorgang wird ausgeführt…";
            textControl.HyperlinkClick += textControl_HyperlinkClick;
            // 
            // CmdCancel
            // 
            CmdCancel.Appearance.Font = new Font("Segoe UI", 9F, FontStyle.Bold, GraphicsUnit.Point);
            CmdCancel.Appearance.Options.UseFont = true;
            CmdCancel.AppearanceDisabled.ForeColor = Color.FromArgb(185, 185, 185);
            CmdCancel.AppearanceDisabled.Options.UseForeColor = true;
            tablePanel1.SetColumn(CmdCancel, 1);
            CmdCancel.DialogResult = DialogResult.Cancel;
            CmdCancel.Dock = DockStyle.Fill;
            CmdCancel.ImageOptions.AllowGlyphSkinning = DefaultBoolean.True;
            CmdCancel.InternalCaptionOffset = new Point(0, 0);
            CmdCancel.InternalImageOffset = new Point(0, 0);
            CmdCancel.Location = new Point(144, 0);
            CmdCancel.Margin = new Padding(12, 0, 0, 0);
            CmdCancel.MinimumSize = new Size(93, 26);
            CmdCancel.Name = "CmdCancel";
            tablePanel1.SetRow(CmdCancel, 1);
            CmdCancel.Size = new Size(93, 26);
            CmdCancel.TabIndex = 0;
            CmdCancel.Text = "ABBRECHEN";
            CmdCancel.WantDrawFocusRectangle = true;
            CmdCancel.Click += CmdCancel_Click;
            // 
            // cancelGuardTimer
            // 
            cancelGuardTimer.Interval = 5000;
            cancelGuardTimer.Tick += cancelGuardTimer_Tick;
            // 
            // formBottomPanel1
            // 
            formBottomPanel1.Controls.Add(tablePanel1);
            formBottomPanel1.Dock = DockStyle.Bottom;
            formBottomPanel1.Font = new Font("Segoe UI", 13F, FontStyle.Regular, GraphicsUnit.Point);
            formBottomPanel1.Location = new Point(0, 74);
            formBottomPanel1.Margin = new Padding(0);
            formBottomPanel1.Name = "formBottomPanel1";
            formBottomPanel1.Size = new Size(267, 44);
            formBottomPanel1.TabIndex = 0;
            // 
            // tablePanel1
            // 
            tablePanel1.AutoSize = true;
            tablePanel1.Columns.AddRange(new TablePanelColumn[]
            {
                new TablePanelColumn(TablePanelEntityStyle.Relative, 100F),
                new TablePanelColumn(TablePanelEntityStyle.Absolute, 105F)
            });
            tablePanel1.Controls.Add(ProgressBarControl);
            tablePanel1.Controls.Add(CmdCancel);
            tablePanel1.Dock = DockStyle.Fill;
            tablePanel1.Location = new Point(15, 9);
            tablePanel1.Name = "tablePanel1";
            tablePanel1.Rows.AddRange(new TablePanelRow[]
            {
                new TablePanelRow(TablePanelEntityStyle.Relative, 50F),
                new TablePanelRow(TablePanelEntityStyle.Absolute, 26F),
                new TablePanelRow(TablePanelEntityStyle.Relative, 50F)
            });
            tablePanel1.Size = new Size(237, 26);
            tablePanel1.TabIndex = 2;
            // 
            // formTopHorizontalLine1
            // 
            formTopHorizontalLine1.Dock = DockStyle.Top;
            formTopHorizontalLine1.Location = new Point(0, 0);
            formTopHorizontalLine1.Name = "formTopHorizontalLine1";
            formTopHorizontalLine1.Size = new Size(267, 1);
            formTopHorizontalLine1.TabIndex = 9;
            // 
            // myFormMainContentTablePanel1
            // 
            myFormMainContentTablePanel1.Columns.AddRange(new TablePanelColumn[]
            {
                new TablePanelColumn(TablePanelEntityStyle.Relative, 100F)
            });
            myFormMainContentTablePanel1.Controls.Add(textControl);
            myFormMainContentTablePanel1.Dock = DockStyle.Fill;
            myFormMainContentTablePanel1.Location = new Point(0, 1);
            myFormMainContentTablePanel1.Name = "myFormMainContentTablePanel1";
            myFormMainContentTablePanel1.Rows.AddRange(new TablePanelRow[]
            {
                new TablePanelRow(TablePanelEntityStyle.Relative, 100F)
            });
            myFormMainContentTablePanel1.Size = new Size(267, 73);
            myFormMainContentTablePanel1.TabIndex = 10;
            // 
            // TaskBackgroundWorkerLongProgressForm
            // 
            Appearance.BackColor = Color.FromArgb(247, 247, 247);
            Appearance.ForeColor = Color.FromArgb(54, 59, 67);
            Appearance.Options.UseBackColor = true;
            Appearance.Options.UseFont = true;
            Appearance.Options.UseForeColor = true;
            AutoScaleDimensions = new SizeF(7F, 17F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(267, 118);
            ControlBox = false;
            Controls.Add(myFormMainContentTablePanel1);
            Controls.Add(formBottomPanel1);
            Controls.Add(formTopHorizontalLine1);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "BackgroundWorkerLongProgressForm";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Bitte warten";
            FormClosing += ProgressForm_FormClosing;
            Load += ProgressForm_Load;
            Shown += BackgroundWorkerProgressForm_Shown;
            SizeChanged += BackgroundWorkerLongProgressForm_SizeChanged;
            ((ISupportInitialize)ProgressBarControl.Properties).EndInit();
            formBottomPanel1.ResumeLayout(false);
            formBottomPanel1.PerformLayout();
            ((ISupportInitialize)tablePanel1).EndInit();
            tablePanel1.ResumeLayout(false);
            ((ISupportInitialize)myFormMainContentTablePanel1).EndInit();
            myFormMainContentTablePanel1.ResumeLayout(false);
            myFormMainContentTablePanel1.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
