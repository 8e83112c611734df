/*
 * A panel docked left with fixed 16, 20, 16, 20 padding and the skin's list background colour. It
 * wraps one MyArrowImageListBoxControl that fills it. The child is created lazily, either when the
 * handle is created or on the first read of EffectiveListBox, whichever comes first. Padding and
 * BackColor are pinned: their setters ignore the assigned value and restore the fixed one.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SolsaRel.Skinning.CustomListBox.ArrowImage
{
    public class MyArrowImageListBoxWithPaddingControl : Panel, ISupportInitialize
    {
        /// <summary>
        /// Holds the padding set in the constructor; the Padding setter writes this value back
        /// instead of the assigned one.
        /// </summary>
        readonly Padding _padding;

        public MyArrowImageListBoxWithPaddingControl()
        {
            this._padding = base.Padding = new Padding(16, 20, 16, 20);
            BackColor = SkinHelper.ArrowImageListBoxBackgroundColor;
            Dock = DockStyle.Left;
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            checkCreateChild();
        }

        private void checkCreateChild()
        {
            // Any existing child stops creation, so at most one list box is added, even when the
            // method runs from both entry points.
            if (this.Controls.Count > 0)
                return;

            this.SuspendLayout();

            var listBox = new MyArrowImageListBoxControl();
            this.Controls.Add(listBox);
            listBox.Dock = DockStyle.Fill;

            // Passing false resumes layout without forcing an immediate layout pass.
            this.ResumeLayout(false);
        }

        public MyArrowImageListBoxControl EffectiveListBox
        {
            get
            {
                checkCreateChild();
                // Controls[0] is cast directly, so the first child must be the list box; the null
                // branch is taken only if no child exists after the creation attempt.
                return (MyArrowImageListBoxControl)(object)(this.Controls.Count > 0 ? this.Controls[0] : null);
            }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Color BackColor
        {
            get { return SkinHelper.ArrowImageListBoxBackgroundColor; }
            set { base.BackColor = SkinHelper.ArrowImageListBoxBackgroundColor; }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new Padding Padding
        {
            get { return _padding; }
            set { base.Padding = _padding; }
        }

        #region ISupportInitialize Members

        /// <summary>
        /// Both initialisation calls are empty, so designer-generated BeginInit and EndInit calls
        /// have no effect.
        /// </summary>
        void ISupportInitialize.BeginInit()
        { }

        void ISupportInitialize.EndInit()
        { }

        #endregion
    }
}
