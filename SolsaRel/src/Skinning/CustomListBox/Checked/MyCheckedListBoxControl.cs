/*
 * A checked list box that supplies border skin info to its view info and painter. It can also
 * restrict checking to one item at a time. The parameterless constructor chains to the skin-info
 * constructor with MyBorderSkinInfo.Default. Outside design mode, a non-empty skin info causes the
 * base's private viewInfo field to be replaced by reflection during construction. CreateViewInfo
 * builds the same custom type later, so both paths agree. The hover, focus and disabled border
 * flags all start true. So does AllowMultipleChecks; the ItemCheck handler reads it to uncheck
 * other items when it is false.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.ViewInfo;
using SolsaRel.Skinning.CustomTextEdit.BorderSkinning;

namespace SolsaRel.Skinning.CustomListBox.Checked
{
    public class MyCheckedListBoxControl : CheckedListBoxControl, IMyBorderSkinInfoProvider
    {
        /// <summary>
        /// Set only by the constructor and exposed through IMyBorderSkinInfoProvider; the control
        /// passes itself as that provider to its view info.
        /// </summary>
        public MyBorderSkinInfo BorderSkinInfo { get; private set; }

        #region Variables

        [DefaultValue(true)]
        public bool WantHoverBorder { get; set; }

        [DefaultValue(true)]
        public bool WantFocusBorder { get; set; }

        [DefaultValue(true)]
        public bool WantDisabledBorder { get; set; }

        /// <summary>
        /// When false, checking an item unchecks every other checked item in the ItemCheck handler.
        /// </summary>
        [DefaultValue(true)]
        public bool AllowMultipleChecks { get; set; }

        #endregion

        protected override Padding DefaultMargin
        {
            get
            {
                return SolsaRel.Skinning.CustomTextEdit.Normal.MyTextEdit.DefMargin;
            }
        }

        /// <summary>
        /// The selection mode is restored at once, so only the current selection is lost; Refresh
        /// then repaints the list.
        /// </summary>
        public void ClearSelection()
        {
            // a hack to clear the selection of the list box
            var selMode = this.SelectionMode;
            this.SelectionMode = SelectionMode.None;
            this.SelectionMode = selMode;
            this.Refresh();
        }

        #region Methods

        protected override void OnCreateControl()
        {
            base.OnCreateControl();

            // Set after base creation so the skin font replaces whatever font the base applied.
            this.Font = SkinHelper.DialogNormalControlFont;
        }

        #endregion

        /// <summary>
        /// Calls the MyCheckedListBoxControl(skinInfo) with MyBorderSkinInfo.Default as argument.
        /// </summary>
        public MyCheckedListBoxControl()
            : this(MyBorderSkinInfo.Default)
        {
        }

        public MyCheckedListBoxControl(MyBorderSkinInfo skinInfo)
        {
            BorderSkinInfo = skinInfo;
            WantFocusBorder = true;
            WantHoverBorder = true;
            WantDisabledBorder = true;
            AllowMultipleChecks = true;

            // In design mode or with empty skin info, the base view info is kept; otherwise the
            // private field is swapped for the custom view info right after BorderSkinInfo is
            // assigned.
            if (!DesignModeHelper.IsDesignMode && !BorderSkinInfo.IsEmpty())
                General.ReflectionHelpers.SetField(this, "viewInfo", doCreateViewInfo());

            HotTrackItems = false;

            this.ItemCheck += MyCheckedListBoxControl_ItemCheck;
        }

        /// <summary>
        /// Example: items A, B and C with A checked; checking C sets A to Unchecked, and C is
        /// skipped by the reference test. Items are matched by reference on Value, so another item
        /// holding the same Value object is not unchecked. Each uncheck raises ItemCheck again with
        /// state Unchecked, which fails the Checked test and ends there.
        /// </summary>
        void MyCheckedListBoxControl_ItemCheck(object sender, DevExpress.XtraEditors.Controls.ItemCheckEventArgs e)
        {
            if (AllowMultipleChecks == false && e.State == CheckState.Checked)
            {
                foreach (CheckedListBoxItem item in this.Items)
                {
                    if (object.ReferenceEquals(item.Value, this.Items[e.Index].Value) == false && item.CheckState == CheckState.Checked)
                    {
                        // IMPORTANT: Do NOT use e.State here because if we do, then we will recursively come back into this event and there will be a stack overflow!!
                        item.CheckState = CheckState.Unchecked;
                    }
                }
            }
        }

        protected override BaseStyleControlViewInfo CreateViewInfo()
        {
            return doCreateViewInfo();
        }

        /// <summary>
        /// Shared by the constructor and CreateViewInfo so both produce the same view info type and
        /// the same design-mode fallback.
        /// </summary>
        private BaseStyleControlViewInfo doCreateViewInfo()
        {
            if (DesignModeHelper.IsDesignMode)
                return base.CreateViewInfo();

            return new MyCheckedListBoxControlViewInfo(this, this);
        }

        /// <summary>
        /// Outside design mode, borders and items are painted by MyCheckedListBoxPainter.
        /// </summary>
        protected override BaseControlPainter CreatePainter()
        {
            if (DesignModeHelper.IsDesignMode)
                return base.CreatePainter();

            return new MyCheckedListBoxPainter();
        }
    }
}
