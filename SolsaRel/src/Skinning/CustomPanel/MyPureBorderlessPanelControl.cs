/*
 * A plain panel with zero default margin and the dialog background colour set at construction.
 * After base creation, it removes the border and sets the dialog normal font. BeginInit and
 * EndInit are public and empty.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SolsaRel.Skinning.CustomPanel
{
    public class MyPureBorderlessPanelControl : Panel, ISupportInitialize
    {
        public MyPureBorderlessPanelControl()
        {
            BackColor = SkinHelper.DialogBackgroundColor;
        }

        protected override Padding DefaultMargin
        {
            get
            {
                return new Padding(0, 0, 0, 0);
            }
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();

            this.BorderStyle = BorderStyle.None;
            this.Font = SkinHelper.DialogNormalControlFont;
        }

        #region ISupportInitialize Members

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        #endregion
    }
}
