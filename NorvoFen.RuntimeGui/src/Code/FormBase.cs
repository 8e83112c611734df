/*
 * Provides a base form that hides the host's splash screen on load, opens help for a plain F1
 * press and refreshes its UI once it is first shown. It also offers helpers that collect nested
 * controls by type and find an item's index in a combo box. Help and error message boxes go
 * through Host.Current, cast to the runtime host or to IMessageBoxProvider, so a host must be set
 * before they are used. Derived forms fill in the empty IUpdateUI methods.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Gui;
using System.Runtime.InteropServices;

namespace NorvoFen.RuntimeGui.Code
{
    public class FormBase : Ralvenor.EnterpriseLibrary.Windows.Base.FormBase, IUpdateUI
    {
        #region external dll calls
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        internal static extern IntPtr GetFocus();
        #endregion

        public FormBase()
        {
            // The form gets key events before the focused child does, so F1 in OnKeyDown works
            // wherever focus sits.
            KeyPreview = true;
        }

        public Control GetFocusedControl()
        {
            // Zero means no window has focus for this thread; otherwise the handle is mapped back
            // to its managed control.
            IntPtr hwnd = GetFocus();
            if (hwnd != IntPtr.Zero) {
                return Control.FromHandle(hwnd);
            }
            return null;
        }

        private bool _hideSplashOnLoad = true;

        protected override void OnLoad(EventArgs e)
        {
            // A derived form can set HideSplashOnLoad to false before loading to keep the splash;
            // the null check lets the form load without a host.
            if (_hideSplashOnLoad && Host.Current != null) {
                ((RuntimeBase.Code.AppHost.Host)Host.Current).HideSplash();
            }

            base.OnLoad(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // Only a bare F1 opens help, so Ctrl+F1, Shift+F1 and Alt+F1 pass through; Handled
            // stops further processing of the key.
            if (e.KeyCode == Keys.F1 && !e.Alt && !e.Control && !e.Shift) {
                ExecuteHelp();
                e.Handled = true;
            }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // This runs after the form is first displayed, so an override works on controls that
            // already exist.
            UpdateUI();
        }

        #region IUpdateUI Members
        public virtual void UpdateUI()
        {
        }
        public virtual void InitiallyFillLists()
        {
        }
        public virtual void FillItemToControls()
        {
        }
        public virtual void FillControlsToItem()
        {
        }
        #endregion

        #region help

        public void ExecuteHelp(Form form, string additionalUnique)
        {
            ((RuntimeBase.Code.AppHost.Host)Host.Current).ExecuteHelp(
                form, 
                additionalUnique);
        }

        public void ExecuteHelp()
        {
            ((RuntimeBase.Code.AppHost.Host)Host.Current).ExecuteHelp(this, null);
        }

        public void ExecuteHelp(string additionalUnique)
        {
            ((RuntimeBase.Code.AppHost.Host)Host.Current).ExecuteHelp(
                this, 
                additionalUnique);
        }

        public void ExecuteHelp(Form form)
        {
            ExecuteHelp(form, null);
        }

        #endregion

        #region others

        /// <summary>
        /// The search is depth-first and counts the form itself, so parents come before their
        /// children.
        /// </summary>
        public T[] FindControls<T>() where T : System.Windows.Forms.Control
        {
            List<T> list = new List<T>();
            doFindControls<T>(list, this);
            return list.ToArray();
        }

        /// <summary>
        /// Returns the index of the first item the predicate accepts, or -1 if none match or the
        /// list is empty.
        /// </summary>
        public static int FindListControlIndex(
            ComboBox listControl,
            Predicate<object> finder)
        {
            int counter = 0;
            foreach (object obj in listControl.Items) {
                if (finder(obj)) {
                    return counter;
                }
                ++counter;
            }
            return -1;
        }

        protected bool HideSplashOnLoad
        {
            get {
                return _hideSplashOnLoad;
            }
            set {
                _hideSplashOnLoad = value;
            }
        }

        /// <summary>
        /// Only the exception's message is shown, as an error box titled with the application
        /// title.
        /// </summary>
        protected void ExplicitlyHandleCaughtException(System.Exception exception)
        {
            ((IMessageBoxProvider)Host.Current).MessageBoxShow(
                this,
                exception.Message,
                RuntimeBase.Configuration.RuntimeBaseConfiguration.ApplicationTitle,
                MessageBoxButtons.OK,
                MessageBoxIcon.Error);
        }

        private static void doFindControls<T>(ICollection<T> list, Control c) where T : Control
        {
            if (c is T) {
                list.Add(c as T);
            }
            foreach (Control control in c.Controls) {
                doFindControls<T>(list, control);
            }
        }

        #endregion

    }
}
