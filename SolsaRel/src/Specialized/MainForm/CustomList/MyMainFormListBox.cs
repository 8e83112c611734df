/*
 * Supplies a borderless list box for the main form whose item backgrounds follow the skin's
 * tree-list colors. Border and colors are forced when the control is created. Each drawn item then
 * gets the selected or normal background from the DrawItem handler, according to its state.
 */
using SolsaRel.Skinning;
using SolsaRel.Skinning.CustomListBox.Normal;
using DevExpress.XtraEditors;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using System.ComponentModel;

namespace SolsaRel.Specialized.MainForm.CustomList
{
    public class MyMainFormListBox : ListBoxWithoutFocusRectangle
    {
        public MyMainFormListBox()
        {
            DrawItem += OnDrawItem;
        }

        /// <summary>
        /// Hidden from the designer so no serialized border value competes with the NoBorder forced
        /// in OnCreateControl.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override DevExpress.XtraEditors.Controls.BorderStyles BorderStyle
        {
            get
            {
                return base.BorderStyle;
            }
            set
            {
                base.BorderStyle = value;
            }
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();

            this.ForeColor = SkinHelper.DialogElementTextColor;
            this.BackColor = SkinHelper.MainFormTreeListNormalBackgroundColor;
            BorderStyle = BorderStyles.NoBorder;
        }

        /// <summary>
        /// Only the background is changed per item; the text color stays as set in OnCreateControl.
        /// </summary>
        private void OnDrawItem(object sender, ListBoxDrawItemEventArgs e)
        {
            if ((e.State & DrawItemState.Selected) != 0)
            {
                e.Appearance.BackColor = SkinHelper.MainFormTreeListSelectedItemBackgroundColor;
                return;
            }
            e.Appearance.BackColor = SkinHelper.MainFormTreeListNormalBackgroundColor;
        }
    }
}
