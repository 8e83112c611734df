/*
 * Shows a modeless progress dialog while work runs on the same UI thread, and pumps messages so
 * the dialog stays responsive. Every constructor passes its arguments to Start, which may create
 * and show the dialog and disable the parent control. Callers then advance it through Step or the
 * OnProgress handler, and must Dispose it afterwards to re-enable and refocus the parent.
 */
using System;
using System.Windows.Forms;

using Ralvenor.EnterpriseLibrary.Common.IO;


namespace NorvoFen.RuntimeGui.UI.Progress
{
    public class LongProgressGuiSingleThreaded : IDisposable, IProgressEventPump, Ralvenor.EnterpriseLibrary.Common.IO.IProgress
    {
        public enum CancelMode
        {
            Cancelable,

            NotCancelable
        }

        /// <summary>
        /// Kept so Dispose can re-enable and reactivate it; Win32Window falls back to it.
        /// </summary>
        private IWin32Window _parent;

        /// <summary>
        /// Null when use was false or after Dispose, hence the null checks throughout.
        /// </summary>
        private ProgressForm _progressWindow;


        public LongProgressGuiSingleThreaded(IWin32Window parent)
        {
            Start(parent, null, true, CancelMode.Cancelable);
        }

        public LongProgressGuiSingleThreaded(IWin32Window parent, string text)
        {
            Start(parent, text, true, CancelMode.Cancelable);
        }

        public LongProgressGuiSingleThreaded(IWin32Window parent, bool use)
        {
            Start(parent, null, use, CancelMode.Cancelable);
        }

        public LongProgressGuiSingleThreaded(IWin32Window parent, string text, bool use)
        {
            Start(parent, text, use, CancelMode.Cancelable);
        }

        public LongProgressGuiSingleThreaded(IWin32Window parent, CancelMode cancelMode)
        {
            Start(parent, null, true, cancelMode);
        }

        public LongProgressGuiSingleThreaded(IWin32Window parent, string text, CancelMode cancelMode)
        {
            Start(parent, text, true, cancelMode);
        }

        public LongProgressGuiSingleThreaded(IWin32Window parent, bool use, CancelMode cancelMode)
        {
            Start(parent, null, use, cancelMode);
        }

        public LongProgressGuiSingleThreaded(IWin32Window parent, string text, bool use, CancelMode cancelMode)
        {
            Start(parent, text, use, cancelMode);
        }

        public void Dispose()
        {

            // Only a Control can be re-enabled or focused; other IWin32Window handles are left
            // alone.
            Control parent1 = (_parent as Control);
            if (parent1 != null)
            {
                parent1.Enabled =  true;
            }

            if (null != _progressWindow)
            {
                _progressWindow.Hide();
                _progressWindow.Close();
                _progressWindow.Dispose();
                // Cleared so later Step or Text calls do nothing rather than touch a disposed
                // form.
                _progressWindow = null;
            }

            if (parent1 != null)
            {
                // A Form parent is activated; any other control is selected, focused and raised
                // within its container.
                Form f = parent1 as Form;

                if (f == null)
                {
                    parent1.Select();
                    parent1.Focus();
                    parent1.BringToFront();
                }
                else
                {
                    f.Activate();
                }
            }

            GC.SuppressFinalize(this);
        }


        /// <summary>
        /// Update the display
        /// </summary>
        public void DoEvents()
        {
            // Processes pending messages on this thread, so the dialog can repaint while the
            // caller's work holds the loop.
            Application.DoEvents();
        }

        public void Step()
        {
            DoEvents();

            if (null != _progressWindow)
            {
                // Messages are pumped on both sides so the advance is painted before Step returns;
                // Invoke runs ProgressForm.Step synchronously.
                _progressWindow.Invoke(new System.Windows.Forms.MethodInvoker(_progressWindow.Step));
            }

            DoEvents();
        }

		/// <summary>
		/// Without a dialog, setting is ignored and reading gives an empty string.
		/// </summary>
		public string Text
		{
			set
			{
                if (null != _progressWindow)
                {
                    _progressWindow.ProgressText = value;
                }
			}
			get
			{
				if (null == _progressWindow)
				{
                    return string.Empty;
				}
                return _progressWindow.ProgressText;
            }
		}

        /// <summary>
        /// The dialog while it exists, so windows owned by it stay above it; otherwise the original
        /// parent.
        /// </summary>
        public IWin32Window Win32Window
        {
            get
            {
                if (null != _progressWindow)
                {
                    return _progressWindow;
                }

                return _parent;
            }
        }


        private void Start(IWin32Window parent, string text, bool use, CancelMode cancelMode)
        {
            this._parent = parent;
            if (use)
            {
                _progressWindow = new ProgressForm();

                // Set once the dialog exists; without a text the dialog keeps its own default.
                if (text != null)
                {
                    this.Text = text;
                }

                _progressWindow.IsCancelable = (cancelMode == CancelMode.Cancelable);

                // The parent stays disabled until Dispose; Owner keeps the dialog above a Form
                // parent and is null for other controls.
                if ((parent as Control) != null)
                {
                    (parent as Control).Enabled = false;
                    _progressWindow.Owner = parent as Form;
                }
                _progressWindow.Show();
                // Update paints the form at once, since the caller's work may not process messages
                // until the next DoEvents.
                _progressWindow.Update();
            }
        }


        /// <summary>
        /// Matches the EventHandler signature so it can subscribe to a progress event; sender and
        /// args are ignored.
        /// </summary>
        public void OnProgress(object sender, System.EventArgs args)
        {
            Step();
        }
    }
}
