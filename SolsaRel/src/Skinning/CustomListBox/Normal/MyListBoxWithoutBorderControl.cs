using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors;
using DevExpress.Skins;
using System.Drawing;
using SolsaRel.Skinning.CustomTextEdit.Normal;

namespace SolsaRel.Skinning.CustomListBox.Normal
                    {
    public class MyListBoxWithoutBorderControl : ListBoxControl
        {
        protected override Padding DefaultMargin
            {
            get
                {
                return MyTextEdit.DefMargin;
                }
            }

        /// <summary>
        /// Switching to None and back drops the current selection but keeps the mode. Refresh
        /// repaints at once rather than waiting for the next paint.
        /// </summary>
        public void ClearSelection()
            {
            // A hack to deselect the control...
            SelectionMode selMode = SelectionMode;

            SelectionMode = SelectionMode.None;
            SelectionMode = selMode;

            Refresh();
            }

        protected override void OnCreateControl()
            {
            base.OnCreateControl();

            // Set when the control is created, so it replaces any font assigned in the designer or
            // before creation.
            this.Font = SkinHelper.DialogNormalControlFont;
            }

        public MyListBoxWithoutBorderControl()
            : base()
            {
            // Hot tracking is off because its highlight would color only the column around the
            // item and leave the item itself transparent.
            BorderStyle = BorderStyles.NoBorder;

            HotTrackItems = false;     // important!...the highlighting routine would only color the column surrounding the item and leave the item itself transparent - we don't want that so we turn the hot-tracking off
            }

        /// <summary>
        /// Always reports NoBorder, and the setter ignores the value passed in. It is hidden from
        /// the designer and from serialization, so no other border is ever stored.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Never)]
        public override BorderStyles BorderStyle
            {
            get
                {
                return BorderStyles.NoBorder;
                }
            set
                {
                base.BorderStyle = BorderStyles.NoBorder;
                }
            }

        #region Make sure a different view info will be created
        protected override BaseStyleControlViewInfo CreateViewInfo()
            {
            return doCreateViewInfo();
            }
        /// <summary>
        /// Design mode uses the stock view info, because the designer does not pick up the custom
        /// class. At run time the borderless view info is used.
        /// </summary>
        private BaseStyleControlViewInfo doCreateViewInfo()
            {
            if (DesignModeHelper.IsDesignMode)
                {
                return base.CreateViewInfo();   // the designer is not detecting that we have a different viewinfo class so we just return the one used for base.CreateViewInfo() when editing the control
                }
            else
                {
                return new MyListBoxControlWithoutBorderViewInfo(this);
                }
            }

        /// <summary>
        /// Same design-mode rule for the painter, so the custom painter runs only at run time.
        /// </summary>
        protected override BaseControlPainter CreatePainter()
            {
            if (DesignModeHelper.IsDesignMode)
                {
                return base.CreatePainter();
                }
            else
                {
                return new MyListBoxPainter();
                }
            }
        #endregion Make sure a different view info will be created
        }
    }
