/*
 * Extends BackgroundWorker with an optional link to a progress form, which other code in the
 * assembly attaches through the internal setter. The public methods forward text, visibility and
 * cancel-button changes to that form, and do nothing while no form is attached. When the work
 * completes, the form is notified, given a Cancel result and closed before the worker's own
 * RunWorkerCompleted handlers run.
 */
namespace NorvoFen.RuntimeGui.Progress {
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    using Ralvenor.VoyagerLibrary.WinForms.Common;

    public class BackgroundWorkerLongProgress : BackgroundWorker {
        #region internals

        /// <summary>
        /// Kept out of the designer's property grid, out of IntelliSense and out of generated
        /// designer code.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public BackgroundWorkerLongProgressForm OwningForm { 
            get; 
            internal set; 
        }

        #endregion

        #region public

        public void SetProgressText(string text) {
            this.OwningForm?.SetProgressText(text);
        }

        public void ForceShowOwningForm() {
            this.OwningForm?.ForceShow();
        }

        public void ForceHideOwningForm() {
            this.OwningForm?.ForceHide();
        }

        public void EnableCancelButton() {
            this.OwningForm?.EnableCancelButton();
        }

        public void DisableCancelButton() {
            this.OwningForm?.DisableCancelButton();
        }

        #endregion

        #region overrides

        protected override void OnRunWorkerCompleted(RunWorkerCompletedEventArgs e) {
            // Read once so that the null check and the closure work on the same form instance.
            BackgroundWorkerLongProgressForm form = this.OwningForm;
            if (form != null && ! form.IsDisposed) {
                FormHelper.SyncOrAsyncInvoke(form, AsyncMode.SyncWithoutCheckIfInvokeNecessary, new Action(() => {
                                                                                                    form.NotifyWorkerCompleted();
                                                                                                    // Cancel is set on every completion, whether the
                                                                                                    // work succeeded, failed or was cancelled.
                                                                                                    form.DialogResult = DialogResult.Cancel;
                                                                                                    form.NotifyCancelClicked();
                                                                                                    form.Close();
                                                                                                }));
            }
            // Raised last, so completion handlers run after the form has already been closed.
            base.OnRunWorkerCompleted(e);
        }

        #endregion
    }
}
