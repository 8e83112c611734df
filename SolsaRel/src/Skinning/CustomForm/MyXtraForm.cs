/*
 * Sets up a DevExpress dialog base that keeps automatic scaling off and applies the skin font,
 * text color and background color twice: once in the constructor and again after the base load
 * runs. Subscribers to WantProcessDialogKey can decide how a dialog key is handled before the
 * default handling runs. Derived dialogs get empty virtual hooks for filling lists and moving
 * values between the item and the controls, plus a helper that finds an index in a combo box.
 * PositionAtMouse places the form under the cursor, kept inside the working area of the screen
 * under the mouse.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Ralvenor.VoyagerLibrary.Tools;

namespace SolsaRel.Skinning.CustomForm
{
    public class MyXtraForm : XtraForm
    {
        public MyXtraForm()
        {
            AutoScaleMode = AutoScaleMode.None;
            Appearance.Font = SkinHelper.DialogNormalControlFont;
            ForeColor = SkinHelper.DialogElementTextColor;
            BackColor = SkinHelper.DialogBackgroundColor;
        }

        /// <summary>
        /// Reports design mode when either the base component or DesignModeHelper.IsDesignMode says
        /// so.
        /// </summary>
        public new bool DesignMode
        {
            get { return base.DesignMode || DesignModeHelper.IsDesignMode; }
        }

        /// <summary>
        /// The getter always returns None and the setter ignores the value it is given, so no
        /// caller can turn scaling back on.
        /// </summary>
        public new AutoScaleMode AutoScaleMode
        {
            get { return AutoScaleMode.None; }
            set { base.AutoScaleMode = AutoScaleMode.None; }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Runs after base.OnLoad, so any font or color assigned after construction, such as in
            // a derived constructor, is replaced with the skin values.
            AutoScaleMode = AutoScaleMode.None;
            Appearance.Font = SkinHelper.DialogNormalControlFont;
            ForeColor = SkinHelper.DialogElementTextColor;
            BackColor = SkinHelper.DialogBackgroundColor;
        }

        public event EventHandler<WantProcessDialogKeyEventArgs> WantProcessDialogKey;

        /// <summary>
        /// A handler that sets Result to a non-null value decides the return value, and the base
        /// handling is skipped.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            // The delegate is copied to a local so the null check and the call use the same
            // handler list.
            EventHandler<WantProcessDialogKeyEventArgs> e = WantProcessDialogKey;
            if (e != null)
            {
                var args = new WantProcessDialogKeyEventArgs(keyData);
                e(this, args);
                bool? b = args.Result;
                if (b != null)
                {
                    return (bool)b;
                }
            }
            return base.ProcessDialogKey(keyData);
        }

        protected virtual void InitiallyFillLists()
        {
        }

        protected virtual void FillItemToControls()
        {
        }

        protected virtual void FillControlsToItem()
        {
        }

        /// <summary>
        /// Returns the zero-based index of the first item the predicate accepts, or -1 when no item
        /// matches or the list is empty.
        /// </summary>
        protected static int FindListControlIndex(ComboBoxEdit listControl, Predicate<Object> finder)
        {
            int i = 0;
            foreach (Object item in listControl.Properties.Items)
            {
                if (finder(item))
                {
                    return i;
                }
                i++;
            }
            return -1;
        }

        /// <summary>
        /// If owner exists and has no owner itself, position the dialog at mouse.
        /// </summary>
        public void PositionAtMouse()
        {
            Form owner = Owner;
            if (owner != null)
            {
                if (owner.Owner == null)
                {
                    Point p = Control.MousePosition;
                    Point originalP = p;
                    // For example, with the mouse at (500,300) and a 32x32 cursor, the form's
                    // top-left corner goes to (484,284).
                    p.Offset(-Cursor.Size.Width/2, -Cursor.Size.Height/2);

                    StartPosition = FormStartPosition.Manual;
                    Location = p;

                    // The screen is picked from the unshifted mouse point, which may lie on a
                    // different monitor than the shifted one.
                    Screen screen = Screen.FromPoint(originalP);

                    if (Left < screen.WorkingArea.Left)
                    {
                        Left = screen.WorkingArea.Left;
                    }
                    if (Top < screen.WorkingArea.Top)
                    {
                        Top = screen.WorkingArea.Top;
                    }

                    // Pulls the form back by the amount it overflows. For example, Right 1300
                    // against a working-area right of 1280 moves Left by 20.
                    if (Right > screen.WorkingArea.Right)
                    {
                        Left = Left - (Right - screen.WorkingArea.Right);
                    }
                    if (Bottom > screen.WorkingArea.Bottom)
                    {
                        Top = Top - (Bottom - screen.WorkingArea.Bottom);
                    }
                }
            }
        }

    }
}
