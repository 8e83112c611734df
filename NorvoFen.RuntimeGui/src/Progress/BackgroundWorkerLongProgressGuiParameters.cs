/*
 * Holds the settings and callbacks for running work with a progress window. The constructor fills
 * in the defaults. The delegate properties carry the worker, progress, completion, cancel and
 * window-closed callbacks. Three static TimeSpans offer preset show delays. Link clicks in the
 * text reach HyperlinkClick subscribers through NotifyHyperlinkClick.
 */
namespace NorvoFen.RuntimeGui.Progress {
    using System;
    using System.ComponentModel;
    using System.Threading;
    using System.Windows.Forms;
    using DevExpress.Utils;
    using Ralvenor.VoyagerLibrary.WinForms.Common;

    // ReSharper disable once InconsistentNaming
    public class BackgroundWorkerLongProgressGuiParameters {
        #region TypeDeclarations
        /// <summary>
        /// Auto is the first member, so AllowHtmlText defaults to it when left unset.
        /// </summary>
        public enum AllowHtml {
            Auto,
            Allow,
            Forbid
        }
        #endregion

        #region ctor

        public BackgroundWorkerLongProgressGuiParameters() {
            // Both flags depend on the thread that builds the object: a foreground thread gives
            // true, while a thread-pool or other background thread gives false.
            this.CallAsynchronWithGui = Thread.CurrentThread.IsBackground == false;
            this.ImmediateWaitCursor = Thread.CurrentThread.IsBackground == false;
            this.CancellationMode = ProgressCancellationMode.Cancelable;
            this.CenterMode = CenterMode.Auto;
            this.TextVisible = true;
            this.UseWaitCursor = true;
            this.WaitCursorOption = WaitCursorOption.ForOwningForm;
            this.WindowIsMovable = true;
            this.WindowHasCloseButton = true;
            this.StartImmediately = true;
            this.AllowCloseOnFormCaption = true;
            this.AllowAutoCloseOnShown = null;
        }

        #endregion

        #region publics

        public bool WindowIsMovable { get; set; }
        public bool WindowHasCloseButton { get; set; }

        private bool ImmediateWaitCursor { get; set; }
        public bool UseWaitCursor { get; set; }
        /// <summary>
        /// Defaults to true through its initializer rather than through the constructor.
        /// </summary>
        public bool WantForwardCancelExceptions { get; set; } = true;
        public DoWorkEventHandler Worker { get; set; }
        public ProgressChangedEventHandler ProgressChanged { get; set; }
        public RunWorkerCompletedEventHandler RunWorkerCompleted { get; set; }
        public CancelButtonClickedHandler CancelButtonClicked { get; set; }
        public Action ProgressWindowClosed { get; set; }
        public bool StartImmediately { get; set; }
        public string Text { get; set; }
        /// <summary>
        /// These static fields are shared by every instance and are only used for
        /// ShowIfWorksLongerThan when a caller assigns one to it.
        /// </summary>
        public static TimeSpan DefaultShowDelay = TimeSpan.FromSeconds(2);
        public static TimeSpan LongShowDelay = TimeSpan.FromSeconds(4);
        public static TimeSpan NoShowDelay = TimeSpan.Zero;
        public WaitCursorOption WaitCursorOption { get; set; }
        /// <summary>
        /// The constructor leaves this unset, so it starts at TimeSpan.Zero, the same value as
        /// NoShowDelay.
        /// </summary>
        public TimeSpan ShowIfWorksLongerThan { get; set; }
        public bool TextVisible { get; set; }
        public bool CallAsynchronWithGui { get; set; }
        public ProgressCancellationMode CancellationMode { get; set; }
        public CenterMode CenterMode { get; set; }
        public bool AllowCloseOnFormCaption { get; set; }
        public bool? AllowAutoCloseOnShown { get; set; }
        public NeedCenterWindowDelegate NeedCenterWindow { get; set; }
        public TopMode TopMode { get; set; }
        public Control OwnerForm { get; set; }
        public AllowHtml AllowHtmlText { get; set; }

        /// <summary>
        /// called when a link is clicked in the HtmlText.
        /// </summary>
        public event EventHandler<HyperlinkClickEventArgs> HyperlinkClick; 
        #endregion

        #region internals

        /// <summary>
        /// Passes the original sender and arguments on to subscribers, and does nothing when there
        /// are none.
        /// </summary>
        internal void NotifyHyperlinkClick(object sender, HyperlinkClickEventArgs e) {
            this.HyperlinkClick?.Invoke(sender, e);
        }

        #endregion
    }
}
