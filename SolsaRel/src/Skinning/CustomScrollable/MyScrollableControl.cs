/*
 * A scrollable DevExpress container that applies the dialog font once it is created and exposes
 * the horizontal scroll offset as a non-negative number.
 */
using DevExpress.XtraEditors;
using System;
namespace SolsaRel.Skinning.CustomScrollable
{
    public class MyScrollableControl : XtraScrollableControl
    {
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            this.Appearance.Font = SkinHelper.DialogNormalControlFont ;
        }

        /// <summary>
        /// AutoScrollPosition reads back negative offsets, so both accessors use Math.Abs; setting
        /// 40 scrolls to X=40 and keeps the current vertical offset.
        /// </summary>
        public int AutoScrollPositionX
        {
            get
            {
                return Math.Abs(this.AutoScrollPosition.X);
            }
            set
            {
                var r = this.AutoScrollPosition;
                this.AutoScrollPosition = new System.Drawing.Point(Math.Abs(value), Math.Abs(r.Y));
            }
        }
    }
}
